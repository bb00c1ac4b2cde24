using System.Drawing;
using System.Windows.Forms;
using Valsara.Advantage.Enums;
using ContentAlignment = Valsara.Advantage.Enums.ContentAlignment;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// The calculator's display: the X value on top and its quantity type and units below it.
	/// Typed digits edit the X value.
	/// </summary>
	public class CalcImageDisplay : Control
	{
		private static readonly Rectangle xValueRect = new Rectangle(0, 0, 240, 30);
		private static readonly Rectangle unitTypeRect = new Rectangle(0, 30, 240, 18);
		private static readonly Font valueFont = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);

		public DimensionalValue XValue = new DimensionalValue();

		public CalcImageDisplay()
		{
			this.Size = new Size(240, 48);
			this.BackColor = Color.FromArgb(220, 232, 210);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
		}

		public void InvalidateRegion(CalcImageDisplayRegions region)
		{
			Invalidate(region == CalcImageDisplayRegions.XValue ? xValueRect : unitTypeRect);
		}

		/// <summary>
		/// Digits and the decimal separator type into X, Backspace takes the last one back and
		/// Esc clears the entry. Returns whether the key was used.
		/// </summary>
		public bool EditKey(char c)
		{
			if (char.IsDigit(c) || (c.ToString() == App.NumberDecimalSeparator && !(XValue.Editable && XValue.EditText.Contains(App.NumberDecimalSeparator))))
			{
				XValue.Editable = true;
				XValue.EditText += c;
			}
			else if (c == '\b' && XValue.Editable && XValue.EditText.Length > 0)
			{
				XValue.EditText = XValue.EditText.Substring(0, XValue.EditText.Length - 1);
			}
			else if (c == (char)27)
			{
				XValue.Editable = false;
				XValue.SIValue = 0.0;
			}
			else
			{
				return false;
			}
			InvalidateRegion(CalcImageDisplayRegions.XValue);
			return true;
		}

		/// <summary>
		/// Gives X these units: a committed value of the same quantity type is converted, any
		/// other value keeps the number shown.
		/// </summary>
		public void SetUnits(UnitDefinition ud)
		{
			if (!XValue.Editable && XValue.UnitDefinition != null && XValue.UnitDefinition.QuantityType == ud.QuantityType)
			{
				XValue.UnitDefinition = ud;
			}
			else
			{
				XValue.SetUnitsForCurrentValue(ud);
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (StringFormat right = new StringFormat())
			{
				right.Alignment = StringAlignment.Far;
				right.LineAlignment = StringAlignment.Center;
				// kept 4 px off the right edge
				e.Graphics.DrawString(XValue.DisplayText, valueFont, App.Brushes.Black, new Rectangle(0, 0, xValueRect.Width - 4, xValueRect.Height), right);
			}
			if (XValue.UnitDefinition != null)
			{
				DrawText.DrawString(e.Graphics, XValue.UnitDefinition.QuantityType.Name + ": " + XValue.UnitDefinition.Symbol,
					App.Fonts.Label, App.Brushes.Black, new Rectangle(4, unitTypeRect.Y, 232, unitTypeRect.Height), ContentAlignment.MiddleLeft, false, true);
			}
			base.OnPaint(e);
		}
	}
}

using System.Drawing;
using System.Windows.Forms;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// The estimator's tab strip: tab 0 shows the measurement list, tab 1 the solver fields.
	/// </summary>
	public class CalcImageTabs : Control
	{
		private static readonly StringFormat format = new StringFormat
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Center
		};

		private string[] captions;
		private int count;
		private int tabWidth;
		private int selectedTab;

		/// <param name="width">width of one tab</param>
		/// <param name="unused">the estimators pass true; nothing here depends on it</param>
		public CalcImageTabs(Control parent, TabTypes tabType, int left, int top, int count, int width, bool unused, int selected)
		{
			this.captions = new string[] { (tabType == TabTypes.EstimatorLength) ? "Lengths" : "Areas", "Settings & Totals" };
			this.count = count;
			this.tabWidth = width;
			this.selectedTab = selected;
			this.BackColor = Color.White;
			this.Bounds = new Rectangle(left, top, count * width, 20);
			this.Parent = parent;
		}

		public int SelectedTab { get { return selectedTab; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			for (int n = 0; n < count; n++)
			{
				Rectangle r = new Rectangle(n * tabWidth, 0, tabWidth - 1, Height - 1);
				bool selected = (n == selectedTab);
				e.Graphics.FillRectangle(selected ? App.Brushes.White : SystemBrushes.Control, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
				// the selected tab is open at the bottom, joined to the list below it
				if (selected) e.Graphics.DrawLine(Pens.White, r.Left + 1, r.Bottom, r.Right - 1, r.Bottom);
				e.Graphics.DrawString(captions[n], selected ? App.Fonts.MemberLabel : App.Fonts.Label, App.Brushes.Black, r, format);
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// SelectedTab changes before MouseDown is raised: the estimator reads it in its handler.
			int n = e.X / tabWidth;
			if ((e.X >= 0) && (n < count))
			{
				selectedTab = n;
				Invalidate();
			}
			base.OnMouseDown(e);
		}
	}
}

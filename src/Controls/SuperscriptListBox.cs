using System.Windows.Forms;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// A list box whose rows draw ^…^ as superscript, as unit symbols are stored (m^2^).
	/// </summary>
	public class SuperscriptListBox : ListBox
	{
		public SuperscriptListBox()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}

		/// <summary>
		/// The text drawn for a row.
		/// </summary>
		protected virtual string RowText(int index)
		{
			return Items[index].ToString();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if ((e.Index < 0) || (e.Index >= Items.Count)) return;
			if ((e.State & DrawItemState.Selected) != 0)
			{
				e.Graphics.FillRectangle(App.Brushes.SelectedItemBackground, e.Bounds);
			}
			else
			{
				e.DrawBackground();
			}
			DrawText.DrawString(e.Graphics, RowText(e.Index), Font, App.Brushes.Black, e.Bounds, ContentAlignment.MiddleLeft, false, true);
			base.OnDrawItem(e);
		}
	}
}

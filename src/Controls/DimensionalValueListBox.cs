using System;
using System.Windows.Forms;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// Owner-drawn list of DimensionalValue rows with a right-click menu of value commands. Its
	/// rows are as high as the list pad's buttons, so each value sits beside its field's button.
	/// </summary>
	public class DimensionalValueListBox : SuperscriptListBox
	{
		public event EventHandler ConvertValue;
		public event EventHandler PasteValue;
		public event EventHandler RecallUnits;
		public event EventHandler ClearValue;
		public event EventHandler ClearAllValues;
		/// <summary>
		/// Raised when TopIndex changes, so the list pad can scroll with the list.
		/// </summary>
		public event EventHandler ScrollChanged;

		public bool AllowPastes { get; set; } = true;
		public bool AllowAutoPaste { get; set; } = true;
		/// <summary>
		/// Clearing removes the row; when false the value is emptied in place, as solver fields need.
		/// </summary>
		public bool RemoveOnClear { get; set; } = true;
		public bool NumberedList { get; set; } = true;

		private MenuItem mnuPaste;
		private MenuItem mnuRecallUnits;
		private int lastTopIndex;

		public DimensionalValueListBox()
		{
			this.ItemHeight = CalcListImagePad.RowHeight;
			// a border would shift the rows off the pad's buttons
			this.BorderStyle = BorderStyle.None;
			mnuPaste = new MenuItem("Paste", delegate { Raise(PasteValue); });
			mnuRecallUnits = new MenuItem("Recall Units", delegate { Raise(RecallUnits); });
			this.ContextMenu = new ContextMenu(new MenuItem[] {
				new MenuItem("Convert", delegate { Raise(ConvertValue); }),
				new MenuItem("Copy", CopyValue),
				mnuPaste,
				mnuRecallUnits,
				new MenuItem("Clear", delegate { ClearSelectedItem(); }),
				new MenuItem("Clear All", delegate { Raise(ClearAllValues); }) });
			this.ContextMenu.Popup += ContextMenu_Popup;
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null) handler(this, EventArgs.Empty);
		}

		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			mnuPaste.Visible = AllowPastes;
			mnuRecallUnits.Visible = (RecallUnits != null);
		}

		/// <summary>
		/// Puts the selected value on the clipboard in the form the solver's paste reads.
		/// </summary>
		private void CopyValue(object sender, EventArgs e)
		{
			DimensionalValue dv = SelectedItem as DimensionalValue;
			// an empty row has no units to copy
			if ((dv == null) || (dv.UnitDefinition == null)) return;
			DataObject data = new DataObject();
			data.SetData("SerializableDimensionalValue", new SerializableDimensionalValue(dv));
			Clipboard.SetDataObject(data, true);
		}

		/// <summary>
		/// Clears the selected row, then raises ClearValue.
		/// </summary>
		public void ClearSelectedItem()
		{
			int n = SelectedIndex;
			if (n < 0) return;
			if (RemoveOnClear)
			{
				Items.RemoveAt(n);
			}
			else
			{
				// The row is the solver field's own value object: emptied in place, the field has
				// no units and counts as cleared.
				DimensionalValue dv = (DimensionalValue)Items[n];
				dv.UnitDefinition = null;
				dv.SetValueForCurrentUnits(0, true);
				Invalidate();
			}
			Raise(ClearValue);
		}

		/// <summary>
		/// The rows are drawn from their values, so a repaint shows the new formats.
		/// </summary>
		public void UpdateFormats()
		{
			Invalidate();
		}

		protected override string RowText(int index)
		{
			string text = Items[index].ToString();
			return NumberedList ? (index + 1) + ": " + text : text;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A right click selects the row under it and counts as a click on it, so the menu acts
			// on that row and the solver makes its field the active one.
			if (e.Button == MouseButtons.Right)
			{
				int n = IndexFromPoint(e.X, e.Y);
				if (n >= 0)
				{
					SelectedIndex = n;
					OnClick(e);
				}
			}
			base.OnMouseDown(e);
		}

		// Mono's ListBox raises no scroll event: TopIndex is checked whenever rows are drawn or
		// the selection moves.
		private void CheckScroll()
		{
			if (TopIndex == lastTopIndex) return;
			lastTopIndex = TopIndex;
			Raise(ScrollChanged);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			CheckScroll();
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			CheckScroll();
			base.OnSelectedIndexChanged(e);
		}
	}
}

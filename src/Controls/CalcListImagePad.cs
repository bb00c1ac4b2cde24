using System;
using System.Drawing;
using System.Windows.Forms;
using Valsara.Advantage.Solvers;

namespace Valsara.Advantage.Controls
{
	public delegate void ListImagePadEventHandler(object sender, ListImagePadEventArgs e);

	public class ListImagePadEventArgs : EventArgs
	{
		private int selectedListItem;

		public ListImagePadEventArgs(int selectedListItem)
		{
			this.selectedListItem = selectedListItem;
		}

		/// <summary>
		/// Index of the row whose button was pressed.
		/// </summary>
		public int SelectedListItem { get { return selectedListItem; } }
	}

	/// <summary>
	/// A column of buttons, one for each row of the value list to its right, labelled with the
	/// solver's field names. It is as tall as all its rows; the solver moves it as the list scrolls.
	/// </summary>
	public class CalcListImagePad : Control
	{
		// DimensionalValueListBox uses the same row height, so its rows line up with the buttons.
		internal const int RowHeight = 17;

		private static readonly StringFormat format = new StringFormat(StringFormatFlags.NoWrap)
		{
			LineAlignment = StringAlignment.Center,
			Trimming = StringTrimming.EllipsisCharacter
		};

		public string listImageName;
		public event ListImagePadEventHandler ListItemPressed;

		private string[] names;
		private bool[] labels;
		private int pressedRow = -1;

		public CalcListImagePad(Control parent, string listImageName)
			: this(parent, listImageName, 0)
		{
		}

		public CalcListImagePad(Control parent, string listImageName, int count)
			: this(parent, listImageName, new SolverField[count])
		{
		}

		public CalcListImagePad(Control parent, string listImageName, SolverField[] fields)
		{
			this.listImageName = listImageName;
			// The names are read now: the estimators rename their fields before they build the pad.
			names = new string[fields.Length];
			labels = new bool[fields.Length];
			for (int n = 0; n < fields.Length; n++)
			{
				if (fields[n] == null) continue;
				names[n] = fields[n].Name;
				labels[n] = fields[n].ThisIsALabel;
			}
			this.BackColor = Color.White;
			this.Bounds = new Rectangle(0, 0, 120, RowHeight * fields.Length);
			this.Parent = parent;
		}

		public int ItemHeight { get { return RowHeight; } }

		/// <summary>
		/// The button row at y, or -1 for none (label rows are not buttons).
		/// </summary>
		private int RowAt(int y)
		{
			int n = y / RowHeight;
			return ((y >= 0) && (n < names.Length) && !labels[n]) ? n : -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			for (int n = 0; n < names.Length; n++)
			{
				Rectangle r = new Rectangle(0, n * RowHeight, Width, RowHeight);
				if (!labels[n])
				{
					ControlPaint.DrawButton(e.Graphics, r, (n == pressedRow) ? ButtonState.Pushed : ButtonState.Normal);
				}
				r.Inflate(-3, 0);
				e.Graphics.DrawString(names[n] ?? "", labels[n] ? App.Fonts.MemberLabel : App.Fonts.Label, App.Brushes.Black, r, format);
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressedRow = RowAt(e.Y);
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// As on the image keypads, the press counts only when released on the same button.
			if ((pressedRow >= 0) && (pressedRow == RowAt(e.Y)) && (ListItemPressed != null))
			{
				ListItemPressed(this, new ListImagePadEventArgs(pressedRow));
			}
			pressedRow = -1;
			Invalidate();
			base.OnMouseUp(e);
		}
	}
}

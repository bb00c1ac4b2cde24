/*
 * Lets the user reorder the main tabs by selecting a row and moving it with the Up and Down
 * buttons. The rows are painted by hand: DrawIcons fills the item box, highlights the selected row
 * and draws each tab's bitmap and name. It is called from OnPaint and again directly after every
 * change. A mouse click in the box picks a row from its Y offset. EnableButtons disables Up on the
 * first row and Down on the last, so swaps stay inside the array, which belongs to the caller and
 * is changed in place.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Forms
{
	internal class DummyTabOrder
	{
		public DummyTabOrder() { }
	}

	/// <summary>
	/// Form for setting tab order.
	/// </summary>
	public class frmTabOrder : System.Windows.Forms.Form
	{
		private Button btnUp;
		private Button btnDown;
		private Rectangle itemBoxRec;

		public frmTabOrder(MainTabTypes[] tabs)
		{
			btnUp = new Button();
			btnUp.Text = "Up";
			btnUp.Bounds = new Rectangle(172, 30, 60, 23);
			btnUp.Click += new EventHandler(btnUp_Click);

			btnDown = new Button();
			btnDown.Text = "Down";
			btnDown.Bounds = new Rectangle(172, 58, 60, 23);
			btnDown.Click += new EventHandler(btnDown_Click);

			// The rows sit inside the frame OnPaint draws at (1, 1, 238, 240), below its caption and
			// left of the buttons. The array is reordered in place, so the caller sees the new order.
			TabArray = tabs;
			// The box is one 23-pixel row per tab, so 6 tabs give a height of 138, from y 30 to
			// 168.
			itemBoxRec = new Rectangle(8, 30, 158, TabArray.Length * itemHeight);
			selectedIndex = 0;
			// EnableButtons reads both buttons, so it must run after they are created above.
			EnableButtons();

			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ClientSize = new Size(240, 242);
			this.BackColor = Color.White;
			this.Controls.Add(btnUp);
			this.Controls.Add(btnDown);
			this.Text = "Main Tab Order";
			this.StartPosition = FormStartPosition.Manual;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Icon = App.Images.GetAppIcon();
			this.ShowInTaskbar = false;

			// position it at the last remembered position
			this.Location = new Point(App.WinSettings.OptionsFormLeft, App.WinSettings.OptionsFormTop);
			this.TopMost = App.WinSettings.TopMost;
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			// This is reached only when selectedIndex is above 0, because Up is disabled on the
			// first row.
			MainTabTypes temp = TabArray[selectedIndex];
			TabArray[selectedIndex] = TabArray[selectedIndex-1];
			TabArray[selectedIndex-1] = temp;
			--selectedIndex;
			// Only the item box is redrawn, straight onto the screen, rather than invalidating the
			// whole form.
			using(Graphics g = this.CreateGraphics()) DrawIcons(g);
			EnableButtons();
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			MainTabTypes temp = TabArray[selectedIndex];
			TabArray[selectedIndex] = TabArray[selectedIndex+1];
			TabArray[selectedIndex+1] = temp;
			++selectedIndex;
			using(Graphics g = this.CreateGraphics()) DrawIcons(g);
			EnableButtons();
		}

		private void EnableButtons()
		{
			btnUp.Enabled = (selectedIndex != 0);
			btnDown.Enabled = (selectedIndex != TabArray.Length - 1);
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			App.DrawUtilities.DrawFrameWithCaption(e.Graphics, "Main Tab Order", 1, 1, 238, 240);
			DrawIcons(e.Graphics);
			base.OnPaint (e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// store the windows location
			if (this.WindowState == FormWindowState.Normal) 
			{
				// These are the same OptionsForm coordinates that frmQuickPickUnits saves and
				// restores.
				App.WinSettings.OptionsFormLeft = this.Left;
				App.WinSettings.OptionsFormTop = this.Top;
			}
			base.OnClosing (e);
		}

		const int itemHeight = 23;
		public MainTabTypes[] TabArray;
		int selectedIndex;

		#region mouse handling

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(itemBoxRec.Contains(e.X, e.Y))
			{
				// For example, a click at Y 80 gives (80 - 30) / 23 = 2.17, which is row 2.
				// Contains excludes the box's bottom edge, so the row stays below TabArray.Length.
				selectedIndex = (int) Math.Floor((e.Y-itemBoxRec.Y)/(double)itemHeight);
				using(Graphics g = CreateGraphics()) DrawIcons(g);
				EnableButtons();
			}
			base.OnMouseDown (e);
		}
		#endregion

		#region form stuff
		private void DrawIcons(System.Drawing.Graphics g) {
			g.FillRectangle(App.Brushes.White, itemBoxRec);

			//
			// draw border around selected item
			//
			Rectangle r;
			if(selectedIndex > -1)
			{
				r = new Rectangle(itemBoxRec.X, itemBoxRec.Y + selectedIndex * itemHeight, itemBoxRec.Width - 1, itemHeight - 1);
				g.FillRectangle(App.Brushes.SelectedItemBackground, r);
				Pen p = new Pen(Color.DarkKhaki);
				g.DrawRectangle(p, r);
				p.Dispose();
			}

			//
			// draw tab icons and text
			//
			Bitmap b;
			for(int i=0; i<TabArray.Length; ++i)
			{
				b = Names.GetMainTabBitmap(TabArray[i]);
				// Each icon is centred in a 32-pixel column at the left of its row. A 16 by 16
				// bitmap, for example, sits 8 pixels in and 3 pixels down from the row's top.
				r = new Rectangle(itemBoxRec.X + (32-b.Width)/2, itemBoxRec.Y + i*itemHeight + (itemHeight-b.Height)/2, b.Width, b.Height);

				g.DrawImage(b, r, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, App.ImageAttributes.Transparent);

				// The name fills the rest of the row to the right of the icon column and is
				// vertically centred.
				r = new Rectangle(itemBoxRec.X + 32, itemBoxRec.Y + i*itemHeight, itemBoxRec.Width - 32, itemHeight);
				DrawText.DrawString(g, Names.GetName(TabArray[i]), App.Fonts.Bold9, App.Brushes.Black, r, Valsara.Advantage.Enums.ContentAlignment.MiddleLeft, false, false);
			}
		}
		#endregion // form stuff

	} // class frmTabOrder
} // namespace

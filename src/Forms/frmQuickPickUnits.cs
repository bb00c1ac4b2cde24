/*
 * Lets the user assign a quantity type and one of its units to a button on an embedded mini units
 * keypad. The constructor builds two list boxes and fills the left one with the built-in quantity
 * types. Choosing a type refills the right list with that type's unit symbols, starting at the
 * first. Pressing a keypad key stores both current selections in the passed settings object's
 * arrays at that key's slot. Closing the form saves App.Settings to disk and remembers the window
 * position, and Escape closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Controls;

namespace Valsara.Advantage.Forms
{
	/// <summary>
	/// Form for quick picking quantitiy types and/or units.
	/// </summary>
	public class frmQuickPickUnits : Form
	{

		#region private members

		private Valsara.Advantage.Controls.SuperscriptListBox quantitiesListBox;
		private Valsara.Advantage.Controls.SuperscriptListBox unitsListBox;
		private Valsara.Advantage.Controls.CalcImageKeypad kpUnits;
		private CalculatorSettings settings;
		/// <summary>
		/// Set while the units list is being rebuilt, so the repopulation in
		/// quantitiesListBox_SelectedIndexChanged cannot start again while it is running.
		/// </summary>
		private bool loadingLists = false;

		#endregion // private members

		#region c'tors

		public frmQuickPickUnits(CalculatorSettings AppSettings)
		{
			App.PushCursor();
			this.Closing += new CancelEventHandler(frmQuickPickUnits_Closing);
			this.KeyPreview = true;
			// set up handler for esc key
			this.KeyDown += new KeyEventHandler(frmQuickPickUnits_KeyDown);
			// create our embedded lists
			quantitiesListBox = new Valsara.Advantage.Controls.SuperscriptListBox();
			quantitiesListBox.Location = new Point(3, 30);
			quantitiesListBox.Size = new Size(148, 177);
			quantitiesListBox.SelectedIndexChanged += new EventHandler(quantitiesListBox_SelectedIndexChanged);

			unitsListBox = new Valsara.Advantage.Controls.SuperscriptListBox();
			unitsListBox.Location = new Point(153, 30);
			unitsListBox.Size = new Size(85, 177);

			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ClientSize = new Size(240,295);
			this.BackColor = Color.White;
			this.Controls.Add(unitsListBox);
			this.Controls.Add(quantitiesListBox);
			this.Text = "Unit Button Assignments";
			this.StartPosition = FormStartPosition.Manual;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Icon = App.Images.GetAppIcon();
			this.ShowInTaskbar = false;

			// position it at the last remembered position
			this.Location = new Point(App.WinSettings.OptionsFormLeft, App.WinSettings.OptionsFormTop);

			settings = AppSettings;
			// LoadQTs sets SelectedIndex to 0, which fires the already attached
			// SelectedIndexChanged handler, so the units list is filled before the keypad is
			// created.
			LoadQTs();

			kpUnits = new Valsara.Advantage.Controls.CalcImageKeypad(this, KeypadIndex.MiniUnits, 237, 37);
			kpUnits.KeypadKeyPressed += new ImageKeypadEventHandler (kpUnits_KeypadKeyPressed);

			this.TopMost = App.WinSettings.TopMost;

			App.PopCursor();
		} // frmQuickPickUnits constructor

		#endregion //  c'tors

		#region event handlers

		/// <summary>
		/// Save the settings
		/// </summary>
		/// <remarks>
		/// Easier to store settings on form close than do a save every time something is changed.
		/// </remarks>
		private void frmQuickPickUnits_Closing(object sender, CancelEventArgs e)
		{
			// App.Settings is written to a file named Settings under the application settings
			// folder on every close. That object is not necessarily the one passed to the
			// constructor.
			App.Settings.SaveSettings(App.ApplicationSettingsPath + "\\Settings");

			// store the windows location
			if (this.WindowState == FormWindowState.Normal) 
			{
				// Only a normal-state position is kept, so a minimized or maximized window does
				// not overwrite the remembered spot. frmTabOrder shares these same OptionsForm
				// coordinates.
				App.WinSettings.OptionsFormLeft = this.Left;
				App.WinSettings.OptionsFormTop = this.Top;
			}
		}

		protected override void Dispose( bool disposing ){base.Dispose(disposing);}

		/// <summary>
		/// Populate the unitsListbox from the qt selected in qtListBox
		/// </summary>
		private void quantitiesListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The click sounds on every selection change, including the programmatic one from
			// LoadQTs, because it runs before the guard.
			App.KeyClick();
			if (!loadingLists)
			{
				loadingLists = true;

				unitsListBox.Items.Clear();
				// load up units lists
				foreach (UnitDefinition ud in App.QuantityTypes[quantitiesListBox.SelectedIndex].UnitDefinitions)
				{
					unitsListBox.Items.Add (ud.Symbol);
				}

				// Selecting the first unit keeps unitsListBox.SelectedItem non-null, which
				// kpUnits_KeypadKeyPressed relies on.
				unitsListBox.SelectedIndex = 0;			// default to the first item in the list

				unitsListBox.Refresh();

				loadingLists = false;
				quantitiesListBox.Focus();
			}
		}

		private void LoadQTs()
		{
			// load the quantitiy type listbox with the special predefined types
			quantitiesListBox.Items.Clear();
			foreach(QuantityType qt in App.QuantityTypes)
			{
				if(qt.IsBuiltIn)
				{
					quantitiesListBox.Items.Add(qt.Name);
				}
			}
			quantitiesListBox.SelectedIndex = 0;
		} // LoadQTs

		private void kpUnits_KeypadKeyPressed(object sender, ImageKeypadEventArgs e)
		{
			// KeyNone presses are ignored, so nothing is assigned.
			if(e.KeyCommand != KeyCommands.KeyNone)
			{
				// The same slot index is used for quickPickQTs and quickPickUnits, so the two
				// arrays stay paired entry by entry.
				int index = App.GetUnitButtonIndex(e.KeyCommand);
				settings.quickPickQTs[index] = quantitiesListBox.SelectedItem.ToString();
				settings.quickPickUnits[index] = unitsListBox.SelectedItem.ToString();
				// The keypad is repainted after its assignment changes.
				kpUnits.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Image img = App.Images.GetImage("UnitsTab.gif");
			// The instruction text is split around the lists, which span y 30 to 207. Step 1 sits
			// above them at y 0 and 14, and step 2 sits below them at y 208 and 222, just over the
			// tab image drawn at y 237.
			e.Graphics.DrawImage(img, 0, 237);

			e.Graphics.DrawString ("1. Select units that you want to", App.Fonts.MemberLabel, App.Brushes.Black, 5,0);
			e.Graphics.DrawString ("assign to a button:", App.Fonts.MemberLabel, App.Brushes.Black, 21, 14);
			e.Graphics.DrawString ("2. Click the button to assign the", App.Fonts.MemberLabel, App.Brushes.Black, 5,208);
			e.Graphics.DrawString ("selected units:", App.Fonts.MemberLabel, App.Brushes.Black, 21, 222);
			base.OnPaint (e);
		}

        private void frmQuickPickUnits_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
           // This works even while a list box has focus, because KeyPreview set in the constructor
           // routes keys to the form first.
           if(e.KeyCode == Keys.Escape)
           {
              this.Close();
           }
        }

		#endregion // event handlers

	} // class frmQuickPickUnits
} // namespace

using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Solvers;

namespace Valsara.Advantage.Forms
{
	// Inside Valsara.Advantage the bare name Solvers is the namespace.
	using SolverTypes = Valsara.Advantage.Enums.Solvers;

	/// <summary>
	/// The main window: the display over the Units and Estimator tabs.
	/// </summary>
	public class frmMain : Form
	{
		#region private members

		/// <summary>
		/// The estimators the PickSolver menu offers, in menu order.
		/// </summary>
		private static readonly SolverTypes[] estimatorTypes = new SolverTypes[] {
			SolverTypes.EstimatorBlocks, SolverTypes.EstimatorTrim, SolverTypes.EstimatorBricks,
			SolverTypes.EstimatorGeneralArea, SolverTypes.EstimatorPaint, SolverTypes.EstimatorPrimer,
			SolverTypes.EstimatorRoll, SolverTypes.EstimatorStain, SolverTypes.EstimatorStuds};

		private MainTabTypes[] tabOrder = new MainTabTypes[] {MainTabTypes.Units, MainTabTypes.Estimator};
		private TabControl tabMain;
		/// <summary>
		/// The pages by MainTabTypes value; tabOrder decides the order they are shown in.
		/// </summary>
		private TabPage[] pages = new TabPage[2];
		private CalcImageKeypad kpUnits;
		private CalcImageKeypad kpEstimator;
		private int kpEstimatorHeight;
		private ContextMenu estimatorMenu;
		private EstimatorBaseControl estimator;

		#endregion // private members

		#region c'tors

		public frmMain()
		{
			App.PushCursor();
			this.KeyPreview = true;
			this.KeyPress += new KeyPressEventHandler(frmMain_KeyPress);
			this.Closing += new CancelEventHandler(frmMain_Closing);

			App.MainDisplay.Location = new Point(0, 0);
			this.Controls.Add(App.MainDisplay);

			tabMain = new TabControl();
			tabMain.ImageList = new ImageList();
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i] = new TabPage(Names.GetName((MainTabTypes)i));
				pages[i].BackColor = Color.White;
				tabMain.ImageList.Images.Add(Names.GetMainTabBitmap((MainTabTypes)i));
				pages[i].ImageIndex = i;
			}
			// A page is about 8 px narrower than its TabControl; the control overhangs the form by 4 px
			// each side so the 240 px keypads fit the pages.
			tabMain.Bounds = new Rectangle(-4, App.MainDisplay.Bottom, 248, 272);
			ReorderTabs();
			this.Controls.Add(tabMain);

			// The pages get their size only when the TabControl lays them out, so what sits on them
			// is anchored to follow.
			pages[(int)MainTabTypes.Units].Paint += new PaintEventHandler(pageUnits_Paint);
			kpUnits = new CalcImageKeypad(pages[(int)MainTabTypes.Units], KeypadIndex.MiniUnits, 0, 37);
			kpUnits.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			kpUnits.KeypadKeyPressed += new ImageKeypadEventHandler(kpUnits_KeypadKeyPressed);

			kpEstimator = new CalcImageKeypad(pages[(int)MainTabTypes.Estimator], KeypadIndex.Estimator, 0, 0);
			kpEstimator.Anchor = kpUnits.Anchor;
			kpEstimator.KeypadKeyPressed += new ImageKeypadEventHandler(kpEstimator_KeypadKeyPressed);
			kpEstimatorHeight = kpEstimator.Height;

			estimatorMenu = new ContextMenu();
			foreach (SolverTypes t in estimatorTypes)
			{
				estimatorMenu.MenuItems.Add(Names.GetName(t), new EventHandler(estimatorMenu_Click));
			}
			SetEstimator(App.Settings.DefaultEstimator);

			MainMenu menu = new MainMenu();
			MenuItem options = menu.MenuItems.Add("&Options");
			options.MenuItems.Add("Unit Button Assignments...", new EventHandler(mnuUnitButtons_Click));
			options.MenuItems.Add("Main Tab Order...", new EventHandler(mnuTabOrder_Click));
			MenuItem est = menu.MenuItems.Add("&Estimator");
			est.MenuItems.Add("Diagram", new EventHandler(mnuDiagram_Click));
			est.MenuItems.Add("Save Measurements...", new EventHandler(mnuSaveMeasurements_Click));
			menu.MenuItems.Add("&Help").MenuItems.Add("Register...", new EventHandler(mnuRegister_Click));
			this.Menu = menu;

			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.ClientSize = new Size(240, tabMain.Bottom);
			this.BackColor = Color.White;
			this.Icon = App.Images.GetAppIcon();
			this.TopMost = App.WinSettings.TopMost;
			SetTitle();

			App.PopCursor();
		}

		#endregion // c'tors

		#region private methods

		private void SetTitle()
		{
			this.Text = App.Title;
			if (App.RegistrationType == RegistrationType.Demo)
			{
				this.Text += " - " + App.EvaluationDaysRemaining.ToString() + " days left";
			}
		}

		private void ReorderTabs()
		{
			TabPage selected = tabMain.SelectedTab;
			tabMain.TabPages.Clear();
			foreach (MainTabTypes t in tabOrder)
			{
				tabMain.TabPages.Add(pages[(int)t]);
			}
			if (selected != null)
			{
				tabMain.SelectedTab = selected;
			}
		}

		/// <summary>
		/// Replaces the estimator, saving the old one's values first; the choice is remembered so the
		/// next start opens it.
		/// </summary>
		private void SetEstimator(SolverTypes type)
		{
			App.PushCursor();
			if (estimator != null)
			{
				estimator.SaveValues();
				estimator.Dispose();
			}
			switch (type)
			{
				case SolverTypes.EstimatorTrim:
					estimator = new EstimatorBoard();
					break;
				case SolverTypes.EstimatorBricks:
					estimator = new EstimatorBricks();
					break;
				case SolverTypes.EstimatorGeneralArea:
					estimator = new EstimatorGeneralArea();
					break;
				case SolverTypes.EstimatorPaint:
					estimator = new EstimatorPaint();
					break;
				case SolverTypes.EstimatorPrimer:
					estimator = new EstimatorPrimer();
					break;
				case SolverTypes.EstimatorRoll:
					estimator = new EstimatorRoll();
					break;
				case SolverTypes.EstimatorStain:
					estimator = new EstimatorStain();
					break;
				case SolverTypes.EstimatorStuds:
					estimator = new EstimatorStuds();
					break;
				default:
					estimator = new EstimatorBlocks();
					break;
			}
			estimator.ConvertValue += new EventHandler(estimator_ConvertValue);
			// Sized before it is added: a list made while 0 px high opens scrolled down a row.
			LayoutEstimator();
			pages[(int)MainTabTypes.Estimator].Controls.Add(estimator);
			estimator.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			kpEstimator.Text = estimator.Name;
			App.Settings.DefaultEstimator = estimator.SolverType;
			App.PopCursor();
		}

		/// <summary>
		/// The estimator fills the page below the keypad, whether that is open or collapsed.
		/// </summary>
		private void LayoutEstimator()
		{
			Size page = pages[(int)MainTabTypes.Estimator].ClientSize;
			estimator.Bounds = new Rectangle(0, kpEstimator.Bottom, page.Width, page.Height - kpEstimator.Bottom);
		}

		#endregion // private methods

		#region event handlers

		private void frmMain_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = App.MainDisplay.EditKey(e.KeyChar);
		}

		private void frmMain_Closing(object sender, CancelEventArgs e)
		{
			estimator.SaveValues();
			App.Settings.SaveSettings(App.ApplicationSettingsPath + "\\Settings");
		}

		private void pageUnits_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImage(App.Images.GetImage("UnitsTab.gif"), 0, 0);
		}

		private void kpUnits_KeypadKeyPressed(object sender, ImageKeypadEventArgs e)
		{
			if (e.KeyCommand != KeyCommands.KeyNone)
			{
				App.KeyClick();
				int i = App.GetUnitButtonIndex(e.KeyCommand);
				App.MainDisplay.SetUnits(App.QuantityTypes[App.Settings.quickPickQTs[i]].UnitDefinitions[App.Settings.quickPickUnits[i]]);
			}
		}

		private void kpEstimator_KeypadKeyPressed(object sender, ImageKeypadEventArgs e)
		{
			if (e.KeyCommand != KeyCommands.KeyNone)
			{
				App.KeyClick();
			}
			switch (e.KeyCommand)
			{
				case KeyCommands.KeyPickSolver:
					estimatorMenu.Show(kpEstimator, new Point(e.X, e.Y));
					// While the menu is open the keypad still counts the key as pressed and paints
					// only that key; repaint it all once the press is over.
					kpEstimator.Invalidate();
					break;
				case KeyCommands.KeyStore:
					estimator.Store(App.MainDisplay.XValue);
					// Store commits a value still being typed.
					App.MainDisplay.Invalidate();
					break;
				case KeyCommands.KeyRecall:
					estimator.Recall();
					break;
				case KeyCommands.KeyConvertUnits:
					estimator_ConvertValue(sender, e);
					break;
				case KeyCommands.KeyDefault:
					estimator.ResetDefaults();
					break;
				case KeyCommands.KeyClear:
					estimator.Clear();
					break;
				case KeyCommands.KeyToggleKeypad:
					// Collapsed, only the header with the toggle key shows.
					kpEstimator.Height = (kpEstimator.Height == kpEstimatorHeight) ? 16 : kpEstimatorHeight;
					LayoutEstimator();
					break;
			}
		}

		private void estimatorMenu_Click(object sender, EventArgs e)
		{
			SetEstimator(estimatorTypes[((MenuItem)sender).Index]);
		}

		/// <summary>
		/// Converts the selected measurement, or on the fields tab the active field's value, to
		/// units the user picks.
		/// </summary>
		private void estimator_ConvertValue(object sender, EventArgs e)
		{
			DimensionalValue dv = (estimator.SelectedTab == 0) ? estimator.SelectedMeasurement : estimator.ActiveField.DimensionalValue;
			// nothing selected, or a cleared value without units
			if (dv == null || dv.UnitDefinition == null) return;
			UnitDefinition ud = App.QuestionDialog("Select the units to convert to.", "Convert Units", dv.UnitDefinition.QuantityType.UnitDefinitions);
			if (ud != null)
			{
				dv.UnitDefinition = ud;
				estimator.Refresh();
			}
		}

		private void mnuUnitButtons_Click(object sender, EventArgs e)
		{
			new frmQuickPickUnits(App.Settings).ShowDialog();
			kpUnits.Invalidate();
		}

		private void mnuTabOrder_Click(object sender, EventArgs e)
		{
			// frmTabOrder reorders tabOrder in place.
			new frmTabOrder(tabOrder).ShowDialog();
			ReorderTabs();
		}

		private void mnuDiagram_Click(object sender, EventArgs e)
		{
			estimator.Diagram();
		}

		private void mnuSaveMeasurements_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				StreamWriter sw = new StreamWriter(dlg.FileName);
				estimator.FormatAndSaveMeasurements(sw);
				sw.Close();
			}
			dlg.Dispose();
		}

		private void mnuRegister_Click(object sender, EventArgs e)
		{
			frmRegister.Register();
			SetTitle();
		}

		#endregion // event handlers

	} // class frmMain
} // namespace

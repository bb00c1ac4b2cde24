using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage
{
	/// <summary>
	/// The program's shared state: settings, unit table, display, resources and common dialogs.
	/// </summary>
	public static class App
	{
		public static CalculatorSettings Settings = new CalculatorSettings();
		public static string ApplicationSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calculator");
		public static string CommonApplicationDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Calculator");
		/// <summary>Separates the parts of a line in the solvers' data files.</summary>
		public static string DataSeperator = "|";
		public static string Title = "Calculator";
		public static RegistrationType RegistrationType = RegistrationType.Demo;
		public static string RegistrationCode = "";
		public static int SerialNumber;
		public static int EvaluationDaysRemaining;
		public static bool recallPressed = false;

		private static QuantityTypeCollection quantityTypes;
		private static UnitDefinitionCollection unitDefinitions;
		private static CalcImageDisplay mainDisplay;
		private static int cursorDepth = 0;

		public static QuantityTypeCollection QuantityTypes
		{
			get { LoadUnitTable(); return quantityTypes; }
		}

		/// <summary>Every unit of the table, by symbol.</summary>
		public static UnitDefinitionCollection UnitDefinitions
		{
			get { LoadUnitTable(); return unitDefinitions; }
		}

		/// <summary>
		/// Makes the unit table on first use, so that it takes the loaded settings' currency.
		/// </summary>
		private static void LoadUnitTable()
		{
			if (quantityTypes != null) return;
			quantityTypes = QuantityType.CreateTable(Settings.DefaultCurrencyCode);
			unitDefinitions = new UnitDefinitionCollection();
			foreach (QuantityType qt in quantityTypes) unitDefinitions.AddRange(qt.UnitDefinitions);
		}

		public static CalcImageDisplay MainDisplay
		{
			get { return mainDisplay ?? (mainDisplay = new CalcImageDisplay()); }
			set { mainDisplay = value; }
		}

		public static string NumberDecimalSeparator
		{
			get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
		}

		public static class WinSettings
		{
			public static int OptionsFormLeft = 100;
			public static int OptionsFormTop = 100;
			public static int DiagramFormLeft = 100;
			public static int DiagramFormTop = 100;
			public static bool TopMost = false;
		}

		/// <summary>
		/// Images from the Images folder shipped beside the program.
		/// </summary>
		public static class Images
		{
			private static readonly Dictionary<string, Image> cache = new Dictionary<string, Image>();

			public static Icon GetAppIcon()
			{
				return new Icon(Path.Combine(Folder, "App.ico"));
			}

			public static Image GetImage(string fileName)
			{
				Image img;
				if (!cache.TryGetValue(fileName, out img))
				{
					img = Image.FromFile(Path.Combine(Folder, fileName));
					cache[fileName] = img;
				}
				return img;
			}

			private static string Folder
			{
				get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images"); }
			}

			public static Image SolverDD { get { return GetImage("SolverDD.gif"); } }
			public static Image SolverDDPressed { get { return GetImage("SolverDDPressed.gif"); } }
			public static Image EstimatorDD { get { return GetImage("EstimatorDD.gif"); } }
			public static Image EstimatorDDPressed { get { return GetImage("EstimatorDDPressed.gif"); } }
			public static Image MiniUp { get { return GetImage("MiniUp.gif"); } }
			public static Image MiniDown { get { return GetImage("MiniDown.gif"); } }
			public static Image Options { get { return GetImage("Options.gif"); } }
			public static Image OptionsPressed { get { return GetImage("OptionsPressed.gif"); } }
			public static Image Help { get { return GetImage("Help.gif"); } }
			public static Image HelpPressed { get { return GetImage("HelpPressed.gif"); } }
			public static Image Ok { get { return GetImage("Ok.gif"); } }
			public static Image OkPressed { get { return GetImage("OkPressed.gif"); } }
			public static Image EstimatorStore { get { return GetImage("EstimatorStore.gif"); } }
			public static Image EstimatorStorePressed { get { return GetImage("EstimatorStorePressed.gif"); } }
			public static Image SwapXandY { get { return GetImage("SwapXandY.gif"); } }
			public static Image SwapXandYPressed { get { return GetImage("SwapXandYPressed.gif"); } }
			public static Image RollDown { get { return GetImage("RollDown.gif"); } }
			public static Image RollDownPressed { get { return GetImage("RollDownPressed.gif"); } }
			public static Image Pi { get { return GetImage("Pi.gif"); } }
			public static Image PiPressed { get { return GetImage("PiPressed.gif"); } }
			public static Image Backspace { get { return GetImage("Backspace.gif"); } }
			public static Image BackspacePressed { get { return GetImage("BackspacePressed.gif"); } }
			public static Image SquareRoot { get { return GetImage("SquareRoot.gif"); } }
			public static Image SquareRootPressed { get { return GetImage("SquareRootPressed.gif"); } }
		}

		public static class Fonts
		{
			public static readonly Font Label = new Font(FontFamily.GenericSansSerif, 8f);
			public static readonly Font MemberLabel = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
			public static readonly Font UnitButton = new Font(FontFamily.GenericSansSerif, 8f);
			public static readonly Font UnitButtonSmall = new Font(FontFamily.GenericSansSerif, 7f);
			public static readonly Font Bold9 = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold);
		}

		public static class Brushes
		{
			public static readonly Brush Black = new SolidBrush(Color.Black);
			public static readonly Brush White = new SolidBrush(Color.White);
			public static readonly Brush SelectedItemBackground = new SolidBrush(Color.FromArgb(250, 250, 210));
		}

		public static class ImageAttributes
		{
			/// <summary>Draws magenta pixels as transparent.</summary>
			public static readonly System.Drawing.Imaging.ImageAttributes Transparent = MakeTransparent();

			private static System.Drawing.Imaging.ImageAttributes MakeTransparent()
			{
				System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
				attributes.SetColorKey(Color.Magenta, Color.Magenta);
				return attributes;
			}
		}

		public static class DrawUtilities
		{
			/// <summary>
			/// A white box with a dark border and its caption in a strip across the top.
			/// </summary>
			public static void DrawFrameWithCaption(Graphics g, string caption, int x, int y, int width, int height)
			{
				g.FillRectangle(Brushes.White, x, y, width, height);
				using (Brush strip = new SolidBrush(Color.FromArgb(112, 134, 185)))
				{
					g.FillRectangle(strip, x, y, width, 18);
				}
				g.DrawRectangle(Pens.DarkGray, x, y, width, height);
				g.DrawString(caption, Fonts.MemberLabel, Brushes.White, x + 4, y + 3);
			}
		}

		/// <summary>
		/// The key click, when the settings ask for it.
		/// </summary>
		public static void KeyClick()
		{
			// a short beep: SystemSounds loops forever under Mono on a machine without a sound device
			if (Settings.Keyclick) Console.Beep(2000, 10);
		}

		/// <summary>
		/// Shows the wait cursor until the matching PopCursor; calls may nest.
		/// </summary>
		public static void PushCursor()
		{
			cursorDepth++;
			Cursor.Current = Cursors.WaitCursor;
		}

		public static void PopCursor()
		{
			if (cursorDepth > 0) cursorDepth--;
			if (cursorDepth == 0) Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// KeyUnits1 to KeyUnits12 give 0 to 11, the index of the quick-pick pair.
		/// </summary>
		public static int GetUnitButtonIndex(KeyCommands key)
		{
			return (int)key - (int)KeyCommands.KeyUnits1;
		}

		/// <summary>
		/// True when the value's units are of the quantity type; otherwise offers to give the
		/// value units of that type, as the estimators' Store does.
		/// </summary>
		public static bool ValidateQuantityType(DimensionalValue dv, QuantityType qt)
		{
			if (dv.UnitDefinition != null && dv.UnitDefinition.QuantityType == qt) return true;
			if (QuestionDialog("The value's units are incompatible.", "Invalid Units", 0, 1, new string[] { "Change Current Value Units", "Cancel" }) != 0) return false;
			UnitDefinition ud = QuestionDialog("This command requires '" + qt.Name + "' units. Reset units below or cancel.", "Invalid Units", qt.UnitDefinitions);
			if (ud == null) return false;
			dv.SetUnitsForCurrentValue(ud);
			MainDisplay.Invalidate();
			return true;
		}

		/// <summary>
		/// Asks a question with a button for each answer; returns the index of the button pressed,
		/// or cancelButton when the box is closed.
		/// </summary>
		public static int QuestionDialog(string text, string caption, int defaultButton, int cancelButton, string[] buttons)
		{
			int answer = cancelButton;
			using (Form dlg = CreateDialog(text, caption))
			{
				int top = dlg.ClientSize.Height;
				for (int i = 0; i < buttons.Length; i++)
				{
					Button btn = new Button();
					btn.Text = buttons[i];
					btn.Bounds = new Rectangle(10, top + i * 28, 220, 24);
					int index = i;
					btn.Click += delegate { answer = index; dlg.Close(); };
					dlg.Controls.Add(btn);
					if (i == defaultButton) dlg.AcceptButton = btn;
				}
				dlg.ClientSize = new Size(240, top + buttons.Length * 28 + 6);
				dlg.ShowDialog();
			}
			return answer;
		}

		/// <summary>
		/// Asks for one of the given units; returns it, or null when cancelled.
		/// </summary>
		public static UnitDefinition QuestionDialog(string text, string caption, UnitDefinitionCollection units)
		{
			UnitDefinition picked = null;
			using (Form dlg = CreateDialog(text, caption))
			{
				int top = dlg.ClientSize.Height;
				SuperscriptListBox list = new SuperscriptListBox();
				list.Bounds = new Rectangle(10, top, 220, 110);
				foreach (UnitDefinition ud in units) list.Items.Add(ud.Symbol);
				list.SelectedIndex = 0;
				Button ok = new Button();
				ok.Text = "OK";
				ok.Bounds = new Rectangle(10, top + 116, 105, 24);
				ok.Click += delegate { picked = units[list.SelectedIndex]; dlg.Close(); };
				list.DoubleClick += delegate { ok.PerformClick(); };
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.Bounds = new Rectangle(125, top + 116, 105, 24);
				cancel.Click += delegate { dlg.Close(); };
				dlg.Controls.AddRange(new Control[] { list, ok, cancel });
				dlg.AcceptButton = ok;
				dlg.CancelButton = cancel;
				dlg.ClientSize = new Size(240, top + 146);
				dlg.ShowDialog();
			}
			return picked;
		}

		/// <summary>
		/// A fixed 240-wide dialog holding the text; callers add their controls below it.
		/// </summary>
		private static Form CreateDialog(string text, string caption)
		{
			Form dlg = new Form();
			dlg.Text = caption;
			dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.MaximizeBox = false;
			dlg.MinimizeBox = false;
			dlg.ShowInTaskbar = false;
			dlg.BackColor = Color.White;
			Label label = new Label();
			label.Text = text;
			label.Bounds = new Rectangle(10, 8, 220, 48);
			dlg.Controls.Add(label);
			dlg.ClientSize = new Size(240, 60);
			return dlg;
		}

		/// <summary>
		/// Puts a copy of the value into the display.
		/// </summary>
		public static void RecallValue(DimensionalValue dv)
		{
			MainDisplay.XValue = dv.Copy();
			MainDisplay.XValue.Editable = false;
			MainDisplay.Invalidate();
		}

		/// <summary>
		/// Gives the display's value these units.
		/// </summary>
		public static void RecallUnits(UnitDefinition ud)
		{
			MainDisplay.SetUnits(ud);
		}
	}
}

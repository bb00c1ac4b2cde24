/*
 * Runs frmMain and its dialogs end to end. Keys and keypad clicks go through the forms' protected
 * handlers, and private controls are found by reflection up the base classes. The tests follow a
 * typed value through a quick-pick unit into the estimator. They also check that switching
 * estimators and closing the main form write files to the settings folder, and cover the tab-order
 * dialog and a settings round trip.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Valsara.Advantage;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Forms;
using Xunit;

namespace Calculator.Tests
{
	public class StartTests
	{
		/// <summary>A private or protected field, looked up through the base classes.</summary>
		private static object Field(object o, string name)
		{
			// Returns null instead of throwing when no class in the chain declares the field.
			for (System.Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o);
			}
			return null;
		}

		private static void Call(object o, string method, object arg)
		{
			// GetMethod on the runtime type also finds protected handlers inherited from Control,
			// such as OnKeyPress.
			o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { arg });
		}

		/// <summary>Presses and releases the keypad at (x, y), as a click does.</summary>
		private static void Click(CalcImageKeypad kp, int x, int y)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			Call(kp, "OnMouseDown", e);
			Call(kp, "OnMouseUp", e);
		}

		[Fact]
		public void TypedValueWithUnitButtonIsStoredInTheEstimator()
		{
			TestEnvironment.Reset();
			frmMain main = new frmMain();
			main.Show();
			// Two key presses type 12 on the main display.
			Call(main, "OnKeyPress", new KeyPressEventArgs('1'));
			Call(main, "OnKeyPress", new KeyPressEventArgs('2'));

			// Quick-pick pair 5 (ft^2^) is the first button of the second row.
			Click((CalcImageKeypad)Field(main, "kpUnits"), 20, 28);
			Assert.Equal("ft^2^", App.MainDisplay.XValue.UnitDefinition.Symbol);

			// Store, on the Estimator tab's default (block) estimator, which measures areas.
			((TabControl)Field(main, "tabMain")).SelectedIndex = 1;
			// This point on the estimator keypad is the Store key, which adds the display value as
			// a measurement.
			Click((CalcImageKeypad)Field(main, "kpEstimator"), 50, 24);
			ListBox measurements = (ListBox)Field(Field(main, "estimator"), "lstMeasurements");
			DimensionalValue dv = (DimensionalValue)Assert.Single(measurements.Items);
			Assert.Equal("ft^2^", dv.UnitDefinition.Symbol);
			// 12 ft² in SI: 12 × 0.09290304 m².
			Assert.Equal(12 * 0.09290304, dv.SIValue, 6);
			// Closing saves the settings.
			main.Close();
			// Closing the main form writes the Settings file into the test folder.
			Assert.True(File.Exists(App.ApplicationSettingsPath + "\\Settings"));
		}

		[Fact]
		public void PickingAnEstimatorSavesTheOldOneAndRemembersTheNew()
		{
			TestEnvironment.Reset();
			frmMain main = new frmMain();
			main.Show();
			((TabControl)Field(main, "tabMain")).SelectedIndex = 1;

			// The menu's fifth item is Paint.
			((ContextMenu)Field(main, "estimatorMenu")).MenuItems[4].PerformClick();

			// Picking Paint replaces the estimator, records it as the default, and saves the block
			// estimator's file.
			Assert.IsType<Valsara.Advantage.Solvers.EstimatorPaint>(Field(main, "estimator"));
			Assert.Equal(Solvers.EstimatorPaint, App.Settings.DefaultEstimator);
			Assert.True(File.Exists(App.ApplicationSettingsPath + "\\EstimatorBlocks.txt"));
			// The new estimator's fields open at their first row.
			Assert.Equal(0, ((ListBox)Field(Field(main, "estimator"), "lstData")).TopIndex);
			main.Close();
		}

		[Fact]
		public void TabOrderUpAndDownReorderTheTabs()
		{
			TestEnvironment.Reset();
			MainTabTypes[] tabs = new MainTabTypes[] { MainTabTypes.Units, MainTabTypes.Estimator };
			frmTabOrder frm = new frmTabOrder(tabs);
			frm.Show();
			((Button)Field(frm, "btnDown")).PerformClick();
			// Down then Up moves the first tab below the second and back again.
			Assert.Equal(new MainTabTypes[] { MainTabTypes.Estimator, MainTabTypes.Units }, frm.TabArray);
			((Button)Field(frm, "btnUp")).PerformClick();
			Assert.Equal(new MainTabTypes[] { MainTabTypes.Units, MainTabTypes.Estimator }, frm.TabArray);
			frm.Close();
		}

		[Fact]
		public void LoadSettingsReadsWhatSaveSettingsWrote()
		{
			// The fresh folder from Reset holds the file, so the round trip writes nowhere else.
			string file = Path.Combine(TestEnvironment.Reset(), "Settings");
			CalculatorSettings saved = new CalculatorSettings();
			saved.quickPickQTs[3] = "Volume";
			saved.quickPickUnits[3] = "gal US";
			saved.DefaultEstimator = Solvers.EstimatorStuds;
			saved.FractionDenominator = 32;
			saved.RPNMode = true;
			saved.DisplayFeetInchesAsDecimal = true;
			saved.DefaultCurrencyCode = "EUR";
			saved.SaveSettings(file);

			CalculatorSettings loaded = new CalculatorSettings();
			loaded.LoadSettings(file);
			// Each value changed from its default must come back unchanged, including the whole
			// quick-pick arrays.
			Assert.Equal(saved.quickPickQTs, loaded.quickPickQTs);
			Assert.Equal(saved.quickPickUnits, loaded.quickPickUnits);
			Assert.Equal(Solvers.EstimatorStuds, loaded.DefaultEstimator);
			Assert.Equal(32, loaded.FractionDenominator);
			Assert.True(loaded.RPNMode);
			Assert.True(loaded.DisplayFeetInchesAsDecimal);
			Assert.Equal("EUR", loaded.DefaultCurrencyCode);
		}
	}
}

/*
 * Drives an EstimatorBlocks control's list pad, tabs and field list by calling their protected
 * mouse handlers and context-menu items. It then checks the estimator's fields and which lists are
 * visible. Private members are reached by reflection, and the tab and clipboard tests host the
 * estimator on a shown form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Valsara.Advantage;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Solvers;
using Xunit;

namespace Calculator.Tests
{
	/// <summary>
	/// The estimators' list pad, tabs and value list, driven the way mouse clicks drive them.
	/// </summary>
	public class ListControlTests
	{
		/// <summary>
		/// Walks up from the runtime type to the first class that declares the non-public field,
		/// since these controls are declared on estimator base classes.
		/// </summary>
		private static object Member(object o, string name)
		{
			Type t = o.GetType();
			while (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null) t = t.BaseType;
			return t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// Calls a protected mouse handler of Control by reflection. Because the method is virtual,
		/// the control's own override is the one that runs.
		/// </summary>
		private static void Mouse(Control c, string method, MouseButtons button, int x, int y)
		{
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
		}

		private static void Click(Control c, MouseButtons button, int x, int y)
		{
			Mouse(c, "OnMouseDown", button, x, y);
			Mouse(c, "OnMouseUp", button, x, y);
		}

		/// <summary>
		/// A child control reports Visible only while its parent form is shown, so the tab test
		/// needs the estimator on a shown form.
		/// </summary>
		private static EstimatorBlocks Show(Form form)
		{
			EstimatorBlocks est = new EstimatorBlocks();
			est.Bounds = new System.Drawing.Rectangle(0, 0, 240, 200);
			form.Controls.Add(est);
			form.Show();
			return est;
		}

		/// <summary>
		/// Finds a context-menu item by its text, or returns null when none matches.
		/// </summary>
		private static MenuItem Item(DimensionalValueListBox list, string text)
		{
			foreach (MenuItem m in list.ContextMenu.MenuItems)
			{
				if (m.Text == text) return m;
			}
			return null;
		}

		[Fact]
		public void PressingAPadRowSetsItsFieldAndRecalculates()
		{
			TestEnvironment.Reset();
			EstimatorBlocks est = new EstimatorBlocks();
			// Turned off so the click on a read-only row below does not stop on a warning.
			est.ShowReadOnlyWarning = false;
			CalcListImagePad pad = (CalcListImagePad)Member(est, "keyPad");
			App.MainDisplay.XValue = new DimensionalValue(0.5, App.UnitDefinitions["m^2^"], false);

			// row 0 is Total Area
			Click(pad, MouseButtons.Left, 10, pad.ItemHeight / 2);
			// A click halfway down the first row, at y = ItemHeight / 2, hits row 0 and copies the
			// display value into Total Area.
			Assert.True(est.Fields[0].UserSet);
			Assert.Equal(0.5, est.Fields[0].DimensionalValue.SIValue, 6);
			// Total units follow at once: 0.5 / 8.258048e-2 ≈ 6.055.
			Assert.Equal(0.5 / 8.258048e-2, est.Fields[EstimatorArea.fiTotalUnits].DimensionalValue.SIValue, 6);

			// a read-only row takes nothing
			double units = est.Fields[EstimatorArea.fiTotalUnits].DimensionalValue.SIValue;
			App.MainDisplay.XValue = new DimensionalValue(3, App.QuantityTypes["Number"].DefaultSIUnitDefinition, false);
			// This click lands two pixels into the total-units row. That field is computed, so it
			// stays not user-set and keeps its value.
			Click(pad, MouseButtons.Left, 10, pad.ItemHeight * EstimatorArea.fiTotalUnits + 2);
			Assert.False(est.Fields[EstimatorArea.fiTotalUnits].UserSet);
			Assert.Equal(units, est.Fields[EstimatorArea.fiTotalUnits].DimensionalValue.SIValue, 6);
		}

		[Fact]
		public void TabsSwitchBetweenMeasurementsAndFields()
		{
			TestEnvironment.Reset();
			using (Form form = new Form())
			{
				EstimatorBlocks est = Show(form);
				Control tabs = (Control)Member(est, "tabs");
				Control measurements = (Control)Member(est, "lstMeasurements");
				Control data = (Control)Member(est, "lstData");
				Control pad = (Control)Member(est, "keyPad");

				// x = 130 lies on the second tab and x = 10 on the first. The fields tab shows the
				// data list and pad and hides the measurements.
				Click(tabs, MouseButtons.Left, 130, 10);
				Assert.Equal(1, est.SelectedTab);
				Assert.False(measurements.Visible);
				Assert.True(data.Visible && pad.Visible);

				Click(tabs, MouseButtons.Left, 10, 10);
				Assert.Equal(0, est.SelectedTab);
				Assert.True(measurements.Visible);
				Assert.False(data.Visible || pad.Visible);
			}
		}

		[Fact]
		public void CopyThenPasteSetsAFieldOfTheSameType()
		{
			TestEnvironment.Reset();
			using (Form form = new Form())
			{
				EstimatorBlocks est = Show(form);
				DimensionalValueListBox list = (DimensionalValueListBox)Member(est, "lstData");
				int h = list.ItemHeight;
				Click((Control)Member(est, "tabs"), MouseButtons.Left, 130, 10);

				// right click on Single Block Area, Copy; right click on Total Area, Paste
				Mouse(list, "OnMouseDown", MouseButtons.Right, 10, h * EstimatorArea.fiUnitArea + 2);
				// A right-button press selects the row under it as ActiveField before the context
				// menu is used.
				Assert.Same(est.Fields[EstimatorArea.fiUnitArea], est.ActiveField);
				Item(list, "Copy").PerformClick();
				// Copy puts the value on the clipboard in the custom SerializableDimensionalValue
				// format.
				Assert.True(Clipboard.GetDataObject().GetDataPresent("SerializableDimensionalValue"));
				Mouse(list, "OnMouseDown", MouseButtons.Right, 10, 2);
				Item(list, "Paste").PerformClick();

				Assert.True(est.Fields[0].UserSet);
				// Paste onto Total Area takes both the copied value and its in^2^ unit, since both
				// fields are areas.
				Assert.Equal(8.258048e-2, est.Fields[0].DimensionalValue.SIValue, 9);
				Assert.Equal("in^2^", est.Fields[0].DimensionalValue.UnitDefinition.Symbol);
			}
		}
	}
}

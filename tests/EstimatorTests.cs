/*
 * Drives the estimator controls directly: it stores measurements, sets fields and reads results
 * through Fields indices, and reaches private lists, fields and methods by reflection. Each test
 * starts from TestEnvironment.Reset, so estimator files, settings and the main display begin fresh
 * in a new folder. Persistence is checked by building a second estimator, which reads back what
 * SaveValues or a hand-written file left in that folder. The diagram tests check a single static
 * form that every estimator shares.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Valsara.Advantage;
using Valsara.Advantage.Forms;
using Valsara.Advantage.Solvers;
using Xunit;

namespace Calculator.Tests
{
	public class EstimatorTests
	{
		/// <summary>
		/// Reads the private measurement list box by reflection; its Items hold one entry per
		/// stored measurement.
		/// </summary>
		private static ListBox Measurements(EstimatorBaseControl estimator)
		{
			return (ListBox)typeof(EstimatorBaseControl).GetField("lstMeasurements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(estimator);
		}

		private static int MeasurementCount(EstimatorBaseControl estimator)
		{
			return Measurements(estimator).Items.Count;
		}

		/// <summary>
		/// Builds a value from its SI amount and a unit symbol. The amount is already in SI, so 1.5
		/// ft is passed as 1.5 * 0.3048.
		/// </summary>
		private static DimensionalValue Value(double si, string unit)
		{
			return new DimensionalValue(si, App.UnitDefinitions[unit], false);
		}

		// Each estimator's default per-unit setting divides the stored total: the area ones store
		// 10 and 30 m², the length ones 3 and 5 m (studs: 3 m alone).
		[Theory]
		[InlineData(typeof(EstimatorBlocks), 40.0, 484.376)]
		[InlineData(typeof(EstimatorBricks), 40.0, 2952.3869)]
		[InlineData(typeof(EstimatorGeneralArea), 40.0, 1.2302)]
		[InlineData(typeof(EstimatorPaint), 40.0, 1.2302)]
		[InlineData(typeof(EstimatorPrimer), 40.0, 1.2302)]
		[InlineData(typeof(EstimatorStain), 40.0, 1.2302)]
		[InlineData(typeof(EstimatorBoard), 8.0, 3.2808)]
		[InlineData(typeof(EstimatorRoll), 8.0, 0.0875)]
		[InlineData(typeof(EstimatorStuds), 3.0, 9.0)]
		public void StoredMeasurementsGiveTotalsAndStatistics(Type type, double total, double units)
		{
			TestEnvironment.Reset();
			EstimatorBaseControl estimator = (EstimatorBaseControl)Activator.CreateInstance(type);
			// Area estimators lay out their fields differently from length ones, so this flag
			// picks both the measurement units and the field indices checked below.
			bool area = estimator is EstimatorArea;
			if (type == typeof(EstimatorStuds))
			{
				// Studs get a single 3 m measurement, so their count is 1 and their mean equals
				// the total.
				estimator.Store(Value(3.0, "m"));
			}
			else
			{
				estimator.Store(Value(area ? 10.0 : 3.0, area ? "m^2^" : "m"));
				estimator.Store(Value(area ? 30.0 : 5.0, area ? "m^2^" : "m"));
			}
			int count = (type == typeof(EstimatorStuds)) ? 1 : 2;
			// Field 0 is the running total of all stored measurements: 10 + 30 = 40 m² or 3 + 5 =
			// 8 m.
			Assert.Equal(total, estimator.Fields[0].DimensionalValue.SIValue, 6);
			// Total units is the total divided by the default per-unit setting, e.g. for blocks 40
			// / 8.258048e-2 ≈ 484.376. Length estimators keep this result at index 4.
			Assert.Equal(units, estimator.Fields[area ? EstimatorArea.fiTotalUnits : 4].DimensionalValue.SIValue, 4);
			// The statistics block starts at index 9 for area estimators and at 7 for length ones.
			// The count comes first and the mean sits four rows below it.
			int statistics = area ? 9 : 7;
			Assert.Equal(count, estimator.Fields[statistics].DimensionalValue.SIValue);
			// The mean is total over count, e.g. 40 / 2 = 20 m² for blocks.
			Assert.Equal(total / count, estimator.Fields[statistics + 4].DimensionalValue.SIValue, 6);
		}

		[Fact]
		public void UserSetCostGivesTotalCostAndClearAllKeepsIt()
		{
			TestEnvironment.Reset();
			EstimatorBlocks blocks = new EstimatorBlocks();
			// Setting the unit cost before storing marks it user-set, so Store recalculates the
			// total cost from it.
			blocks.Fields[EstimatorArea.fiUnitCost].SetFieldValue(Value(2.0, App.Settings.DefaultCurrencyCode));
			blocks.Store(Value(10.0, "m^2^"));
			// Field 7 is the total cost: unit cost times total units, 2 × (10 / 8.258048e-2) ≈
			// 242.19.
			Assert.Equal(2.0 * 10.0 / 8.258048e-2, blocks.Fields[7].DimensionalValue.SIValue, 6);

			// Clear empties the measurements and resets computed fields to values with no unit. It
			// leaves the user-set unit cost and its flag in place.
			blocks.Clear();

			Assert.Equal(0, MeasurementCount(blocks));
			Assert.Equal(2.0, blocks.Fields[EstimatorArea.fiUnitCost].DimensionalValue.SIValue);
			Assert.True(blocks.Fields[EstimatorArea.fiUnitCost].UserSet);
			Assert.Null(blocks.Fields[0].DimensionalValue.UnitDefinition);
			Assert.Null(blocks.Fields[EstimatorArea.fiTotalUnits].DimensionalValue.UnitDefinition);
		}

		[Fact]
		public void SavedValuesComeBackInANewEstimator()
		{
			TestEnvironment.Reset();
			EstimatorStuds studs = new EstimatorStuds();
			// A user-set stud spacing of 0.6 m, which is saved with the two measurements and read
			// back later.
			studs.Fields[EstimatorLength.fiUnitLength].SetFieldValue(Value(0.6, "m"));
			studs.Store(Value(3.0, "m"));
			studs.Store(Value(1.5 * 0.3048, "ft"));
			// SaveValues writes the measurements and fields to the settings folder, and the
			// constructor of the next EstimatorStuds reads them back.
			studs.SaveValues();

			EstimatorStuds again = new EstimatorStuds();

			Assert.Equal(2, MeasurementCount(again));
			Assert.Equal(0.6, again.Fields[EstimatorLength.fiUnitLength].DimensionalValue.SIValue, 9);
			// Stud count is the saved total over the spacing, rounded up, plus one: ceil(3.4572 /
			// 0.6) + 1 = 6 + 1 = 7.
			Assert.Equal(Math.Ceiling((3.0 + 1.5 * 0.3048) / 0.6) + 1, again.Fields[4].DimensionalValue.SIValue);
		}

		[Fact]
		public void AFivePartLineOfTheOldFormatLandsOneRowUp()
		{
			string folder = TestEnvironment.Reset();
			// A line in the older five-part layout, written to the file the blocks constructor
			// reads. Its leading row number 2 must load one row up, into fiUnitArea, as a user-set
			// 0.5.
			File.WriteAllText(folder + "\\EstimatorBlocks.txt", "2|Single Block Area|Area|m^2^|0.5\n");

			EstimatorBlocks blocks = new EstimatorBlocks();

			Assert.Equal(0.5, blocks.Fields[EstimatorArea.fiUnitArea].DimensionalValue.SIValue, 9);
			Assert.True(blocks.Fields[EstimatorArea.fiUnitArea].UserSet);
		}

		[Fact]
		public void DiagramOpensOneFormAndRetitlesItForTheNextEstimator()
		{
			TestEnvironment.Reset();
			// frmDiagram is a static field of SolverBaseControl, so every estimator shares one
			// diagram form.
			FieldInfo shared = typeof(SolverBaseControl).GetField("frmDiagram", BindingFlags.NonPublic | BindingFlags.Static);

			new EstimatorBlocks().Diagram();
			Form diagram = (Form)shared.GetValue(null);
			Assert.Equal("Blocks", diagram.Text);
			Assert.True(diagram.Visible);

			// A second estimator's Diagram reuses the same form and only changes its title.
			new EstimatorPaint().Diagram();
			Assert.Same(diagram, shared.GetValue(null));
			Assert.Equal("Paint", diagram.Text);
			// Closed here because Diagram left the shared form shown.
			diagram.Close();
		}

		[Fact]
		public void DiagramPagesFollowItsFiles()
		{
			TestEnvironment.Reset();
			// Page buttons are found by their text. With two diagram files, button 2 exists and
			// button 3 is hidden.
			frmSchematic diagram = new frmSchematic("Two pages", new string[] { "EstimatorBlock", "EstimatorPaint" });
			diagram.Show();
			Control page2 = diagram.Controls.Cast<Control>().First(c => c.Text == "2");
			Assert.False(diagram.Controls.Cast<Control>().First(c => c.Text == "3").Visible);

			// page 2 shown, then a one-page diagram: it opens at page 1, without page buttons
			((Button)page2).PerformClick();
			// Resetting to one file after page 2 was shown must hide the page buttons.
			diagram.ResetDiagram("Blocks", new string[] { "EstimatorBlock" });
			Assert.False(page2.Visible);
			using (Bitmap b = new Bitmap(240, 295))
			using (Graphics g = Graphics.FromImage(b))
			{
				// OnPaint is called into a 240 by 295 off-screen bitmap, so any exception from
				// drawing the reset diagram fails the test.
				typeof(frmSchematic).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(diagram, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 240, 295)) });
			}
			diagram.Close();
		}

		[Fact]
		public void SaveMeasurementsWritesANumberedList()
		{
			TestEnvironment.Reset();
			EstimatorBlocks blocks = new EstimatorBlocks();
			blocks.Store(Value(10.0, "m^2^"));
			blocks.Store(Value(30.0, "m^2^"));
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter(stream);

			// The writer is flushed before the stream is read, since StreamWriter buffers its
			// output.
			blocks.FormatAndSaveMeasurements(writer);
			writer.Flush();

			// TrimEnd drops the trailing line break, so the split yields the header plus one line
			// per measurement. Each line may still end in a carriage return, which is why the
			// header is trimmed again.
			string[] lines = System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimEnd().Split('\n');
			Assert.Equal(3, lines.Length);
			Assert.Equal("Measurements:", lines[0].TrimEnd());
			Assert.StartsWith("  1: 10", lines[1]);
			Assert.StartsWith("  2: 30", lines[2]);
		}

		[Fact]
		public void FixMovesBetweenFieldsAndReleasesOnTheSameField()
		{
			TestEnvironment.Reset();
			EstimatorBlocks blocks = new EstimatorBlocks();
			SolverField area = blocks.Fields[EstimatorArea.fiUnitArea];
			SolverField cost = blocks.Fields[EstimatorArea.fiUnitCost];

			// Fix acts on ActiveField. The first call fixes it, a call on another field moves the
			// fix and clears the old field's UserFix, and a second call on the fixed field
			// releases it.
			blocks.ActiveField = area;
			blocks.Fix();
			Assert.Same(area, blocks.FixField);
			Assert.True(area.UserFix);

			blocks.ActiveField = cost;
			blocks.Fix();
			Assert.Same(cost, blocks.FixField);
			Assert.True(cost.UserFix);
			Assert.False(area.UserFix);

			blocks.Fix();
			Assert.Null(blocks.FixField);
			Assert.False(cost.UserFix);
		}

		[Fact]
		public void PushingASpecifiedFieldDropsTheOldest()
		{
			TestEnvironment.Reset();
			EstimatorBlocks blocks = new EstimatorBlocks();
			// two slots, emptied with -1 as Clear leaves them
			int[] specified = new int[] { -1, -1 };
			// The test supplies its own two-slot array so it can read the queue directly after the
			// pushes.
			typeof(SolverBaseControl).GetField("SpecifiedFields", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(blocks, specified);
			MethodInfo push = typeof(SolverBaseControl).GetMethod("PushSpecifiedField", BindingFlags.NonPublic | BindingFlags.Instance);
			blocks.Fields[0].UserSet = blocks.Fields[1].UserSet = true;

			// The newest field goes first and the oldest drops out. After pushing 0, 1 and 2 the
			// slots hold {2, 1}, and field 0, pushed out, loses its UserSet flag.
			foreach (int field in new int[] { 0, 1, 2 })
			{
				push.Invoke(blocks, new object[] { field });
			}
			Assert.Equal(new int[] { 2, 1 }, specified);
			Assert.False(blocks.Fields[0].UserSet);
			Assert.True(blocks.Fields[1].UserSet);
		}

		[Fact]
		public void DefaultsPutBackASettingAndRecallCopiesTheSelectedMeasurement()
		{
			TestEnvironment.Reset();
			EstimatorBlocks blocks = new EstimatorBlocks();
			blocks.Fields[EstimatorArea.fiUnitArea].SetFieldValue(Value(0.5, "m^2^"));
			// ResetDefaults puts the single block area back to its default of 8.258048e-2 m².
			blocks.ResetDefaults();
			Assert.Equal(8.258048e-2, blocks.Fields[EstimatorArea.fiUnitArea].DimensionalValue.SIValue, 9);

			blocks.Store(Value(10.0, "m^2^"));
			blocks.Store(Value(30.0, "m^2^"));
			// Index 1 picks the second stored measurement, 30 m², for Recall.
			Measurements(blocks).SelectedIndex = 1;
			blocks.Recall();

			// Recall gives the main display a distinct object with the same SI value and unit, not
			// the stored measurement itself.
			Assert.NotSame(blocks.SelectedMeasurement, App.MainDisplay.XValue);
			Assert.Equal(30.0, App.MainDisplay.XValue.SIValue, 9);
			Assert.Equal("m^2^", App.MainDisplay.XValue.UnitDefinition.Symbol);
		}
	}
}

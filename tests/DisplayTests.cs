using Valsara.Advantage;
using Valsara.Advantage.Controls;
using Xunit;

namespace Calculator.Tests
{
	public class DisplayTests
	{
		[Fact]
		public void TypedNumberTakesUnitsThenConvertsAndShowsInchFractions()
		{
			TestEnvironment.Reset();
			CalcImageDisplay display = new CalcImageDisplay();
			foreach (char c in "1.5\b2..") display.EditKey(c);
			Assert.Equal("1.2", display.XValue.DisplayText);

			// While typed, the number keeps and takes the units.
			display.SetUnits(App.UnitDefinitions["ft"]);
			display.XValue.Editable = false;
			Assert.Equal(1.2 * 0.3048, display.XValue.SIValue, 9);

			// A committed length in other length units is converted.
			display.SetUnits(App.UnitDefinitions["in"]);
			Assert.Equal(1.2 * 0.3048, display.XValue.SIValue, 9);
			Assert.Equal("14 3/8\"", display.XValue.ToString());

			// Units of another quantity type keep the number shown.
			display.SetUnits(App.UnitDefinitions["kg"]);
			Assert.Equal(14.4, display.XValue.SIValue, 9);

			display.EditKey((char)27);
			Assert.Equal(0.0, display.XValue.SIValue);
			Assert.False(display.XValue.Editable);
		}
	}
}

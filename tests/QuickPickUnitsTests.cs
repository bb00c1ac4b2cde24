/*
 * Checks the quick-pick units form in two ways. Its first unit button must draw a symbol. A click
 * on that button, while a quantity and a unit are selected in the lists, must store that pair in
 * the settings' first quick-pick slot. The keypad and lists are private and are reached by
 * reflection.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Valsara.Advantage;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Forms;
using Xunit;

namespace Calculator.Tests
{
	public class QuickPickUnitsTests
	{
		private static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// Counts pixels with brightness under 0.3 on the 0-to-1 scale, so a button with its symbol
		/// drawn gives a count above zero.
		/// </summary>
		private static int DarkPixels(Bitmap bmp, Rectangle r)
		{
			int n = 0;
			for (int x = r.Left; x < r.Right; x++)
				for (int y = r.Top; y < r.Bottom; y++)
					if (bmp.GetPixel(x, y).GetBrightness() < 0.3f) n++;
			return n;
		}

		[Fact]
		public void AUnitButtonShowsItsSymbolAndTakesTheSelectedUnit()
		{
			TestEnvironment.Reset();
			frmQuickPickUnits form = new frmQuickPickUnits(App.Settings);
			form.Show();
			CalcImageKeypad keypad = (CalcImageKeypad)Field(form, "kpUnits");
			// The first button's area on the keypad image; the click at (26, 10) below falls
			// inside it.
			Rectangle firstButton = new Rectangle(4, 3, 45, 15);
			using (Bitmap bmp = new Bitmap(keypad.Width, keypad.Height))
			{
				keypad.DrawToBitmap(bmp, new Rectangle(Point.Empty, keypad.Size));
				Assert.True(DarkPixels(bmp, firstButton) > 0, "the first button shows no symbol");
			}

			((ListBox)Field(form, "quantitiesListBox")).SelectedItem = "Volume";
			((ListBox)Field(form, "unitsListBox")).SelectedItem = "gal US";
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 26, 10, 0);
			MethodInfo down = typeof(CalcImageKeypad).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo up = typeof(CalcImageKeypad).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
			// A press and release together make the click that assigns the selected pair to that
			// button.
			down.Invoke(keypad, new object[] { e });
			up.Invoke(keypad, new object[] { e });

			Assert.Equal("Volume", App.Settings.quickPickQTs[0]);
			Assert.Equal("gal US", App.Settings.quickPickUnits[0]);
			form.Close();
		}
	}
}

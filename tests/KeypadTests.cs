using System;
using System.Reflection;
using System.Windows.Forms;
using Valsara.Advantage;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Enums;
using Xunit;

namespace Calculator.Tests
{
	public class KeypadTests
	{
		private static void Call(object o, string method, object arg)
		{
			typeof(CalcImageKeypad).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { arg });
		}

		/// <summary>Presses and releases the keypad at (x, y); returns the key KeypadKeyPressed sent.</summary>
		private static KeyCommands Click(CalcImageKeypad kp, int x, int y)
		{
			KeyCommands sent = KeyCommands.KeyNone;
			ImageKeypadEventHandler h = delegate(object s, ImageKeypadEventArgs e) { sent = e.KeyCommand; };
			kp.KeypadKeyPressed += h;
			MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			Call(kp, "OnMouseDown", me);
			Call(kp, "OnMouseUp", me);
			kp.KeypadKeyPressed -= h;
			return sent;
		}

		/// <summary>Clicks the centre of every button the layout defines and checks the key it sends.</summary>
		private static void ClickEveryButton(CalcImageKeypad kp, string layout)
		{
			KeypadColumn[] columns = (KeypadColumn[])typeof(CalcImageKeypad).GetField("columns", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(kp);
			foreach (KeypadColumn c in columns)
			{
				foreach (KeypadButton b in c.Buttons)
				{
					int x = (c.left + c.right) / 2, y = (b.top + b.bottom) / 2;
					Assert.True(b.keyID == Click(kp, x, y), layout + " at " + x + "," + y + ": " + b.keyID);
				}
			}
		}

		[Fact]
		public void EveryButtonOfEveryLayoutSendsItsKey()
		{
			TestEnvironment.Reset();
			App.Settings.Use16KeyEntryMode = false;
			App.MainDisplay.XValue = new DimensionalValue();
			Form form = new Form();
			form.ClientSize = new System.Drawing.Size(240, 160);
			// OnMouseDown acts only once the keypad has the focus, which a shown form gives.
			form.Show();
			foreach (KeypadIndex index in Enum.GetValues(typeof(KeypadIndex)))
			{
				using (CalcImageKeypad kp = new CalcImageKeypad(form, index))
				{
					ClickEveryButton(kp, index.ToString());
					if (index == KeypadIndex.Estimator)
					{
						// The toggle and Clear keys share x.
						Assert.Equal(KeyCommands.KeyToggleKeypad, Click(kp, 220, 7));
						Assert.Equal(KeyCommands.KeyClear, Click(kp, 220, 25));
					}
				}
				// Every layout has an image: the top/left constructor takes its height from it.
				using (CalcImageKeypad kp = new CalcImageKeypad(form, index, 0, 0))
				{
					Assert.True(kp.Height > 0, index.ToString());
				}
			}

			using (CalcImageKeypad kp = new CalcImageKeypad(form, KeypadIndex.MainKeypadWithTabs))
			{
				foreach (Bases b in new Bases[] { Bases.Bin, Bases.Oct, Bases.Hex })
				{
					kp.SetBase(b, true);
					ClickEveryButton(kp, b.ToString());
				}
				// The lower half of the hex 7 key, drawn from 53 to 76.
				Assert.Equal(KeyCommands.Key7, Click(kp, 100, 70));

				// Sixteenths: Dec with a value in feet shown as a fraction.
				App.Settings.Use16KeyEntryMode = true;
				App.MainDisplay.XValue = new DimensionalValue(0, App.UnitDefinitions["ft"], false, 16, false);
				kp.SetBase(Bases.Dec, true);
				Assert.True(kp.Use16Keys);
				ClickEveryButton(kp, "sixteenths");
			}
			form.Close();
		}
	}
}

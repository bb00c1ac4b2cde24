using System;
using System.IO;
using Valsara.Advantage;
using Xunit;

// App holds global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calculator.Tests
{
	/// <summary>
	/// Points the program's settings and data folders at a new temporary folder and turns off
	/// the confirmation dialogs, so tests neither touch the user's files nor wait on a modal box.
	/// </summary>
	public static class TestEnvironment
	{
		public static string Reset()
		{
			string folder = Path.Combine(Path.GetTempPath(), "CalculatorTests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			App.ApplicationSettingsPath = folder;
			App.CommonApplicationDataPath = folder;
			App.Settings = new CalculatorSettings();
			App.Settings.ConfirmClears = false;
			App.Settings.Keyclick = false;
			// a closed main window disposes the display it held
			App.MainDisplay = new Valsara.Advantage.Controls.CalcImageDisplay();
			return folder;
		}
	}
}

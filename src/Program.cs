using System;
using System.IO;
using System.Windows.Forms;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Forms;

namespace Valsara.Advantage
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// The settings, data and registration files are written into these folders.
			Directory.CreateDirectory(App.ApplicationSettingsPath);
			Directory.CreateDirectory(App.CommonApplicationDataPath);

			App.Settings = new CalculatorSettings();
			string settingsFile = App.ApplicationSettingsPath + "\\Settings";
			if (File.Exists(settingsFile))
			{
				App.Settings.LoadSettings(settingsFile);
			}

			// The registration is checked before any window opens, on every start.
			if (!new Registration().ValidateRegistration())
			{
				MessageBox.Show("The registration information could not be read.", App.Title);
				return;
			}
			if (App.RegistrationType == RegistrationType.Demo && App.EvaluationDaysRemaining == 0)
			{
				MessageBox.Show("The evaluation period has ended. Enter a registration code to continue.", App.Title);
				if (!frmRegister.Register()) return;
			}

			Application.Run(new frmMain());
		}
	}
}

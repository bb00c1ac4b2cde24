/*
 * Checks the trial logic of Registration in a fresh settings folder. A first run becomes a 15-day
 * demo, an install date 15 days back leaves none, and invalid codes are refused without changing
 * the demo state.
 */
using System.Reflection;
using Valsara.Advantage;
using Valsara.Advantage.Enums;
using Xunit;

namespace Calculator.Tests
{
	public class RegistrationTests
	{
		[Fact]
		public void AFirstRunInAnEmptyFolderIsADemoWithFifteenDays()
		{
			TestEnvironment.Reset();
			// Set beforehand so that the Demo result can only come from ValidateRegistration.
			App.RegistrationType = RegistrationType.Registered;

			Assert.True(new Registration().ValidateRegistration());

			Assert.Equal(RegistrationType.Demo, App.RegistrationType);
			Assert.Equal(15, App.EvaluationDaysRemaining);
		}

		[Fact]
		public void AnInstallDateFifteenDaysBackEndsTheTrial()
		{
			TestEnvironment.Reset();
			Registration registration = new Registration();
			Assert.True(registration.ValidateRegistration());
			System.DateTime then = System.DateTime.Now.AddDays(-15);
			MethodInfo save = typeof(Registration).GetMethod("SaveRegistryString", BindingFlags.NonPublic | BindingFlags.Instance);
			// The key enum is taken from SaveRegistryString's own first parameter. The date is
			// written as year^month^day^hour^minute^second.
			object installDate = System.Enum.Parse(save.GetParameters()[0].ParameterType, "InstallDate");
			save.Invoke(registration, new object[] { installDate, then.Year + "^" + then.Month + "^" + then.Day + "^" + then.Hour + "^" + then.Minute + "^" + then.Second });

			// A new Registration reads the backdated install date; 15 days elapsed leaves 0
			// remaining.
			Assert.True(new Registration().ValidateRegistration());

			Assert.Equal(0, App.EvaluationDaysRemaining);
		}

		[Fact]
		public void AWrongCodeIsRefused()
		{
			TestEnvironment.Reset();
			Registration registration = new Registration();

			Assert.False(registration.RegisterCode("ABCDEFGHJKLMNPQR"));
			Assert.False(registration.RegisterCode("short"));
			Assert.True(registration.ValidateRegistration());
			Assert.Equal(RegistrationType.Demo, App.RegistrationType);
		}
	}
}

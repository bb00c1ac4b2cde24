using System;
using System.Globalization;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage
{
	/// <summary>
	/// A value with units. The value is kept in SI units; UnitDefinition only says how it is shown.
	/// While Editable, the number being typed is kept as text and committed when editing ends.
	/// </summary>
	public class DimensionalValue
	{
		private double siValue;
		private UnitDefinition unitDefinition;
		private bool editable;
		/// <summary>The number typed so far, in the current units, while Editable.</summary>
		public string EditText = "";
		public bool DisplayAsDecimal;
		public int fractionDenominator;

		/// <summary>
		/// Zero in the settings' default units, so a value always has units to compare.
		/// </summary>
		public DimensionalValue() : this(0.0, App.Settings.GetDefaultUnit(), false)
		{
		}

		public DimensionalValue(double si, UnitDefinition unit, bool editable)
			: this(si, unit, editable, App.Settings.FractionDenominator,
				unit == null || App.Settings.GetInitDecimalDisplayForNewDV(unit.Symbol))
		{
		}

		public DimensionalValue(double si, UnitDefinition unit, bool editable, int fractionDenominator, bool displayAsDecimal)
		{
			this.siValue = si;
			this.unitDefinition = unit;
			this.editable = editable;
			this.fractionDenominator = fractionDenominator;
			this.DisplayAsDecimal = displayAsDecimal;
		}

		public double SIValue
		{
			get { return siValue; }
			set { siValue = value; }
		}

		/// <summary>
		/// Setting the units keeps the SI value, so the number shown is converted.
		/// </summary>
		public UnitDefinition UnitDefinition
		{
			get { return unitDefinition; }
			set
			{
				unitDefinition = value;
				if (value != null) DisplayAsDecimal = App.Settings.GetInitDecimalDisplayForNewDV(value.Symbol);
			}
		}

		/// <summary>
		/// True while the number is being typed; setting it false commits the typed text.
		/// </summary>
		public bool Editable
		{
			get { return editable; }
			set
			{
				if (editable && !value && EditText.Length > 0)
				{
					// a lone separator counts as zero
					double typed;
					double.TryParse(EditText, NumberStyles.Float, CultureInfo.CurrentCulture, out typed);
					SetValueForCurrentUnits(typed, false);
				}
				if (editable != value) EditText = "";
				editable = value;
			}
		}

		/// <summary>
		/// The number in the current units (the SI value when there are none).
		/// </summary>
		public double Value
		{
			get { return (unitDefinition == null) ? siValue : siValue / unitDefinition.Factor; }
		}

		private bool ShowsFeetInches
		{
			get { return !DisplayAsDecimal && unitDefinition != null && (unitDefinition.Symbol == "ft" || unitDefinition.Symbol == "in"); }
		}

		/// <summary>
		/// The number alone, as the settings format it: feet and inches to 1/fractionDenominator
		/// for ft and in when not decimal, otherwise the settings' decimal places.
		/// </summary>
		public string DisplayText
		{
			get
			{
				if (editable) return (EditText.Length > 0) ? EditText : "0";
				if (unitDefinition == null) return "";
				if (ShowsFeetInches) return FeetInchesText();
				return Value.ToString("N" + App.Settings.PrecisionDecimalPlaces, CultureInfo.CurrentCulture);
			}
		}

		private string FeetInchesText()
		{
			int den = (fractionDenominator > 0) ? fractionDenominator : 1;
			double inches = siValue / 0.0254;
			long parts = (long)Math.Round(Math.Abs(inches) * den);
			string sign = (inches < 0 && parts > 0) ? "-" : "";
			long wholeInches = parts / den;
			long divisor = Gcd(parts % den, den);
			string fraction = (parts % den > 0) ? " " + (parts % den / divisor) + "/" + (den / divisor) : "";
			if (unitDefinition.Symbol == "in") return sign + wholeInches + fraction + "\"";
			return sign + (wholeInches / 12) + "' " + (wholeInches % 12) + fraction + "\"";
		}

		private static long Gcd(long a, long b)
		{
			return (b == 0) ? a : Gcd(b, a % b);
		}

		/// <summary>
		/// The number and its unit symbol (with its ^…^ superscript marks); empty without units.
		/// </summary>
		public override string ToString()
		{
			if (unitDefinition == null) return "";
			if (ShowsFeetInches && !editable) return DisplayText;
			return DisplayText + " " + unitDefinition.Symbol;
		}

		public DimensionalValue Copy()
		{
			DimensionalValue dv = new DimensionalValue(siValue, unitDefinition, editable, fractionDenominator, DisplayAsDecimal);
			dv.EditText = EditText;
			return dv;
		}

		public void CopyValues(SerializableDimensionalValue s)
		{
			editable = false;
			EditText = "";
			siValue = s.SIValue;
			unitDefinition = App.QuantityTypes[s.QuantityTypeName].UnitDefinitions[s.UnitSymbol];
			fractionDenominator = s.fractionDenominator;
			DisplayAsDecimal = s.DisplayAsDecimal;
		}

		/// <summary>
		/// Changes the units and keeps the number shown, so the SI value changes.
		/// </summary>
		public void SetUnitsForCurrentValue(UnitDefinition unit)
		{
			double shown = Value;
			UnitDefinition = unit;
			if (!editable) SetValueForCurrentUnits(shown, false);
		}

		/// <summary>
		/// Sets the value as a number in the current units; dropTypedText also ends any typing.
		/// </summary>
		public void SetValueForCurrentUnits(double value, bool dropTypedText)
		{
			siValue = (unitDefinition == null) ? value : value * unitDefinition.Factor;
			if (dropTypedText)
			{
				editable = false;
				EditText = "";
			}
		}
	}

	/// <summary>
	/// The clipboard form of a DimensionalValue.
	/// </summary>
	[Serializable]
	public class SerializableDimensionalValue
	{
		public double SIValue;
		public string QuantityTypeName;
		public string UnitSymbol;
		public int fractionDenominator;
		public bool DisplayAsDecimal;

		public SerializableDimensionalValue(DimensionalValue dv)
		{
			SIValue = dv.SIValue;
			QuantityTypeName = dv.UnitDefinition.QuantityType.Name;
			UnitSymbol = dv.UnitDefinition.Symbol;
			fractionDenominator = dv.fractionDenominator;
			DisplayAsDecimal = dv.DisplayAsDecimal;
		}
	}

	public static class DrawValue
	{
		/// <summary>
		/// The value as plain text: ^2^ and ^3^ become ² and ³, other superscript marks go.
		/// </summary>
		public static string CleanupDisplayText(DimensionalValue dv)
		{
			return dv.ToString().Replace("^2^", "\u00b2").Replace("^3^", "\u00b3").Replace("^", "");
		}
	}
}

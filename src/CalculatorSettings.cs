/*
 * Holds the calculator's user preferences as public fields with defaults and saves them to a plain
 * text file, one value per line. SaveSettings and LoadSettings visit the fields in the same fixed
 * order. The position of a line alone identifies its value, so the two methods must change
 * together. GetInitDecimalDisplayForNewDV maps a unit symbol to one of the display-as-decimal
 * flags; when no symbol is given, it reads the current unit from App.MainDisplay. GetDefaultUnit
 * picks a quantity type's English or SI default unit according to UnitSystem.
 */
using System;
using System.IO;
using System.Globalization;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage
{
	public class CalculatorSettings
	{
		/// <summary>
		/// Number of quick-pick slots. Saving and loading index both quickPick arrays from 0 to
		/// quickPickCount - 1, so each array must hold at least this many entries.
		/// </summary>
		public const byte quickPickCount = 12;

		public Valsara.Advantage.Enums.UnitSystems UnitSystem = Valsara.Advantage.Enums.UnitSystems.English;
		public Valsara.Advantage.Enums.DisplayPrecisionMethods PrecisionMethod = Valsara.Advantage.Enums.DisplayPrecisionMethods.DecimalPlaces;
		public int PrecisionDecimalPlaces = 2;
		public int PrecisionDecimalThreshold = 8;
		public int PrecisionSigFigs = 6;
		public int PrecisionSigFigThreshold = 6;
		public bool DisplayFeetInchesAsDecimal = false;
		public bool DisplayHoursMinsSecsAsDecimal = true;
		public bool DisplayDegreesAsDecimal = true;
		public bool DisplayNumbersAsDecimal = true;
		public bool DisplayOtherUnitsAsDecimal = true;
		public bool DisplayMillisecondsOnTimeValues = true;
		public bool DisplayMillisecondsOnDegreesValues = false;
		public bool AppendToTopOfTape = true;
		public bool ConfirmClears = true;
		public int FractionDenominator = 16;
		public int OtherFractionDenominator = 1000;
		public bool ResetUnitToDefaultOnClear = false;
		public bool RPNMode = false;
		public bool UseLCD = true;
		public int MemoryStackSize = 10;
		public int TapeStackSize = 50;
        public Valsara.Advantage.Enums.Solvers DefaultSolver = Valsara.Advantage.Enums.Solvers.TriangleRight;
		public bool[] DisplayMiniKeypad = new bool[] {true, false, false, false, false, false, false, false};
		public bool Keyclick = true;
		/// <summary>
		/// Counter used by GetUniqueKey; each settings instance keeps its own.
		/// </summary>
		private double lastKey = 0;
		/// <summary>
		/// Parallel to quickPickUnits: slot i pairs the quantity type name here with the unit
		/// symbol at the same index. For example, slot 8 pairs Angle with deg.
		/// </summary>
		public string[] quickPickQTs = new string[] {"Length", "Length", "Length", "Length", "Area", "Area", "Volume", "Volume", "Angle", "Mass", "Mass", "Number"};
		public string[] quickPickUnits = new string[] {"ft", "in", "yd", "m", "ft^2^", "m^2^", "ft^3^", "m^3^", "deg", "lb", "kg", "DEC"};
		public bool RemoveZeroInches = false;
		public bool ShutDownOnHide = false;
		public bool Use16KeyEntryMode = true;
		public Valsara.Advantage.Enums.Solvers DefaultEstimator = Valsara.Advantage.Enums.Solvers.EstimatorBlocks;
		/// <summary>
		/// Taken from the machine's current region when the object is created, then replaced by the
		/// saved value when LoadSettings runs.
		/// </summary>
		public string DefaultCurrencyCode = RegionInfo.CurrentRegion.ISOCurrencySymbol;
		/// <summary>
		/// MinValue is saved as 1,1,1 and rebuilt on load as new DateTime(1,1,1), which is MinValue
		/// again. Only the date part survives a save and load.
		/// </summary>
		public DateTime LastExchangeRateUpdateDate = DateTime.MinValue;
		 
		/// <summary>
		/// Returns a unique key which can be used for the TapeListboard
		/// </summary>
		/// <returns>Unique key for TapeListboard</returns>
		public string GetUniqueKey()
		{
			// The key is the incremented counter followed directly by the current tick count. For
			// example, the third call gives "3" followed by the digits of the ticks. The counter
			// tells apart calls that fall in the same tick.
			lastKey++;
			return lastKey.ToString() + DateTime.Now.Ticks.ToString(); 
		}

		public bool GetInitDecimalDisplayForNewDV()
		{	
			// Any failure while reading the current X value's unit symbol, such as a null link in
			// the chain, falls back to decimal display.
			try
			{
				return GetInitDecimalDisplayForNewDV(App.MainDisplay.XValue.UnitDefinition.Symbol); 
			}
			catch
			{
				return true; // default 
			}
			
		}

		public bool GetInitDecimalDisplayForNewDV(string units)
		{
			bool dd=true; // default 
			// Matching ignores case: "FT" and "ft" both select DisplayFeetInchesAsDecimal, while a
			// symbol such as "m" falls to the default branch. A null units throws here, and the
			// parameterless overload catches that.
			switch (units.ToLower())
			{
				// Hex, binary and octal symbols ignore every setting and always report decimal
				// display.
				case "hex":
				case "bin":
				case "oct":
					dd = true;
					break;
				case "dec":
					dd = this.DisplayNumbersAsDecimal;
					break;
				case "ft":
				case "in":
					dd = this.DisplayFeetInchesAsDecimal;
					break;
				case "deg":
					dd = this.DisplayDegreesAsDecimal;
					break;
				case "hr":
				case "min": 
				case "s" :
					dd = this.DisplayHoursMinsSecsAsDecimal;
					break;
				default:
					dd = this.DisplayOtherUnitsAsDecimal;
					break;
			}
			return dd;
		}
		/// <summary>
		/// Save the settings as text.
		/// </summary>
		/// <param name="settingsFile">Setting file to write to.</param>
		public void SaveSettings(string settingsFile)
		{
			//delete file if it exists
			if (File.Exists(settingsFile))
			{
				File.Delete(settingsFile);
			}

			// Booleans are written as True or False and enums as their integer value, so
			// LoadSettings can parse them back with Convert in the same order.
			StreamWriter sw = new StreamWriter(settingsFile); 

			// Literal na lines only hold positions in the layout. Removing one would shift every
			// later value as LoadSettings reads it.
			sw.WriteLine("na");
			sw.WriteLine(Convert.ToString((int)this.UnitSystem));
			sw.WriteLine(Convert.ToString((int)this.PrecisionMethod));
			sw.WriteLine(this.PrecisionDecimalPlaces.ToString());
			sw.WriteLine(this.PrecisionDecimalThreshold.ToString());
			sw.WriteLine(this.PrecisionSigFigs.ToString());
			sw.WriteLine(this.PrecisionSigFigThreshold.ToString());

			sw.WriteLine("na");

			// DisplayDegreesAsDecimal is written again further down; on load, the later copy is
			// the one that remains.
			sw.WriteLine(this.DisplayDegreesAsDecimal.ToString());

			sw.WriteLine("na");

			sw.WriteLine(this.FractionDenominator.ToString());
			sw.WriteLine(this.ResetUnitToDefaultOnClear.ToString());
			
			sw.WriteLine(this.MemoryStackSize.ToString());
			sw.WriteLine(this.TapeStackSize.ToString());

			sw.WriteLine(this.RPNMode.ToString());

			sw.WriteLine(Convert.ToString((int)this.DefaultSolver));

			sw.WriteLine("na");

			sw.WriteLine("na");

			sw.WriteLine(this.UseLCD.ToString());
			
			sw.WriteLine(this.Keyclick.ToString());

			// Type and unit are interleaved for each slot, giving 24 lines for the 12 slots.
			for(int i=0; i<quickPickCount; i++) 
			{
				sw.WriteLine(quickPickQTs[i]);
				sw.WriteLine(quickPickUnits[i]);
			}

			sw.WriteLine(this.RemoveZeroInches.ToString());
			sw.WriteLine(this.ShutDownOnHide.ToString());

			sw.WriteLine(this.Use16KeyEntryMode.ToString());
			
			sw.WriteLine(this.DisplayDegreesAsDecimal.ToString());
			sw.WriteLine(this.DisplayFeetInchesAsDecimal.ToString());
			sw.WriteLine(this.DisplayHoursMinsSecsAsDecimal.ToString());
			sw.WriteLine(this.DisplayMillisecondsOnDegreesValues.ToString());
			sw.WriteLine(this.DisplayMillisecondsOnTimeValues.ToString());
			sw.WriteLine(this.DisplayNumbersAsDecimal.ToString());
			sw.WriteLine(this.DisplayOtherUnitsAsDecimal.ToString());

			sw.WriteLine(this.ConfirmClears.ToString());
			sw.WriteLine(this.OtherFractionDenominator.ToString());

			sw.WriteLine(this.DefaultCurrencyCode);
			// Written as year,month,day with no padding, e.g. 1,1,1 for the default; LoadSettings
			// splits it on commas.
			sw.WriteLine(this.LastExchangeRateUpdateDate.Year.ToString() + "," + this.LastExchangeRateUpdateDate.Month.ToString() + "," + this.LastExchangeRateUpdateDate.Day.ToString());
			sw.WriteLine(Convert.ToString((int)this.DefaultEstimator));

			sw.Close();
		}

		/// <summary>
		/// Read the settings back in the order SaveSettings writes them; its "na" lines are skipped.
		/// </summary>
		/// <param name="settingsFile">Setting file to read from.</param>
		public void LoadSettings(string settingsFile)
		{
			// If the file ends early, ReadLine returns null. Convert turns a null line into 0 for
			// numbers and false for flags, but a missing date line makes the Split call throw.
			StreamReader sr = new StreamReader(settingsFile);

			sr.ReadLine(); // na
			// The integer is cast straight to the enum, so a number outside the named members is
			// kept as is.
			this.UnitSystem = (UnitSystems)Convert.ToInt32(sr.ReadLine());
			this.PrecisionMethod = (DisplayPrecisionMethods)Convert.ToInt32(sr.ReadLine());
			this.PrecisionDecimalPlaces = Convert.ToInt32(sr.ReadLine());
			this.PrecisionDecimalThreshold = Convert.ToInt32(sr.ReadLine());
			this.PrecisionSigFigs = Convert.ToInt32(sr.ReadLine());
			this.PrecisionSigFigThreshold = Convert.ToInt32(sr.ReadLine());

			sr.ReadLine(); // na

			this.DisplayDegreesAsDecimal = Convert.ToBoolean(sr.ReadLine());

			sr.ReadLine(); // na

			this.FractionDenominator = Convert.ToInt32(sr.ReadLine());
			this.ResetUnitToDefaultOnClear = Convert.ToBoolean(sr.ReadLine());

			this.MemoryStackSize = Convert.ToInt32(sr.ReadLine());
			this.TapeStackSize = Convert.ToInt32(sr.ReadLine());

			this.RPNMode = Convert.ToBoolean(sr.ReadLine());

			this.DefaultSolver = (Valsara.Advantage.Enums.Solvers)Convert.ToInt32(sr.ReadLine());

			sr.ReadLine(); // na

			sr.ReadLine(); // na

			this.UseLCD = Convert.ToBoolean(sr.ReadLine());

			this.Keyclick = Convert.ToBoolean(sr.ReadLine());

			for(int i=0; i<quickPickCount; i++) 
			{
				quickPickQTs[i] = sr.ReadLine();
				quickPickUnits[i] = sr.ReadLine();
			}

			this.RemoveZeroInches = Convert.ToBoolean(sr.ReadLine());
			this.ShutDownOnHide = Convert.ToBoolean(sr.ReadLine());

			this.Use16KeyEntryMode = Convert.ToBoolean(sr.ReadLine());

			// This second read overwrites the DisplayDegreesAsDecimal value loaded earlier.
			this.DisplayDegreesAsDecimal = Convert.ToBoolean(sr.ReadLine());
			this.DisplayFeetInchesAsDecimal = Convert.ToBoolean(sr.ReadLine());
			this.DisplayHoursMinsSecsAsDecimal = Convert.ToBoolean(sr.ReadLine());
			this.DisplayMillisecondsOnDegreesValues = Convert.ToBoolean(sr.ReadLine());
			this.DisplayMillisecondsOnTimeValues = Convert.ToBoolean(sr.ReadLine());
			this.DisplayNumbersAsDecimal = Convert.ToBoolean(sr.ReadLine());
			this.DisplayOtherUnitsAsDecimal = Convert.ToBoolean(sr.ReadLine());

			this.ConfirmClears = Convert.ToBoolean(sr.ReadLine());
			this.OtherFractionDenominator = Convert.ToInt32(sr.ReadLine());

			this.DefaultCurrencyCode = sr.ReadLine();
			// written as year,month,day
			string[] date = sr.ReadLine().Split(',');
			// Year, month and day must form a valid date, or the DateTime constructor throws.
			this.LastExchangeRateUpdateDate = new DateTime(Convert.ToInt32(date[0]), Convert.ToInt32(date[1]), Convert.ToInt32(date[2]));
			this.DefaultEstimator = (Valsara.Advantage.Enums.Solvers)Convert.ToInt32(sr.ReadLine());

			sr.Close();
		}

		
		/// <summary>
		/// Always returns the English default of the Number quantity type, whatever UnitSystem is
		/// set to.
		/// </summary>
		public UnitDefinition GetDefaultUnit() 
		{
			return App.QuantityTypes["Number"].DefaultEnglishUnitDefinition;
		}
		/// <summary>
		/// Any UnitSystem other than English selects the SI default. The name must exist as a key
		/// in App.QuantityTypes.
		/// </summary>
		public UnitDefinition GetDefaultUnit(string QuantityTypeName)
		{
			if (this.UnitSystem == UnitSystems.English)
				return App.QuantityTypes[QuantityTypeName].DefaultEnglishUnitDefinition;
			else
				return App.QuantityTypes[QuantityTypeName].DefaultSIUnitDefinition;
		}
		public UnitDefinition GetDefaultUnit(QuantityType qt)
		{
			if (this.UnitSystem == UnitSystems.English)
				return qt.DefaultEnglishUnitDefinition;
			else
				return qt.DefaultSIUnitDefinition;
		}
	}
}

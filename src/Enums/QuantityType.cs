using System.Collections.Generic;

namespace Valsara.Advantage.Enums
{
	/// <summary>
	/// A kind of quantity (length, area, ...) and the units it can be shown in.
	/// </summary>
	public class QuantityType
	{
		public string Name;
		public bool IsBuiltIn = true;
		public UnitDefinitionCollection UnitDefinitions = new UnitDefinitionCollection();
		public UnitDefinition DefaultEnglishUnitDefinition;
		public UnitDefinition DefaultSIUnitDefinition;

		public QuantityType(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Adds a unit; factor is the SI value of one unit. The first unit added is the English
		/// default and the first with factor 1 the SI default.
		/// </summary>
		private QuantityType Add(string symbol, double factor)
		{
			UnitDefinition ud = new UnitDefinition(this, symbol, factor);
			UnitDefinitions.Add(ud);
			if (DefaultEnglishUnitDefinition == null) DefaultEnglishUnitDefinition = ud;
			if (DefaultSIUnitDefinition == null && factor == 1.0) DefaultSIUnitDefinition = ud;
			return this;
		}

		/// <summary>
		/// The built-in unit table.
		/// </summary>
		public static QuantityTypeCollection CreateTable(string currencyCode)
		{
			QuantityTypeCollection table = new QuantityTypeCollection();
			table.Add(new QuantityType("Length").Add("ft", 0.3048).Add("in", 0.0254).Add("yd", 0.9144).Add("m", 1.0));
			table.Add(new QuantityType("Area").Add("ft^2^", 0.09290304).Add("in^2^", 0.00064516).Add("m^2^", 1.0));
			table.Add(new QuantityType("Volume").Add("ft^3^", 0.028316846592).Add("m^3^", 1.0).Add("gal US", 0.003785411784));
			table.Add(new QuantityType("Mass").Add("lb", 0.45359237).Add("kg", 1.0));
			table.Add(new QuantityType("Angle").Add("deg", System.Math.PI / 180.0));
			table.Add(new QuantityType("Currency").Add(currencyCode, 1.0));
			table.Add(new QuantityType("Number").Add("DEC", 1.0));
			// an angle's SI unit is the radian, which the table does not list
			table["Angle"].DefaultSIUnitDefinition = table["Angle"].DefaultEnglishUnitDefinition;
			return table;
		}
	}

	public class QuantityTypeCollection : List<QuantityType>
	{
		public QuantityType this[string name]
		{
			get
			{
				QuantityType qt = Find(q => q.Name == name);
				if (qt == null) throw new KeyNotFoundException("Unknown quantity type '" + name + "'.");
				return qt;
			}
		}
	}

	public class UnitDefinitionCollection : List<UnitDefinition>
	{
		public UnitDefinition this[string symbol]
		{
			get
			{
				UnitDefinition ud = Find(u => u.Symbol == symbol);
				if (ud == null) throw new KeyNotFoundException("Unknown unit '" + symbol + "'.");
				return ud;
			}
		}
	}
}

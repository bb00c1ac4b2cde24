/*
 * Holds one unit of measure: its quantity type, display symbol and a numeric factor. ToString
 * returns the symbol for display.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage
{
	#region UnitDefinition
	public class UnitDefinition
	{
		public QuantityType QuantityType;
		public string Symbol;
		public double Factor;

		public UnitDefinition(QuantityType quantityType, string symbol, double factor)
		{
			this.QuantityType = quantityType;
			this.Symbol = symbol;
			this.Factor = factor;
		}

		public override string ToString()
		{
			return this.Symbol;
		}
	}
	#endregion UnitDefinition
}

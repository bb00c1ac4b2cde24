using System;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
	public class SolverFieldEventArgs : EventArgs
	{
	}

	/// <summary>
	/// One row of a solver: its name, the quantity type it takes, and its value. The value object
	/// is the row the solver's list shows, so values are copied into it rather than replacing it.
	/// </summary>
	public class SolverField
	{
		public string Name;
		public int SolverIndex;
		public bool ThisIsALabel = false;
		public bool ReadOnly;
		public QuantityType RequiredQuantityType;
		public DimensionalValue DimensionalValue;
		/// <summary>The units of the last value, used when a calculated value has none.</summary>
		public UnitDefinition LastUnitDefinition;
		public bool UserSet = false;
		public bool UserFix = false;

		public event EventHandler<SolverFieldEventArgs> ValueSet;

		public SolverField(int index, string name, string symbol, QuantityType quantityType, bool readOnly)
		{
			this.SolverIndex = index;
			this.Name = name;
			this.RequiredQuantityType = quantityType;
			this.ReadOnly = readOnly;
		}

		/// <summary>
		/// A value the user gives: copied into the field's value, marked user-set, and announced.
		/// </summary>
		public void SetFieldValue(DimensionalValue dv)
		{
			if (DimensionalValue == null) DimensionalValue = new DimensionalValue(0.0, null, false);
			if (DimensionalValue != dv)
			{
				DimensionalValue.CopyValues(new SerializableDimensionalValue(dv));
			}
			DimensionalValue.Editable = false;
			UserSet = true;
			if (ValueSet != null) ValueSet(this, new SolverFieldEventArgs());
		}

		/// <summary>
		/// A value the solver works out: no event, not user-set. A value with no units takes the
		/// last units used, else the settings' default for the field's quantity type.
		/// </summary>
		public void SetCalculatedValue(double si)
		{
			if (DimensionalValue == null) DimensionalValue = new DimensionalValue(0.0, null, false);
			if (DimensionalValue.UnitDefinition == null)
			{
				DimensionalValue.UnitDefinition = LastUnitDefinition ?? App.Settings.GetDefaultUnit(RequiredQuantityType);
			}
			DimensionalValue.SIValue = si;
		}

		/// <summary>
		/// Toggles whether the field is held fixed.
		/// </summary>
		public void FixFieldValue()
		{
			UserFix = !UserFix;
		}
	}
}

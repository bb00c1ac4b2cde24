/*
 * Turns a list of area measurements, or one total area the user types, into the number of coverage
 * units needed and their total volume, cost and mass. It also produces the count, minimum,
 * maximum, range and average of the measurements. The constructor lays out fourteen solver fields:
 * the total and four unit inputs come first, followed by the calculated outputs. Concrete
 * estimators derive from this class to supply defaults and wire up measurements. Field edits and
 * changes to the measurement list end in UpdateCalculatedValues, which reads the inputs and writes
 * the outputs in one pass.
 */
using System;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Controls;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorArea : EstimatorBaseControl
    {
        // Declare variables for equations
        private const int fiTotalArea = 0;

        /// <summary>
        /// These are indices into Fields, which is sized by InitFields(14). The base control treats
        /// index 0 as the total and indices 1 to 4 as setting fields that survive Clear, because
        /// idxTotalFieldIndex is 0 and cntSettingFields is 4. The four unit inputs must therefore
        /// stay directly after the total.
        /// </summary>
        public const int fiUnitArea = 1;
        public const int fiUnitVolume = 2;
        public const int fiUnitCost = 3;
        public const int fiUnitMass = 4;
        public const int fiTotalUnits = 5;
        public const int fiTotalVolume = 6;
        private const int fiTotalCost = 7;
        private const int fiTotalMass = 8;
        private const int fiNumberOfValues = 9;
        private const int fiMin = 10;
        private const int fiMax = 11;
        private const int fiRange = 12;
        private const int fiAverage = 13;

        /// <summary>
        /// Field initializers run before the constructor body, so these quantity types are ready
        /// when InitField assigns them.
        /// </summary>
        public QuantityType qtArea = App.QuantityTypes["Area"];
        public QuantityType qtCost = App.QuantityTypes["Currency"];
        public QuantityType qtMass = App.QuantityTypes["Mass"];
        public QuantityType qtNumber = App.QuantityTypes["Number"];
        public QuantityType qtVolume = App.QuantityTypes["Volume"];

        #region Initializations

        public EstimatorArea(string unitName, string unitNamePlural)
        {
            SchematicFiles = new string[1] { "Estimator" + unitName };

            InitFields(14);

            // Four inputs follow the total: area, volume, cost and mass. Clear keeps their
            // user-set values while it resets every other field.
            cntSettingFields = 4;

            InitField(fiTotalArea, "Total Area", "", qtArea, false);
            InitField(fiUnitArea, "Unit Coverage Area", "", qtArea, false);
            InitField(fiUnitVolume, "Container Volume", "", qtVolume, false);
            InitField(fiUnitCost, "Cost", "", qtCost, false);
            InitField(fiUnitMass, "Mass (weight)", "", qtMass, false);

            // From here on the final InitField flag is true; these are the fields
            // UpdateCalculatedValues writes with SetCalculatedValue.
            InitField(fiTotalUnits, "Total Containers", "", qtNumber, true);
            InitField(fiTotalVolume, "Total Volume", "", qtVolume, true);
            InitField(fiTotalCost, "Total Cost", "", qtCost, true);
            InitField(fiTotalMass, "Total Mass (weight)", "", qtMass, true);
            InitField(fiNumberOfValues, "# of measurements", "", qtNumber, true);

            InitField(fiMin, "Min Area", "", qtArea, true);
            InitField(fiMax, "Max Area", "", qtArea, true);
            InitField(fiRange, "Area Range", "", qtArea, true);
            InitField(fiAverage, "Average Area", "", qtArea, true);
        }

        protected override bool UserFieldValueIsValid(SolverField field, DimensionalValue newVal)
        {
            // Each field value, including a typed total area, is checked against 0 with the GT
            // operator, and a value that fails is refused.
            if (!ValidateFieldBound(field, newVal, 0, CheckOperator.GT))
                return false;

            return true;
        }

        protected override void UserSetFieldValue(object sender, SolverFieldEventArgs e)
        {
            UpdateCalculatedValues();
        }
        #endregion

        #region Public methods

        public void UpdateUsingDVList()
        {
            // Zeroes the total before recomputing it from the measurement list.
            Fields[fiTotalArea].SetCalculatedValue(0);
            UpdateCalculatedValues();
        }

        protected override void UpdateCalculatedValues()
        // Receives a ValuesArrayUpdate event from one or more fieldsets
        {
            try
            {
                // Some initializations
                double numberOfSpaces = 1;
                double totalArea = 0;
                double maxArea = double.MinValue;
                double minArea = double.MaxValue;
                double avg = 0;

                // This summing branch runs unless the user typed a total. With no measurements it
                // returns before touching any field, so nothing is divided by a zero count.
                // Example: 10, 20 and 30 square metres give total 60, min 10, max 30, range 20 and
                // average 20.
                if (!Fields[fiTotalArea].UserSet)
                {
                    // Copy and add up values
                    numberOfSpaces = lstMeasurements.Items.Count;
                    if (numberOfSpaces == 0) return;
                    
                    foreach (DimensionalValue val in lstMeasurements.Items)
                    {
                        totalArea += val.SIValue;
                        if (val.SIValue > maxArea) maxArea = val.SIValue;
                        if (val.SIValue < minArea) minArea = val.SIValue;
                    }

                    // Update first calculated value
                    Fields[fiTotalArea].SetCalculatedValue(totalArea);
                    // Reapplies the unit that Clear remembered, because Clear resets each field to
                    // a value with no unit.
                    if (Fields[fiTotalArea].LastUnitDefinition != null)
                    {
                        Fields[fiTotalArea].DimensionalValue.UnitDefinition = Fields[fiTotalArea].LastUnitDefinition;
                    }
                }
                else
                {
                    // A typed total counts as one measurement, so min, max and average all equal
                    // it and the range is 0.
                    totalArea = Fields[fiTotalArea].DimensionalValue.SIValue;
                    minArea = totalArea;
                    maxArea = totalArea;
                    numberOfSpaces = 1;
                }

                // Update statistics
                Fields[fiNumberOfValues].SetCalculatedValue(numberOfSpaces);
                Fields[fiMax].SetCalculatedValue(maxArea);
                Fields[fiMin].SetCalculatedValue(minArea);
                Fields[fiRange].SetCalculatedValue(maxArea - minArea);
                avg = totalArea / numberOfSpaces;
                Fields[fiAverage].SetCalculatedValue(avg);

                // Update measurements
                if (Fields[fiUnitArea].UserSet)
                {
                    double unitArea = Fields[fiUnitArea].DimensionalValue.SIValue;
                    // A zero unit area falls back to 1, so the count equals the total SI area
                    // instead of dividing by zero.
                    if (unitArea == 0) unitArea = 1;

                    // Number of Areas
                    double units = totalArea / unitArea;
                    Fields[fiTotalUnits].SetCalculatedValue(units);

                    if (Fields[fiUnitCost].UserSet)
                    {
                        double unitPrice = Fields[fiUnitCost].DimensionalValue.SIValue;
                        Fields[fiTotalCost].SetCalculatedValue(units * unitPrice);
                    }

                    if (Fields[fiUnitMass].UserSet)
                    {
                        double unitMass = Fields[fiUnitMass].DimensionalValue.SIValue;
                        Fields[fiTotalMass].SetCalculatedValue(units * unitMass);
                    }

                    if (Fields[fiUnitVolume].UserSet)
                    {
                        double unitVolume = Fields[fiUnitVolume].DimensionalValue.SIValue;
                        Fields[fiTotalVolume].SetCalculatedValue(units * unitVolume);
                    }
                }

                // Update the list box
                lstData.Refresh();
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// This method is empty here; the concrete estimators override it with their defaults and
        /// call it from their constructors.
        /// </summary>
        public override void ResetDefaults()
        {
            // not used for this class
        }
    }
}

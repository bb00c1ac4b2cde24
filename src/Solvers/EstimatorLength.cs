/*
 * Turns length measurements, or one total length the user types, into a unit count with total cost
 * and mass. It also produces the count, minimum, maximum, range and average. The constructor
 * creates twelve fields: a total and three unit inputs, followed by the calculated outputs, with
 * labels built from the unit name the subclass passes. Field edits and measurement changes end in
 * UpdateCalculatedValues. When the solver type is studs, that method also rounds the count up and
 * adds one.
 */
using System;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Controls;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorLength : EstimatorBaseControl
    {
        #region Declarations

        // Declare variables for equations
        private const int fiTotalLength = 0;
        /// <summary>
        /// These are indices into Fields, which is sized by InitFields(12). With idxTotalFieldIndex
        /// 0 and cntSettingFields 3, indices 1 to 3 are the setting fields that Clear preserves, so
        /// they must stay directly after the total.
        /// </summary>
        public const int fiUnitLength = 1;
        public const int fiUnitCost = 2;
        public const int fiUnitMass = 3;
        private const int fiTotalUnits = 4;
        private const int fiTotalCost = 5;
        private const int fiTotalMass = 6;
        private const int fiNumberOfValues = 7;
        private const int fiMin = 8;
        private const int fiMax = 9;
        private const int fiRange = 10;
        private const int fiAverage = 11;

        /// <summary>
        /// These are initialized before the constructor body runs, so InitField can use them.
        /// </summary>
        public QuantityType qtLength = App.QuantityTypes["Length"];
        public QuantityType qtCost = App.QuantityTypes["Currency"];
        public QuantityType qtMass = App.QuantityTypes["Mass"];
        public QuantityType qtNumber = App.QuantityTypes["Number"];
        #endregion

        #region Initializations

        public EstimatorLength(string unitName, string unitNamePlural)
        {
            SchematicFiles = new string[1] { "Estimator" + unitName };

            InitFields(12);

            cntSettingFields = 3;

            InitField(fiTotalLength, "Total Length", "", qtLength, false);
            // The labels follow the unit name: "Stud" gives "Stud Length", which EstimatorStuds
            // later renames.
            InitField(fiUnitLength, unitName + " Length", "", qtLength, false);
            InitField(fiUnitCost, unitName + " Cost", "", qtCost, false);
            InitField(fiUnitMass, unitName + " Mass (weight)", "", qtMass, false);

            InitField(fiTotalUnits, "Total " + unitNamePlural, "", qtNumber, true);
            InitField(fiTotalCost, "Total Cost", "", qtCost, true);
            InitField(fiTotalMass, "Total Mass (weight)", "", qtMass, true);
            InitField(fiNumberOfValues, "# of measurements", "", qtNumber, true);


            InitField(fiMin, "Min Length", "", qtLength, true);
            InitField(fiMax, "Max Length", "", qtLength, true);
            InitField(fiRange, "Length Range", "", qtLength, true);
            InitField(fiAverage, "Average Length", "", qtLength, true);


            
        }

        protected override bool UserFieldValueIsValid(SolverField field, DimensionalValue newVal)
        {
            // Field values, including a typed total, are checked against 0 with GT, and values
            // that fail are refused.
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
            Fields[fiTotalLength].SetCalculatedValue(0);
            UpdateCalculatedValues();
        }

        protected override void UpdateCalculatedValues()
        // Receives a ValuesArrayUpdate event from one or more fieldsets
        {
            try
            {
                // Some initializations
                double numberOfSpaces = 1;
                double totalLength = 0;
                double maxLength = double.MinValue;
                double minLength = double.MaxValue;
                double avg = 0;


                // Sums the measurement list unless the total is typed. With an empty list it
                // returns before any field changes. Example: 2, 3 and 5 m give total 10, min 2,
                // max 5, range 3 and average about 3.33.
                if (!Fields[fiTotalLength].UserSet)
                {
                    // Copy and add up values
                    numberOfSpaces = lstMeasurements.Items.Count;
                    if (numberOfSpaces == 0) return;

                    foreach (DimensionalValue val in lstMeasurements.Items)
                    {
                        totalLength += val.SIValue;
                        if (val.SIValue > maxLength) maxLength = val.SIValue;
                        if (val.SIValue < minLength) minLength = val.SIValue;
                    }

                    // Update first calculated value
                    Fields[fiTotalLength].SetCalculatedValue(totalLength);
                    if (Fields[fiTotalLength].LastUnitDefinition != null)
                    {
                        // Puts back the unit that Clear saved, because Clear left the field with a
                        // value that has no unit.
                        Fields[fiTotalLength].DimensionalValue.UnitDefinition = Fields[fiTotalLength].LastUnitDefinition;
                    }
                }
                else
                {
                    // A typed total is treated as a single measurement, so the range is 0.
                    totalLength = Fields[fiTotalLength].DimensionalValue.SIValue;
                    minLength = totalLength;
                    maxLength = totalLength;
                    numberOfSpaces = 1;
                }

                // Update statistics
                Fields[fiNumberOfValues].SetCalculatedValue(numberOfSpaces);
                Fields[fiMax].SetCalculatedValue(maxLength);
                Fields[fiMin].SetCalculatedValue(minLength);
                Fields[fiRange].SetCalculatedValue(maxLength - minLength);
                avg = totalLength / numberOfSpaces;
                Fields[fiAverage].SetCalculatedValue(avg);





                // Update measurements
                if (Fields[fiUnitLength].UserSet)
                {
                    double unitLength = Fields[fiUnitLength].DimensionalValue.SIValue;
                    // Zero falls back to 1 to avoid dividing by zero.
                    if (unitLength == 0) unitLength = 1;

                    // Number of units
                    double units = totalLength / unitLength;
                    // For studs the unit length is the spacing, so the count is rounded up and one
                    // is added. For example, 4.0 m at 0.4064 m spacing gives 9.84, then 10, then
                    // 11 studs. Other length estimators keep a fractional count.
                    if (this.SolverType == Valsara.Advantage.Enums.Solvers.EstimatorStuds) { units = Math.Ceiling(units) + 1; }
                    Fields[fiTotalUnits].SetCalculatedValue(units);

                    // Cost and mass use the count, which may have been rounded, and are recomputed
                    // only when their input is user-set.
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
                }

                // Update the list box
                lstData.Refresh();
            }
            catch { }
        }
        #endregion

        public override void ResetDefaults()
        {
            // not used for this class
        }
    }
}

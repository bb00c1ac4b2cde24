/*
 * Length estimator for studs. The unit-length field is relabelled as the spacing, and
 * UpdateCalculatedValues recognises this solver type to round the count up and add one. Defaults
 * are applied unless spacing, cost or mass is user-set.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorStuds : EstimatorLength
    {
        #region Initializations

        public EstimatorStuds()
            : base("Stud", "Studs")
        {
            // This must be set before the first UpdateCalculatedValues, which tests it to choose
            // stud counting.
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorStuds;
            qtMeasurements = qtLength;

            InitTabsAndMeasurements(TabTypes.EstimatorLength);
            Fields[fiUnitLength].Name = "Spacing Between Studs";
            InitControls();
            
            if ((!Fields[fiUnitLength].UserSet) && (!Fields[fiUnitCost].UserSet) && (!Fields[fiUnitMass].UserSet))
            {
                ResetDefaults();
            }
                        
            UpdateCalculatedValues();

        }
        #endregion

        public override void ResetDefaults()
        {
            // 16.0 × 0.0254 is 16 inches in metres, displayed in inches.
            Fields[fiUnitLength].SetFieldValue(new DimensionalValue(16.0 * 0.0254, App.UnitDefinitions["in"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(2, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(2.0 * 0.45359237, App.UnitDefinitions["lb"], false));

            Refresh();
        }
    }
}

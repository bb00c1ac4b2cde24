/*
 * Length estimator for boards. It sets the solver type that names its measurement file and uses
 * length measurements. It applies board defaults when none of length, cost or mass is user-set,
 * and computes the outputs.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorBoard : EstimatorLength
    {
        #region Initializations

        public EstimatorBoard()
            : base("Board", "Boards")
        {
            // This must come before InitTabsAndMeasurements, which builds the measurement file
            // path from it.
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorTrim;
            qtMeasurements = qtLength;

            InitTabsAndMeasurements(TabTypes.EstimatorLength);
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
            Fields[fiUnitLength].SetFieldValue(new DimensionalValue(2.4384, App.UnitDefinitions["ft"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(2, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            // 2.0 × 0.45359237 is two pounds expressed in kilograms, displayed in lb.
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(2.0 * 0.45359237, App.UnitDefinitions["lb"], false));

            Refresh();
        }
    }
}

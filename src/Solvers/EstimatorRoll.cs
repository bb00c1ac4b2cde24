/*
 * Length estimator for rolls. It sets its solver type and length measurements, applies roll
 * defaults for length, cost and mass when none is user-set, and computes the outputs.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorRoll : EstimatorLength
    {
        #region Initializations

        public EstimatorRoll()
            : base("Roll", "Rolls")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorRoll;
            // This must be set before any Store, which compares new measurements against it.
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
            // The count is the total length divided by this roll length. It is not rounded,
            // because only studs round.
            Fields[fiUnitLength].SetFieldValue(new DimensionalValue(91.44, App.UnitDefinitions["yd"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(25, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(15.0, App.UnitDefinitions["kg"], false));

            Refresh();
        }
    }
}

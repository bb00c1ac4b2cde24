/*
 * Area estimator for bricks. It sets the solver type and area measurements and relabels the unit
 * count. It fills in brick defaults for unit area, cost and mass unless one of those is already
 * user-set, then computes the outputs.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorBricks : EstimatorArea
    {
        #region Initializations

        public EstimatorBricks()
            : base("Brick", "Bricks")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorBricks;
            qtMeasurements = App.QuantityTypes["Area"];

            InitTabsAndMeasurements(TabTypes.EstimatorArea);
            Fields[fiTotalUnits].Name = "Total Brick";
            InitControls();

            // This is skipped when any of the three inputs is user-set, so no user value is
            // overwritten.
            if ((!Fields[fiUnitArea].UserSet) && (!Fields[fiUnitCost].UserSet) && (!Fields[fiUnitMass].UserSet))
            {
                ResetDefaults();
            }
                        
            UpdateCalculatedValues();

        }
        #endregion

        public override void ResetDefaults()
        {
            // The container volume is left unset, so no total volume is calculated.
            Fields[fiUnitArea].SetFieldValue(new DimensionalValue(1.3548359999999999e-002, App.UnitDefinitions["in^2^"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(8.0, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(5.0, App.UnitDefinitions["kg"], false));
            Refresh();
        }
    }
}

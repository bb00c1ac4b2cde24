/*
 * Stain estimator on the area base. It sets the solver type and area measurements, applies
 * defaults for unit area, cost and mass when none is user-set, and computes the outputs.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorStain : EstimatorArea
    {
        #region Initializations

        public EstimatorStain() : base("Stain", "Stain")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorStain;
            qtMeasurements = App.QuantityTypes["Area"];

            InitTabsAndMeasurements(TabTypes.EstimatorArea);
            InitControls();

            if ((!Fields[fiUnitArea].UserSet) && (!Fields[fiUnitCost].UserSet) && (!Fields[fiUnitMass].UserSet))
            {
                ResetDefaults();
            }           
                        
            UpdateCalculatedValues();
        }

        #endregion

        public override void ResetDefaults()
        {
            Fields[fiUnitArea].SetFieldValue(new DimensionalValue(32.516064, App.UnitDefinitions["ft^2^"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(25.0, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(5.44310844, App.UnitDefinitions["lb"], false));
            // Only the volume field's remembered unit is set, not a value. No total volume is
            // calculated until the user enters a container volume.
            Fields[fiUnitVolume].LastUnitDefinition = qtVolume.UnitDefinitions["gal US"];
            Refresh();
        }
    }
}

/*
 * General-purpose area estimator with generic unit names. It sets up area measurements, applies
 * defaults unless unit area, cost or mass is user-set, and computes the outputs.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorGeneralArea : EstimatorArea
    {
        #region Initializations
        public EstimatorGeneralArea() : base("Unit", "Units")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorGeneralArea;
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
            // No volume value is set, only the remembered unit for the container-volume field.
            // This is the same property Clear fills from a field's current unit.
            Fields[fiUnitVolume].LastUnitDefinition = qtVolume.UnitDefinitions["gal US"];
            Refresh();
        }
    }
}

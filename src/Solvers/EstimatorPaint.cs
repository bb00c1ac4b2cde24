/*
 * Paint estimator on the area base. It sets its solver type and area measurements. Unless unit
 * area, cost or mass is user-set, it fills in defaults that include a container volume, so total
 * volume is computed alongside count, cost and mass.
 */
using System.Windows.Forms;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorPaint : EstimatorArea
    {
        #region Initializations

        public EstimatorPaint() : base("Paint", "Paint")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorPaint;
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
            // Unlike the stain and general estimators, this one sets the volume input, which
            // enables the Total Volume output.
            Fields[fiUnitVolume].SetFieldValue(new DimensionalValue(0.003785411784, App.UnitDefinitions["gal US"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(25.0, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(5.44310844, App.UnitDefinitions["lb"], false));
            // Also records the volume field's remembered unit.
            Fields[fiUnitVolume].LastUnitDefinition = qtVolume.UnitDefinitions["gal US"];
            Refresh();
        }
    }
}

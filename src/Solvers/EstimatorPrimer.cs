/*
 * Primer estimator on the area base, set up like paint with area measurements. Defaults for unit
 * area, container volume, cost and mass are applied only when unit area, cost and mass are all
 * unset, followed by a first calculation.
 */
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorPrimer : EstimatorArea
    {
        #region Initializations

        public EstimatorPrimer() : base("Primer", "Primer")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorPrimer;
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
            // Setting the container volume makes UpdateCalculatedValues also produce a total
            // volume.
            Fields[fiUnitVolume].SetFieldValue(new DimensionalValue(0.003785411784, App.UnitDefinitions["gal US"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(25.0, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(5.44310844, App.UnitDefinitions["lb"], false));
            Fields[fiUnitVolume].LastUnitDefinition = qtVolume.UnitDefinitions["gal US"];
            // Refresh re-reads the display formats for both lists so the new values show.
            Refresh();
        }
    }
}

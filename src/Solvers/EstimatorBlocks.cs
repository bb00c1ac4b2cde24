/*
 * Area estimator for blocks. It renames the unit-area and unit-count fields and sets up the
 * measurement tabs. It applies defaults when none of unit area, cost or mass is user-set, then
 * computes the outputs.
 */
using System;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Solvers
{
    public class EstimatorBlocks : EstimatorArea
    {
        #region Initializations

        public EstimatorBlocks()
            : base("Block", "Blocks")
        {
            SolverType = Valsara.Advantage.Enums.Solvers.EstimatorBlocks;
            qtMeasurements = App.QuantityTypes["Area"];

            InitTabsAndMeasurements(TabTypes.EstimatorArea);
            Fields[fiUnitArea].Name = "Single Block Area";
            Fields[fiTotalUnits].Name = "Total Blocks";
            InitControls();

            // If any of the three inputs is already user-set, none of them is overwritten.
            if ((!Fields[fiUnitArea].UserSet) && (!Fields[fiUnitCost].UserSet) && (!Fields[fiUnitMass].UserSet))
            {
                ResetDefaults();
            }
                        
            UpdateCalculatedValues();

        }
        #endregion


        public override void ResetDefaults()
        {
            // Each value is paired with a display unit. In ReadValues the same constructor
            // position holds the SI value.
            Fields[fiUnitArea].SetFieldValue(new DimensionalValue(8.258048e-002, App.UnitDefinitions["in^2^"], false));
            Fields[fiUnitCost].SetFieldValue(new DimensionalValue(10.0, App.QuantityTypes["Currency"].DefaultSIUnitDefinition, false));
            Fields[fiUnitMass].SetFieldValue(new DimensionalValue(25.0, App.UnitDefinitions["kg"], false));
            Refresh();
        }
    }
}

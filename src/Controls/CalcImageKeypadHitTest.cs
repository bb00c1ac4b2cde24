namespace Valsara.Advantage.Controls {
    using System.Drawing;
    using Valsara.Advantage.Enums;

    public partial class CalcImageKeypad {

        /// <summary>
        /// Returns the key under the point and sets pressedRect to its button; KeyNone when no
        /// button holds the point.
        /// </summary>
        private KeyCommands GetKeyPressed(int x, int y) {
            // Columns may share x (a toggle key above a Clear key), so a column whose buttons
            // miss the point does not end the search.
            foreach(KeypadColumn column in columns) {
                if(x < column.left || x > column.right)
                    continue;
                foreach(KeypadButton btn in column.Buttons) {
                    if(y >= btn.top && y <= btn.bottom) {
                        // The same rectangle DrawUnitsOnButtons labels, so a pressed unit key
                        // keeps its label in place.
                        pressedRect = new Rectangle(column.left, btn.top, column.right - column.left, btn.bottom - btn.top);
                        return btn.keyID;
                    }
                }
            }
            return KeyCommands.KeyNone;
        }
    }
}

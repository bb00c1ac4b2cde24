/*
 * Provides the shared base for the estimator solvers. It owns a tab strip and a list of stored
 * measurements, switches between the measurement list and the keypad with its field list, and
 * persists the measurements to a per-solver text file. Concrete estimators set SolverType and
 * qtMeasurements before they call InitTabsAndMeasurements, because the file path and the unit
 * check depend on both. Store, Clear and lstData_ClearValues change the measurement list or the
 * fields and then call the subclass's UpdateCalculatedValues. ReadValues and SaveValues extend the
 * base persistence with the measurement file, and each uses the same line format as the other.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Controls;

namespace Valsara.Advantage.Solvers
{
    public abstract class EstimatorBaseControl : SolverBaseControl
    {

        // Declare variables for equations
        protected int selectedTab = 0;

        /// <summary>
        /// This is the index of the total field. The setting fields run from idxTotalFieldIndex+1
        /// through idxTotalFieldIndex+cntSettingFields; Clear keeps their user-set values and
        /// UserSet flags while it resets all other fields. Subclass constructors overwrite
        /// cntSettingFields.
        /// </summary>
        protected int idxTotalFieldIndex = 0;
        public int cntSettingFields = 3;
        /// <summary>
        /// This is only a fallback path. InitTabsAndMeasurements replaces it with a path named
        /// after the solver type, so each estimator keeps its own file.
        /// </summary>
        protected string measurementsFilePath = App.ApplicationSettingsPath + "\\SolverMeasurementsData.txt";
        /// <summary>
        /// Both this list and tabs are created in InitTabsAndMeasurements. Most methods below
        /// dereference them, so that call must come first.
        /// </summary>
        protected Controls.DimensionalValueListBox lstMeasurements;
        protected Controls.CalcImageTabs tabs;
        /// <summary>
        /// Store requires every new measurement to have this quantity type. The subclass sets it
        /// before any value is stored.
        /// </summary>
        protected QuantityType qtMeasurements;
        #region Initializations

        public EstimatorBaseControl()
        {
        }

        #endregion

        #region Create methods

        protected void InitTabsAndMeasurements(Valsara.Advantage.Enums.TabTypes tabIndex)
        {
            // The tabs sit at the top, and the list boxes are placed below tabs.Bottom here and in
            // ResizeSolverControls.
            tabs = new CalcImageTabs(this, tabIndex, 0, 0, 2, 120, true, 0);
            tabs.MouseDown += tabs_MouseDown;
            Controls.Add(tabs);

            lstMeasurements = new DimensionalValueListBox();
            lstMeasurements.AllowPastes = false;
            // The measurement list reuses the field list's convert and clear handlers. Clearing a
            // value from it therefore also runs the overridden lstData_ClearValues, which
            // recalculates.
            lstMeasurements.ConvertValue += lstData_ConvertValue;
            lstMeasurements.ClearAllValues += lstData_ClearAllValues;
            lstMeasurements.ClearValue += lstData_ClearValues;
            lstMeasurements.IntegralHeight = false;
            lstMeasurements.Bounds = new Rectangle(0, tabs.Bottom, Width, Height - tabs.Height);
            Controls.Add(lstMeasurements);
            // The path is built from SolverType, which must already be set. Two estimators with
            // the same SolverType share one file.
            measurementsFilePath = App.ApplicationSettingsPath + "\\" + Names.GetBareName(SolverType) + "Measurements.txt";
            // Applies the visibility for the current tab, which starts at 0, so the measurement
            // list is shown first.
            UpdateTabs();
        }
        #endregion

        #region Properties

        protected  abstract void UpdateCalculatedValues();
        public abstract void ResetDefaults();
        #endregion

        #region Event Methods

        /// <summary>
        /// A tab click records the tab index in selectedTab, where 0 is the measurement list and 1
        /// is the keypad with the field list. UpdateTabs and Recall read this value, and any
        /// failure here is swallowed.
        /// </summary>
        private void tabs_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                App.KeyClick();
                selectedTab = tabs.SelectedTab;
                UpdateTabs();
            }
            catch { }
        }

        public int SelectedTab
        // Returns the selected tab
        {
            get
            {
                return selectedTab;
            }
        }

        public DimensionalValue SelectedMeasurement
        // Returns the selected measurement
        {
            get
            {
                return (DimensionalValue)lstMeasurements.SelectedItem;
            }
        }
        #endregion

        #region Public methods

        private void UpdateTabs()
        {
            // Hide/show the controls depending on which tab is selected
            switch (selectedTab)
            {
                // Measurement tab: hiding keyPad and lstData is wrapped in a try, so an exception
                // there still leaves the measurement list visible.
                case 0:
                    lstMeasurements.Visible = true;
                    try
                    {
                        keyPad.Visible = false;                        
                        lstData.Visible = false;
                    }
                    catch { }
                    break;

                // Field tab: the keypad moves up one item height for each row lstData has scrolled
                // past its top. With tabs.Bottom 120, ItemHeight 30 and TopIndex 2, Top becomes
                // 60.
                case 1:
                    lstMeasurements.Visible = false;
                    keyPad.Top = tabs.Bottom - (keyPad.ItemHeight * lstData.TopIndex);
                    keyPad.Visible = true;                    
                    lstData.Visible = true;
                    break;
            }
        }

        public void Store(DimensionalValue dv)
        // Stores in the list of measurements
        {
            // This flag is set to false only by a cancel in the unit dialogs below.
            bool AddValue = true;

            // Check if correct value type
            if (dv.UnitDefinition.QuantityType != qtMeasurements)
            {
                switch (App.QuestionDialog("Value cannot be added because its units are incompatible.", "Estimator Store Error", 0, 1, new string[] { "Change Current Value Units", "Cancel" }))
                {
                    case 0:
                        // The user picks from the units of qtMeasurements, and a null choice
                        // cancels. Otherwise the passed-in value is converted to that unit in
                        // place, and the main display is repainted to show it.
                        UnitDefinition ud = App.QuestionDialog("This command requires '" + qtMeasurements.Name + "' units. Reset units below or cancel.", "Invalid Units", qtMeasurements.UnitDefinitions);
                        if (ud == null)
                        {
                            AddValue = false;
                        }
                        else
                        {
                            dv.SetUnitsForCurrentValue(ud);
                            App.MainDisplay.Invalidate();
                        }
                        break;
                    case 1:
                        AddValue = false;
                        break;
                }
            }

            if (AddValue)
            {
                // The caller's value is locked as well, and the list receives the object returned
                // by Copy rather than dv itself.
                dv.Editable = false;
                DimensionalValue dvNew = dv.Copy();
                dvNew.Editable = false;

                lstMeasurements.Items.Add(dvNew);
                lstMeasurements.Refresh();

                // Clearing the total's user flags makes UpdateCalculatedValues take its summing
                // branch. A typed total is then replaced by the sum of the measurements, including
                // the new one.
                Fields[idxTotalFieldIndex].UserSet = false;
                Fields[idxTotalFieldIndex].UserFix = false;
                UpdateCalculatedValues();
            }
        }

        public void UpdateMeasurementsFormats()
        // This method is executed when the format has changed.
        {
            lstMeasurements.UpdateFormats();
            lstMeasurements.Refresh();
        }

        public override void Clear()
        // Clears the current data
        {
            bool ClearSelections = true;
            bool DeleteAll = false;
            // Dialog results: 1 clears everything, 2 cancels, and 0 clears only the selection.
            // When confirmation is turned off, every Clear is a full clear.
            if (App.Settings.ConfirmClears)
            {
                switch (tabs.SelectedTab)
                {
                    case 0:
                        switch (App.QuestionDialog("Select clear action.", "Confirm Clear", 0, 2, new string[] { "Clear Selected Measurement", "Clear All", "Cancel" }))
                        {
                            case 1:
                                DeleteAll = true;
                                break;
                            case 2:
                                ClearSelections = false;
                                break;
                        }
                        break;
                    default:
                        switch (App.QuestionDialog("Select clear action.", "Confirm Clear", 0, 2, new string[] { "Clear Selected Item", "Clear All", "Cancel" }))
                        {
                            case 1:
                                DeleteAll = true;
                                break;
                            case 2:
                                ClearSelections = false;
                                break;
                        }
                        break;
                }
            }
            else
            {
                DeleteAll = true;
            }

            if (ClearSelections)
            {
                // Unset specified fields
                try
                {
                    // Every SpecifiedFields slot becomes -1 and FixField is dropped, for both full
                    // and partial clears.
                    for (int i = 0; i < SpecifiedFields.Length; i++)
                    {
                        SpecifiedFields[i] = -1;
                    }
                }
                catch { }

                // Clear userfix
                FixField = null;

                switch (tabs.SelectedTab)
                {
                    case 0:
                        // Clear all measurements
                        try
                        {
                            // The full clear works the same on both tabs: it empties both lists
                            // and rebuilds lstData with one entry per field. For an area estimator
                            // (cntSettingFields 4), index 0 and indices 5 to 13 get a new zero
                            // value with no unit and lose UserSet. Indices 1 to 4 keep their value
                            // and UserSet if the user had set them. UserFix is dropped on every
                            // field.
                            if (DeleteAll)
                            {
                                lstMeasurements.Items.Clear();
                                lstData.Items.Clear();

                                for (int i = 0; i < Fields.Length; i++)
                                {
                                    DimensionalValue dv = new DimensionalValue(0, null, false);

                                    SolverField sf = Fields[i];
                                    if (i > idxTotalFieldIndex && i <= (idxTotalFieldIndex + cntSettingFields))
                                    {
                                        if (sf.UserSet == true)
                                        {
                                            dv = sf.DimensionalValue;
                                        }
                                    }

                                    lstData.Items.Add(dv);

                                    //Remember last units
                                    if (sf.DimensionalValue != null && sf.DimensionalValue.UnitDefinition != null)
                                    {
                                        // The unit is saved before the value is replaced, so
                                        // UpdateCalculatedValues can reapply it to the recomputed
                                        // total.
                                        sf.LastUnitDefinition = sf.DimensionalValue.UnitDefinition;
                                    }

                                    // Reset value
                                    sf.DimensionalValue = dv;

                                    if (i <= idxTotalFieldIndex || i > (idxTotalFieldIndex + cntSettingFields))
                                    {
                                        sf.UserSet = false;
                                    }
                                    sf.UserFix = false;
                                }

                            }
                            else
                            {
                                lstMeasurements.Items.Remove(lstMeasurements.SelectedItem);
                            }
                        }
                        catch { }
                        break;

                    default:
                        // Clear the fields

                        if (DeleteAll)
                        {
                            lstMeasurements.Items.Clear();
                            lstData.Items.Clear();

                            for (int i = 0; i < Fields.Length; i++)
                            {
                                DimensionalValue dv = new DimensionalValue(0, null, false);

                                SolverField sf = Fields[i];
                                if (i > idxTotalFieldIndex && i <= (idxTotalFieldIndex + cntSettingFields))
                                {
                                    if (sf.UserSet == true)
                                    {
                                        dv = sf.DimensionalValue;
                                    }
                                }

                                lstData.Items.Add(dv);

                                //Remember last units
                                if (sf.DimensionalValue != null && sf.DimensionalValue.UnitDefinition != null)
                                {
                                    sf.LastUnitDefinition = sf.DimensionalValue.UnitDefinition;
                                }

                                // Reset value
                                sf.DimensionalValue = dv;

                                if (i <= idxTotalFieldIndex || i > (idxTotalFieldIndex + cntSettingFields))
                                {
                                    sf.UserSet = false;
                                }
                                sf.UserFix = false;
                            }

                        }
                        else
                        {
                            lstData.ClearSelectedItem();
                        }
                        break;
                }

                // After a full clear the measurement list is empty and the total is not user-set.
                // The recalculation therefore returns early, and the outputs keep the zeros
                // assigned above.
                ResizeSolverControls();
                UpdateCalculatedValues();
            }            
        }

        public override void ReadValues()
        // Reads the values from an existing file
        {
            // Reads the base fields first, then the measurements from the file SaveValues writes.
            // A missing file leaves the list as it is.
            base.ReadValues();

            if (!File.Exists(measurementsFilePath)) return;
            StreamReader sr = new StreamReader(measurementsFilePath);

            // Read up to 500 lines
            for (int i = 0; i < 500; i++)
            {
                // Reading stops after 500 lines, at end of file, or when a read error is caught by
                // the outer handler.
                try
                {
                    // Read each line, split into all its elements, and check that it is valid
                    string val = sr.ReadLine();
                    if (val == null) break;

                    // Each line is split on any character of App.DataSeperator. If that yields a
                    // single element, commas are tried instead.
                    string[] elements = val.Split(App.DataSeperator.ToCharArray());
                    if (elements.Length == 1)
                    {
                        elements = val.Split(',');
                    }

                    // A line needs at least six elements, matching SaveValues: index (ignored),
                    // quantity type name, unit symbol, SI value, fraction denominator and decimal
                    // flag. The inner catch skips lines of type "Other" and lines with unknown
                    // units or numbers that fail to parse. Extra elements are ignored.
                    if (elements.GetUpperBound(0) >= 5)
                    {
                        string quantityType = elements[1];
                        if (quantityType != "Other")
                        {
                            try
                            {
                                lstMeasurements.Items.Add(new DimensionalValue(
                                    Convert.ToDouble(elements[3]),
                                    App.QuantityTypes[quantityType].UnitDefinitions[elements[2]],
                                    false, Convert.ToInt32(elements[4]), Convert.ToBoolean(elements[5])));
                            }
                            catch
                            {
                            }
                        }
                    }

                }
                catch
                {
                    break;
                }
            }

            sr.Close();
            lstMeasurements.Refresh();
        }

        public override void SaveValues()
        // Saves the current values
        {
            base.SaveValues();

            // The file is rewritten from scratch on each save.
            if (File.Exists(measurementsFilePath))
            {
                File.Delete(measurementsFilePath);
            }

            StreamWriter sw = new StreamWriter(measurementsFilePath);
            // Element 0 is the list position, so a skipped entry leaves a gap in the numbering;
            // ReadValues ignores that element. Entries with a null unit are not written.
            for (int i = 0; i < lstMeasurements.Items.Count; i++)
            {
                try
                {
                    DimensionalValue dv = (DimensionalValue)lstMeasurements.Items[i];
                    if (dv != null)
                    {
                        if (dv.UnitDefinition != null)
                        {
                            if (dv.Editable)
                            {
                                // Saving locks the stored measurements for editing as a side
                                // effect.
                                dv.Editable = false;
                            }

                            sw.WriteLine(i.ToString() + App.DataSeperator +
                                dv.UnitDefinition.QuantityType.Name + App.DataSeperator +
                                dv.UnitDefinition.Symbol + App.DataSeperator +
                                dv.SIValue.ToString() + App.DataSeperator +
                                dv.fractionDenominator + App.DataSeperator +
                                dv.DisplayAsDecimal.ToString());
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // The first entry that fails reports its message and stops further writing.
                    // Entries written before it stay in the file.
                    MessageBox.Show("Error Saving Estimator measurements:" + e.Message, App.Title);
                    break;
                }
            }

            sw.Close();
        }

        public void FormatAndSaveMeasurements(StreamWriter sw)
        // Writes the measurements to an open stream
        {
            try
            {
                // Writes nothing for an empty list. Numbering is 1-based, so item i-1 is printed
                // as i, and the caller owns and closes the stream.
                if (lstMeasurements.Items.Count > 0)
                {
                    sw.WriteLine("Measurements:");
                    for (int i = 1; i <= lstMeasurements.Items.Count; i++)
                    {
                        try
                        {
                            sw.WriteLine("  " + i.ToString() + ": " + DrawValue.CleanupDisplayText((DimensionalValue)lstMeasurements.Items[i - 1]));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch { }
        }

        public override void Refresh()
        // Refreshes the control contents
        {
            // Both lists re-read their display formats before the base refresh.
            lstMeasurements.UpdateFormats();
            lstMeasurements.Refresh();
            
            lstData.UpdateFormats();
            lstData.Refresh();

            base.Refresh();
        }

        public override void ResizeSolverControls()
        {
            try
            {
                // Keeps the tabs above the list boxes that share their area. lstData starts at
                // keyPad.Right and fills the remaining width below the tabs.
                tabs.BringToFront();
                keyPad.Top = tabs.Bottom - (keyPad.ItemHeight * lstData.TopIndex);
                lstMeasurements.Bounds = new Rectangle(0, tabs.Bottom, Width, Height - tabs.Height);
                lstData.Bounds = new Rectangle(keyPad.Right, tabs.Bottom, (Width - keyPad.Right), Height - tabs.Height);
            }
            catch { }
        }

        public override void PositionKeypad(object sender, EventArgs e)
        // This method is executed when the index of the item listed in the lstData changes.  
        {
            // Uses the same offset as UpdateTabs, so the keypad follows lstData's scrolling.
            keyPad.Top = tabs.Bottom - (keyPad.ItemHeight * lstData.TopIndex);
        }

        public override void lstData_ClearValues(object sender, EventArgs e)
        {
            // Recomputes after the base clear so the outputs follow the change. This handler is
            // also wired to the measurement list's ClearValue event.
            base.lstData_ClearValues(sender, e);
            UpdateCalculatedValues();
        }

        public override void Recall()
        {
            // On the measurement tab the selected measurement is recalled, and nothing happens
            // when nothing is selected. On the field tab the call goes to the base.
            if (selectedTab == 0)
            {
                // Get selected item
                DimensionalValue val = (DimensionalValue)lstMeasurements.SelectedItem;
                if (val != null)
                {
                    App.RecallValue(val);
                }
            }
            else
            {
                base.Recall();
            }
        }
        #endregion
    }
}

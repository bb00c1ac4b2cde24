using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Valsara.Advantage.Controls;
using Valsara.Advantage.Enums;
using Valsara.Advantage.Forms;

namespace Valsara.Advantage.Solvers
{
	public abstract class SolverBaseControl : Control
	{
		#region Event Declarations
		public event EventHandler ConvertValue;
		#endregion

		#region Variable declarations
		
		// num fields actually labelled and entered on the form
		private int fieldCount;

		// data fields for this solver
		public SolverField[] Fields;
		public SolverField ActiveField;
		public SolverField FixField;
		// list of solver diagrams
		protected string[] SchematicFiles;
		protected int[] SpecifiedFields;
		public Valsara.Advantage.Enums.Solvers SolverType;
		protected DimensionalValueListBox    lstData;
		protected CalcListImagePad           keyPad;
		private static  frmSchematic frmDiagram;
		/// <summary>
		///  turn off "field readonly warnings" when a read-only field is pressed.
		/// </summary>
		public bool ShowReadOnlyWarning = true;

		protected string         dataFilePath = App.ApplicationSettingsPath + @"\SolverData.txt";
		#endregion

		#region Constructors
		public SolverBaseControl()
		{
			this.BackColor = Color.White;
		}
		#endregion

		#region Functions
		protected abstract void UserSetFieldValue(object sender, SolverFieldEventArgs e);

		protected abstract bool UserFieldValueIsValid(SolverField field, DimensionalValue newVal);

		/// <summary>
		/// initialize and resize array of solver fields, maintaining the existing fields up to the new extraForMembers
		/// </summary>
		/// <param name="fc"></param>
		/// <param name="extraForMembers"></param>
		protected void InitFields(int fc, int extraForMembers)
		{
			var newFields = new SolverField[extraForMembers];

			for(int n = 0; n < Fields.Length; n++)
			{
				newFields[n] = Fields[n];
				if (n >= newFields.Length-1)  break;
			}

			fieldCount = fc;
			Fields = newFields;
		}

		/// <summary>
		/// initialize the arrays of solver fields
		/// </summary>
		/// <param name="fc"></param>
		protected void InitFields(int fc)
		{
			this.fieldCount = fc;
			this.Fields     = new SolverField[fc];
		}
		/// <summary>
		/// setup a solver field i at index fieldIndex
		/// </summary>
		/// <param name="fieldIndex"></param>
		/// <param name="name"></param>
		/// <param name="symbol"></param>
		/// <param name="requiredQuantityType"></param>
		/// <param name="readOnly"></param>
		protected void InitField(int fieldIndex, string name, string symbol, QuantityType requiredQuantityType, bool readOnly)
		{
		    var solverField = new SolverField(fieldIndex, name, symbol, requiredQuantityType, readOnly);
			solverField.ValueSet += UserSetFieldValue;
			solverField.SolverIndex = fieldIndex;
			this.Fields[fieldIndex] = solverField;
		}

		protected void InitField(int fieldIndex, string name, string symbol, QuantityType requiredQuantityType, bool readOnly, bool isLabel)
		{
			var solverField = new SolverField(fieldIndex, name, symbol, requiredQuantityType, readOnly);
			solverField.ValueSet += UserSetFieldValue;
			solverField.SolverIndex = fieldIndex;
			solverField.ThisIsALabel = isLabel;
			this.Fields[fieldIndex] = solverField;
		}

		/// <summary>
		/// rebuild the keypad list for a new number of members and realign the readout list
		/// </summary>
		/// <param name="memberCnt"></param>
		protected void UpdateListKeyPad(int memberCnt)
		{
			keyPad.Dispose();
		    this.keyPad = new CalcListImagePad(this,keyPad.listImageName, memberCnt);
			keyPad.ListItemPressed +=new Valsara.Advantage.Controls.ListImagePadEventHandler(keyPad_ListItemPressed);
			keyPad.Location = new Point(0, 0);
		    lstData.Bounds  = new Rectangle(keyPad.Right, 0, 240 - keyPad.Width, Height);
			keyPad.Top = 0-keyPad.ItemHeight*lstData.TopIndex;
			Invalidate();
		}

		/// <summary>
		/// call this in solver constructors to initilze keypad, readout and add event hooks
		/// </summary>
		protected void InitControls()
		{
			string listImageName = Names.GetBareName(SolverType);
			// Each solver type saves to its own file, named after the solver type.
			dataFilePath = App.ApplicationSettingsPath + @"\" + listImageName + ".txt";
			switch (SolverType)
			{
				case Valsara.Advantage.Enums.Solvers.EstimatorRoll:
				case Valsara.Advantage.Enums.Solvers.EstimatorTrim:
				case Valsara.Advantage.Enums.Solvers.EstimatorStuds:
				case Valsara.Advantage.Enums.Solvers.EstimatorGeneralLength:
				case Valsara.Advantage.Enums.Solvers.EstimatorWallPaper:
				case Valsara.Advantage.Enums.Solvers.EstimatorDrywall:
				case Valsara.Advantage.Enums.Solvers.EstimatorPlywood:
				case Valsara.Advantage.Enums.Solvers.EstimatorGeneralLengthWidth:
				case Valsara.Advantage.Enums.Solvers.EstimatorPrimer:
				case Valsara.Advantage.Enums.Solvers.EstimatorPaint:
				case Valsara.Advantage.Enums.Solvers.EstimatorStain:
				case Valsara.Advantage.Enums.Solvers.EstimatorGeneralArea:
				case Valsara.Advantage.Enums.Solvers.EstimatorConcrete:
				case Valsara.Advantage.Enums.Solvers.EstimatorRock:
				case Valsara.Advantage.Enums.Solvers.EstimatorMulch:
				case Valsara.Advantage.Enums.Solvers.EstimatorGeneralVolume:
				case Valsara.Advantage.Enums.Solvers.EstimatorBricks:
				case Valsara.Advantage.Enums.Solvers.EstimatorBlocks:
				case Valsara.Advantage.Enums.Solvers.EstimatorCarpet:
				case Valsara.Advantage.Enums.Solvers.EstimatorTile:
					// Estimator solvers build their keypad from the field list, and all other
					// solvers build it from the image name alone.
					this.keyPad = new CalcListImagePad(this, listImageName, Fields);
					break;
				default:
                    this.keyPad = new CalcListImagePad(this, listImageName);
					break;
			}
			keyPad.ListItemPressed +=new Valsara.Advantage.Controls.ListImagePadEventHandler(keyPad_ListItemPressed);
			keyPad.Location = new Point(0, 0);

		    this.lstData = new Valsara.Advantage.Controls.DimensionalValueListBox();
			lstData.AllowAutoPaste   = false;
			lstData.RemoveOnClear    = false;
			lstData.ConvertValue    += lstData_ConvertValue;
			lstData.PasteValue      += lstData_PasteValue;
			lstData.RecallUnits     += lstData_RecallUnits;
			lstData.ClearAllValues  += lstData_ClearAllValues;
			lstData.ClearValue      += lstData_ClearValues;

		    this.Controls.Add(lstData);
			lstData.BackColor  = Color.White;
			lstData.NumberedList = false;
			lstData.Click += FieldValue_Click;
			lstData.Visible = true;
			lstData.ScrollChanged += PositionKeypad;
			lstData.IntegralHeight = false;
			lstData.Bounds = new Rectangle(keyPad.Right, 0, 240 - keyPad.Width, Height);

			// add the fields to the dislay list
			for (int n = 0; n < Fields.Length; n++)
			{
				// Every field starts at zero with no unit. ReadValues runs last, so saved values
				// override these defaults.
				var v = new DimensionalValue(0.0, null, false);
				Fields[n].DimensionalValue = v;
				lstData.Items.Add(v);
				
				// the first one is the one the user wants to edit by default
				if ((n == 0) && (ActiveField == null))
				{
					lstData.SelectedIndex = n;
					ActiveField           = Fields[n];
				}
			}
			// load saved values for this solver type from file
			ReadValues();
		}
		protected override void OnResize(EventArgs e)
		{
			// The list and keypad are laid out again before the base control raises Resize.
			ResizeSolverControls();
			base.OnResize (e);
		}
		public string Name { get { return Valsara.Advantage.Enums.Names.GetName(this.SolverType); } }

		protected void FieldValue_Click(object sender, EventArgs e)
		{
			App.KeyClick();
			if ((lstData.SelectedIndex > -1) && (lstData.SelectedIndex < lstData.Items.Count))
			{
				ActiveField = Fields[lstData.SelectedIndex];
			}
		}

		/// <summary>
		/// select the pressed field and recall, set or reject the displayed value for it
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void keyPad_ListItemPressed(object sender, Valsara.Advantage.Controls.ListImagePadEventArgs e)
		{
			// Label rows are not data fields, so pressing one changes neither the selection nor
			// the active field.
			if (Fields[e.SelectedListItem].ThisIsALabel) return;

			App.MainDisplay.XValue.Editable = false;
			if (FixField != null)
			{
				// The fixed field's value is set again before any other field is changed, so it is
				// held as a constant for the solve that follows.
				FixField.SetFieldValue(FixField.DimensionalValue);
			}
			// An index outside the list clears the selection and leaves no active field, so the
			// steps below are skipped.
			try
			{
				lstData.SelectedIndex = e.SelectedListItem;
				ActiveField = Fields[e.SelectedListItem];
			}
			catch
			{
				lstData.SelectedIndex = -1;
				ActiveField = null;
			}
			if (ActiveField != null)
			{
				// With recall pending, pressing a field copies its value to the display instead of
				// setting it.
				if (App.recallPressed)
				{
					Recall();
				}
				else
				{
					if (ActiveField.ReadOnly)
					{
                        if (this.ShowReadOnlyWarning)
                            MessageBox.Show("'" + ActiveField.Name + "' cannot be specified.", "Read-only Field", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{						
						// The displayed value must match the field's quantity type, then pass the
						// solver's own checks, before it is stored.
						if (App.ValidateQuantityType(App.MainDisplay.XValue, ActiveField.RequiredQuantityType))
						{
							if (UserFieldValueIsValid(ActiveField, App.MainDisplay.XValue))
							{
								ActiveField.SetFieldValue(App.MainDisplay.XValue);
								App.MainDisplay.XValue.Editable = false;
								App.MainDisplay.InvalidateRegion(CalcImageDisplayRegions.XValue);
								App.MainDisplay.InvalidateRegion(CalcImageDisplayRegions.UnitType);
							}
						}
					}
				}
			}
			// Listeners are raised on every press, including rejected or read-only presses.
			OnListItemPressed(new EventArgs());
		}

		public event EventHandler ListItemPressed;
		protected virtual void OnListItemPressed(EventArgs e)
		{
			if (ListItemPressed != null)
			{
				ListItemPressed(this, e);
			}
		}

		protected void PushSpecifiedField(int newIndex)
		{
			for(int n = SpecifiedFields.Length - 1; n > 0; n--)
			{
				// -1 marks an empty slot
				if(SpecifiedFields[n] >= 0) Fields[SpecifiedFields[n]].UserSet = false;
				SpecifiedFields[n] = SpecifiedFields[n-1];
			}
			SpecifiedFields[0] = newIndex;
		}

		protected void RemoveSpecifiedField(int removeIndex)
		{
			for(int n = 0; n < SpecifiedFields.Length; n++)
			{
				if(SpecifiedFields[n] == removeIndex)
				{
					Fields[SpecifiedFields[n]].UserSet = false;
					for(int m = n; m < SpecifiedFields.Length-1; m++)
					{
						SpecifiedFields[m] = SpecifiedFields[m+1];
					}
					// Entries after the removed one move up one slot, so the order of the
					// remaining specified fields is kept and -1 fills the last slot.
					SpecifiedFields[SpecifiedFields.Length-1] = -1;
					break;
				}
			}
		}

		/// <summary>
		/// User has attempted to set a value that replaces the specified field at the given position
		/// check if that field is already set and if it is this will be replaced/over written
		/// prompt user to confirm or cancel this action
		/// </summary>
		/// <param name="newField"></param>
		/// <param name="removeField"></param>
		/// <param name="specifiedFieldsPosition"></param>
		/// <returns></returns>

		protected bool CheckForAndRemoveSpecifiedField(SolverField newField, SolverField removeField, int specifiedFieldsPosition)
		{
			// Only the slot at the given position is checked. It returns false only when the user
			// declines. The freed slot is filled by shifting later entries left, and -1 marks the
			// empty end.
			if(SpecifiedFields[specifiedFieldsPosition] == removeField.SolverIndex)
			{
				if (MessageBox.Show("Setting '" + newField.Name + "' will clear the setting for '" + removeField.Name + "'.\n\r\n\rWould you like to continue?", "Verify Field Set", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return false;
				Fields[SpecifiedFields[specifiedFieldsPosition]].UserSet = false;
				for(int n = specifiedFieldsPosition; n < SpecifiedFields.Length-1; n++)
				{
					SpecifiedFields[n] = SpecifiedFields[n+1];
				}
				SpecifiedFields[SpecifiedFields.Length-1] = -1;
				return true;
			}
			return true;
		}

		protected enum CheckOperator{ GT, GE, LT, LE}
		protected string CheckOperatorText(CheckOperator checkOperator)
		{
			switch(checkOperator)
			{
				case CheckOperator.GT: return  " greater than ";
				case CheckOperator.GE: return  " greater than or equal to ";
				case CheckOperator.LT: return  " less than " ;
				case CheckOperator.LE: return  " less than or equal to ";
			}
			// Reached only for an operator value outside the four defined ones.
			return "[error]";
		}

		/// <summary>
		/// check whether a user set field value attempt passed this field bounds test
		/// </summary>
		/// <param name="field"></param>
		/// <param name="newVal"></param>
		/// <param name="boundVal"></param>
		/// <param name="checkOperator"></param>
		/// <returns></returns>
		protected  bool ValidateFieldBound(SolverField field, DimensionalValue newVal, double boundVal, CheckOperator checkOperator)
		{
			// Bounds are compared against the SI value, so boundVal must be in SI units. The
			// message shows the raw bound number, not a converted one.
			bool result = true;
			switch(checkOperator)
			{
				case CheckOperator.GT:
					result = (newVal.SIValue > boundVal);
					break;
				case CheckOperator.GE: 
					result = (newVal.SIValue >= boundVal);
					break;
				case CheckOperator.LT: 
					result = (newVal.SIValue < boundVal);
					break;
				case CheckOperator.LE: 
					result = (newVal.SIValue <= boundVal);
					break;
			}
			if (!result)
				MessageBox.Show("'" + field.Name + "' must be " + CheckOperatorText(checkOperator) + boundVal +".", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return result;
		}

		/// <summary>
		/// check whether a user set field value attempt passed this field bounds test
		/// </summary>
		/// <param name="field"></param>
		/// <param name="newVal"></param>
		/// <param name="boundVal"></param>
		/// <param name="boundValText"></param>
		/// <param name="checkOperator"></param>
		/// <returns></returns>
		
		protected bool ValidateFieldBound(SolverField field, DimensionalValue newVal, double boundVal, String boundValText, CheckOperator checkOperator)
		{
			bool result = true;
			switch(checkOperator)
			{
				case CheckOperator.GT:
					result = (newVal.SIValue > boundVal);
					break;
				case CheckOperator.GE: 
					result = (newVal.SIValue >= boundVal);
					break;
				case CheckOperator.LT: 
					result = (newVal.SIValue < boundVal);
					break;
				case CheckOperator.LE: 
					result = (newVal.SIValue <= boundVal);
					break;
			}
			if (!result)
				MessageBox.Show("'" + field.Name + "' must be " + CheckOperatorText(checkOperator) + boundValText + ".", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return result;
		}

		/// <summary>
		/// When user selects a specified value which overrides a clashing existing specified value, call this 
		/// Checking for and potentially resetting the previously specified value which is now incompatible
		/// </summary>
		/// <param name="settingField"></param>
		/// <param name="incompatibleField"></param>
		/// <returns></returns>		

		protected bool PromptToClearIncompatibleField(SolverField settingField, SolverField incompatibleField)
		{
			DialogResult result = MessageBox.Show("The specified value for '" + settingField.Name +
				"' is incompatible with the previous setting for '" + incompatibleField.Name +
				"'.\n\r\n\rWould you like to clear the value for '" + incompatibleField.Name + "'?", "Incompatible Value",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result == DialogResult.No)  return false;
			RemoveSpecifiedField(incompatibleField.SolverIndex);
			return true;
		}

		/// <summary>
		/// forces a rewrite of whole Values array in DimensionalValueListBox
		/// </summary>
		public void UpdateFormats()
		{
			lstData.UpdateFormats();
			lstData.Refresh();
		}
		/// <summary>
		/// generic recall of active values in Solver
		/// </summary>
		public virtual void Recall()
		{
			if (ActiveField != null)
			{
				DimensionalValue val = ActiveField.DimensionalValue;
                if (val != null)
                {
                    App.RecallValue(val);
                }
			}
		}

		public override void Refresh()
		{
			UpdateFormats();
			base.Refresh();
		}
		/// <summary>
		/// toggle fixing the active field's value as a constant to use in solver
		/// </summary>
		public void Fix()
		{
			// Toggles the fix: pressing it on the fixed field releases it, and pressing it on
			// another field moves the fix there. Only one field is fixed at a time.
			if (ActiveField != null && ActiveField.ThisIsALabel) return;
			if (ActiveField != null)
			{
				if (ActiveField.ReadOnly)
				{
					MessageBox.Show("'" + ActiveField.Name + "' cannot be fixed.", "Read-only Field", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					if (ActiveField.DimensionalValue != null)
					{
						if (FixField != ActiveField)
						{
							if (FixField != null)
							{
								// The old fixed field is toggled first so that it is released.
								FixField.FixFieldValue();
							}
							FixField = ActiveField;
							FixField.FixFieldValue();
						}
						else
						{
							FixField.FixFieldValue();
							FixField = null;
						}
					}
				}
			}
		}
		/// <summary>
		/// have a look at the associated diagram of a problem. Diagram and details will be contextual based on solver type
		/// </summary>
		public void Diagram()
		{
			// One diagram form is shared by all solvers because the field is static. Opening it
			// again redraws the same form for this solver.
			if (frmDiagram == null)
			{
				frmDiagram = new frmSchematic(Name, SchematicFiles);
				frmDiagram.Disposed += DiagramForm_Disposed;
				frmDiagram.Show();
			}
			else
			{
				frmDiagram.ResetDiagram(Name, SchematicFiles);
				frmDiagram.Visible = true;
			}
		}

		private void DiagramForm_Disposed(object sender, EventArgs e)
		{
			// The next Diagram call creates a new form once the old one is disposed.
			frmDiagram = null;
		}

		/// <summary>
		/// removes the current fields value from solver
		/// </summary>
		public virtual void ClearItem()
		{
			if (lstData.SelectedItem != null)
			{
				int n = lstData.SelectedIndex;
				if (n < 0)
				{
					return;
				}
				try
				{
					// Any specified slot holding this index is freed with -1. The catch covers
					// solvers without a SpecifiedFields array.
					for(int o = 0; o < SpecifiedFields.Length; o++)
					{
						if(SpecifiedFields[o] == n)
						{
							SpecifiedFields[o] = -1;
						}
					}
				}
				catch
				{}
				var field = Fields[n];
				if ((field.DimensionalValue != null)&&(field.DimensionalValue.UnitDefinition != null))
				{
					// The unit is remembered before the value is replaced, so SaveValues can still
					// write it as LastUnitsUsed.
					field.LastUnitDefinition = field.DimensionalValue.UnitDefinition;
				}
				// The item is replaced at the same position, so list index n still matches
				// Fields[n].
				lstData.Items.Remove(lstData.SelectedItem);
				var newDimVal           = new DimensionalValue(0.0, null, false);
				field.DimensionalValue = newDimVal;
				lstData.Items.Insert(n, newDimVal);
				lstData.SelectedIndex = n;

				field.UserSet = false;
				field.UserFix = false;
			}
		}

		/// <summary>
		/// Removes all fields from the solver
		/// </summary>
		public virtual void Clear()
		{
			bool proceed = true;
			if (App.Settings.ConfirmClears)
			{
				// Button index 1 is "Cancel". Any other result clears.
				int n = App.QuestionDialog("Select clear action.", "Confirm Clear", 0, 1, new string[] {"Clear All", "Cancel"});
				if (n == 1)
				{
					proceed = false;
				}
			}
			if (proceed)
			{
				try
				{
					for(int n = 0; n < SpecifiedFields.Length; n++)
					{
						SpecifiedFields[n] = -1;
					}
				}
				catch
				{}
				FixField = null;
				// The list is rebuilt in Fields order, so the list and field indices stay aligned.
				lstData.Items.Clear();
				for (int n = 0; n < Fields.Length; n++)
				{
					DimensionalValue v = new DimensionalValue(0.0, null, false);
					lstData.Items.Add(v);

					var field = Fields[n];

					if ((field.DimensionalValue != null)&&(field.DimensionalValue.UnitDefinition != null))
					{
						field.LastUnitDefinition = field.DimensionalValue.UnitDefinition;
					}
					field.DimensionalValue = v;
				
					field.UserSet = false;
					field.UserFix = false;
				}
				ResizeSolverControls();
			}
		}

		/// <summary>
		/// When window resizes, resize readout listview and realign the keypad
		/// if you want to resize these things programmatically, call this
		/// </summary>
		public virtual void ResizeSolverControls()
		{
			lstData.Bounds = new Rectangle(keyPad.Right, 0, Width-keyPad.Width, Height);
			// The keypad scrolls with the list by negative offset. With ItemHeight 30 and TopIndex
			// 2, Top is -60, so the keypad row shown at the top matches the top list row.
			keyPad.Top = 0-keyPad.ItemHeight*lstData.TopIndex;
		}

		/// <summary>
		/// resets every field not set by the user to the default '0' state
		/// </summary>

		protected void ClearUnspecifiedFields()
		{
		    for(int n = 0; n < Fields.Length; n++)
			{
				SolverField field = Fields[n];
				if (field.UserSet) continue;
				var newVal = new DimensionalValue(0.0, null, false);
				if ((field.DimensionalValue != null)&&(field.DimensionalValue.UnitDefinition != null))
				{
					field.LastUnitDefinition = field.DimensionalValue.UnitDefinition;
				}
				field.DimensionalValue = newVal;
				// This relies on lstData item n belonging to Fields[n].
				lstData.Items.RemoveAt(n);
				lstData.Items.Insert(n, newVal);
			}
		}

		/// <summary>
		/// Marks user set fields as no longer set when they have lost their value
		/// </summary>
		protected void UpdateUserSetValues()
		{
			for(int n = 0; n < Fields.Length; n++)
			{
				SolverField field = Fields[n];
				if (field.UserSet)
				{
					bool userSet = false;
					// A user-set field whose value has no unit counts as cleared and loses its
					// UserSet flag.
					if ((field.DimensionalValue != null)&&(field.DimensionalValue.UnitDefinition != null))
					{
						userSet = true;
					}
					field.UserSet = userSet;
				}
			}
		}

		/// <summary>
		/// load last session saved fields values from the solver's data file in the settings folder
		/// </summary>
		public virtual void ReadValues()
		{
			if (!File.Exists(dataFilePath)) return;
            var sr = new StreamReader(dataFilePath);

			// Reads at most one line per field. A read or parse failure stops the whole load, so
			// the fields after a bad line keep their cleared state.
			for(int n=0;n<=Fields.GetUpperBound(0);n++)
			{
				try
				{
					string data = sr.ReadLine();
					if(data == null) break;
				    // When the configured separator does not occur in the line, Split returns one
				    // element, and the line is split again on commas.
				    var vals = data.Split(App.DataSeperator.ToCharArray());
					if(vals.Length == 1)
					{
						vals = data.Split(',');
					}
					// Value records have at least five parts: index, name, quantity type, unit
					// symbol and SI value. Shorter lines are only checked for the LastUnitsUsed
					// form.
					if (vals.GetUpperBound(0) >= 4)
					{
						string quantityType = vals[2];
						// Values of quantity type "Other" are skipped and never restored.
						if (quantityType != "Other")
						{
							try
							{
								int index = Convert.ToInt32(vals[0]);
								// A record with exactly five parts uses a one-based index, so
								// "3,..." loads into Fields[2]. Records with seven parts are
								// zero-based, as SaveValues writes them.
								if (vals.Length == 5)
								{
									// old file format, upgrade
									index -= 1;
								}
								string unitSymbol = vals[3];
								double siVal = Convert.ToDouble(vals[4]);
								// Parts 5 and 6 hold the fraction denominator and the decimal
								// display flag written by SaveValues.
								if (vals.Length > 5)
								{
									Fields[index].SetFieldValue(new DimensionalValue(siVal, App.QuantityTypes[quantityType].UnitDefinitions[unitSymbol], false, Convert.ToInt32(vals[5]), Convert.ToBoolean(vals[6])));
								}
								else
								{
									Fields[index].SetFieldValue(new DimensionalValue(siVal, App.QuantityTypes[quantityType].UnitDefinitions[unitSymbol], false));
									// Five-part records carry no display settings, so the value is
									// set again for its current unit.
									Fields[index].DimensionalValue.SetValueForCurrentUnits(siVal, true);
								}
							}
							catch
							{
								// An unknown quantity type or unit symbol, or a bad number, ends
								// the load here.
								break;
							}

						}
					}
					else
					{
						try
						{
							int index = Convert.ToInt32(vals[0]);
							// For "2|Name|LastUnitsUsed|..." parts 1 to 3 would be "Name",
							// "LastUnitsUsed" and the quantity type, which does not match this
							// check. It matches only lines split into index, "LastUnitsUsed",
							// quantity type and unit, which is the form SaveValues writes.
							if (vals[1] == "LastUnitsUsed")
							{
								Fields[index].LastUnitDefinition = App.QuantityTypes[vals[2]].UnitDefinitions[vals[3]];
							}
						}
						catch
						{
						}
					}
				}
				catch
				{
					break;
				}
			}
			sr.Close();
		}

		/// <summary>
		/// save last session open field values to the solver's data file in the settings folder
		/// </summary>
		public virtual void SaveValues()
		{
			// The file is deleted and rewritten in full, so fields not written below lose any
			// earlier saved state.
			if (File.Exists(dataFilePath))
			{
				File.Delete(dataFilePath);
			}
            var sw = new StreamWriter(dataFilePath);
			for(int n=0;n<=Fields.GetUpperBound(0);n++)
			{
				// A positive fieldCount limits saving to the fields laid out on the form. With
				// zero, every entry of Fields is saved.
				if ((fieldCount > 0)&&(n >= fieldCount))
				{
					break;
				}
				try
				{
                    DimensionalValue field = Fields[n].DimensionalValue;
                    if (Fields[n].UserSet)
					{
						if ((field != null)&&(field.UnitDefinition != null))
						{
							// Editing is ended before the value is written, so the saved SI value
							// is the committed one.
							if (field.Editable)
							{
								field.Editable = false;
							}
							// Record order is index, name, quantity type, unit symbol, SI value,
							// fraction denominator, decimal flag. ReadValues expects this order.
							sw.WriteLine(n + App.DataSeperator + Fields[n].Name + App.DataSeperator + field.UnitDefinition.QuantityType.Name +
								App.DataSeperator + field.UnitDefinition.Symbol + App.DataSeperator + field.SIValue +
								App.DataSeperator + field.fractionDenominator + App.DataSeperator + field.DisplayAsDecimal);
						}
					}
					else
					{
						try
						{
							// A field with no unit throws here, and the catch below falls back to
							// the last unit the field used.
							sw.WriteLine(n + App.DataSeperator + "LastUnitsUsed" + App.DataSeperator +
								field.UnitDefinition.QuantityType.Name + App.DataSeperator + field.UnitDefinition.Symbol);
						}
						catch
						{
							try
							{
								// A field with no current unit and no remembered unit writes no
								// line at all.
								if (Fields[n].LastUnitDefinition != null)
								{
									sw.WriteLine(n + App.DataSeperator + "LastUnitsUsed" + App.DataSeperator +
										Fields[n].LastUnitDefinition.QuantityType.Name + App.DataSeperator + Fields[n].LastUnitDefinition.Symbol);
								}
							}
							catch
							{}
						}
					}
				}
				catch
				{
				}
			}
			sw.Close();
		}
			
		/// <summary>
		/// keep the keypad list lined up with the scroll position of the readout list
		/// </summary>

		public virtual void PositionKeypad(object sender, EventArgs e)
		{
			keyPad.Top = 0-keyPad.ItemHeight*lstData.TopIndex;
		}

		#region events
        public void lstData_ConvertValue(object sender, EventArgs e)
		{
			if (ConvertValue != null)
			{
				ConvertValue(sender, e);
			}
		}
		private void lstData_PasteValue(object sender, EventArgs e)
		{
		    // If the clipboard has no SerializableDimensionalValue, dv keeps its default contents.
		    var dv = new DimensionalValue();
			try
			{
				IDataObject clip = Clipboard.GetDataObject();
				if (clip.GetDataPresent("SerializableDimensionalValue"))
				{
					SerializableDimensionalValue sVal = (SerializableDimensionalValue)clip.GetData("SerializableDimensionalValue");
					dv.CopyValues(sVal);
				}
			}
			catch
			{
			}
			// The fixed field's value is set again before the pasted value is applied, as on a
			// keypad press.
			if (FixField != null)
			{
				FixField.SetFieldValue(FixField.DimensionalValue);
			}
			if (ActiveField.ReadOnly)
			{
                MessageBox.Show("'" + ActiveField.Name + "' cannot be specified.", "Read-only Field", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				// A paste is accepted only when the units' quantity type equals the field's
				// required type, and it must also pass the solver's checks.
				if (ActiveField.RequiredQuantityType == dv.UnitDefinition.QuantityType)
				{
					if (UserFieldValueIsValid(ActiveField, dv))
					{
						ActiveField.SetFieldValue(dv);
						dv.Editable = false;
					}
				}
				else
				{
					MessageBox.Show("Incompatible units");
				}
			}
			OnListItemPressed(new EventArgs());
		}

		
		private void lstData_RecallUnits(object sender, EventArgs e)
		{
			try
			{
				// Recalls the default unit for the active field's quantity type. Any failure,
				// including no active field, is ignored.
				App.RecallUnits(App.Settings.GetDefaultUnit(ActiveField.RequiredQuantityType));
			}
			catch
			{
			}
		}

		/// <summary>
		/// After a single value is cleared, user-set flags are updated to match the values that
		/// remain.
		/// </summary>
		public virtual void lstData_ClearValues(object sender, EventArgs e)
		{
			UpdateUserSetValues();
		}

		public void lstData_ClearAllValues(object sender, EventArgs e)
		{
			Clear();
		}

		#endregion

		/// <summary>
		/// returns whether the field has no value, clearing its set and fix flags if so
		/// </summary>
		/// <param name="sf"></param>
		/// <returns></returns>
		protected bool IsFieldDVNull(SolverField sf)
		{
			bool isNull = true;
			// A value without a unit counts as empty, the same rule UpdateUserSetValues uses.
			if ((sf.DimensionalValue != null)&&(sf.DimensionalValue.UnitDefinition != null))
			{
				isNull = false;
			}
			if (isNull)
			{
				// clear properties UserFix and UserSet
				sf.UserFix = false;
				sf.UserSet = false;
			}
			return isNull;
		}
		#endregion
	}
}

/*
 * Shows one controller program variable as a two-column list row: the description in the first
 * column and the current value in the second. The constructors resolve the variable through the
 * shared DravevioController and read the user's grants once. For editable booleans they create a
 * checkbox, and for numeric values they create a reset button; both start hidden and are placed by
 * the owning list. Activate and Deactivate attach and detach the operating-mode and value-change
 * handlers. Those handlers always run UpdateEditMode, which decides editability and the row image,
 * before UpdateValue, which renders the value cell.
 */
namespace TpsViewSYMERIA
{
	using System;
	using System.Globalization;
	using System.Diagnostics.CodeAnalysis;
	using System.Security;
	using System.Globalization;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Text;
    using System.Resources;
	using DRAVEVIO.Robotics;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
	using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
	using DRAVEVIO.Robotics.Controllers.EventLogDomain;
	using DRAVEVIO.Robotics.ScreenMaker.Windows.Forms;
	using DRAVEVIO.Robotics.Helper;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Taf;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;

	internal class VariableListViewItem : DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem, DRAVEVIO.Robotics.Tps.Taf.ITpsViewActivation
	{
		// Fields
		private RapidData _rpdVariable;
		/// <summary>
		/// Holds the row's configuration: description, path, editability, minimum user level,
		/// auto-mode permission and reset settings.
		/// </summary>
		private readonly StationVariable _theVariable;
		/// <summary>
		/// Stays null for the description-only constructor, so those rows never subscribe to
		/// operating-mode changes in Activate.
		/// </summary>
		private DravevioController _dravevioCtrl;
		private bool _bHasButton;
		/// <summary>
		/// Decides whether the checkbox or the localized true/false text is shown; it is set only
		/// by UpdateEditMode.
		/// </summary>
		private bool _bIsEditable;
		private bool _bIsBoolean;

		/// <summary>
		/// These grant values are computed once in the constructor, so changes to the user's rights
		/// afterwards do not reach this row.
		/// </summary>
		private readonly bool _bUAS_WriteVariables;
		private readonly bool _bUAS_ResetVariables;
		/// <summary>
		/// Zero when there is no write grant or the level string cannot be parsed; compared against
		/// the variable's MinUserLevel.
		/// </summary>
		private readonly int _iUAS_WriteUserlevel;

		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnReset;

		private DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox _chkCheckBox;
		/// <summary>
		/// Remembers the visibility the list asked for, so UpdateValue and ShowValue can restore it
		/// when the row becomes editable again.
		/// </summary>
		private bool _bCheckBoxVisible;

		/// <summary>
		/// True only when the resolved symbol type is VariableOrPersistent; it is exposed as
		/// IsVariable.
		/// </summary>
		private bool _bIsTrueVariable;

		// Events
		public event EventHandler Click;
		public event EventHandler EditModeChanged;
		/// <summary>
		/// Raised on a mode change only by rows that host a checkbox or a reset button, so the list
		/// can rework the embedded controls.
		/// </summary>
		public event EventHandler ControlUpdateRequired;

		///////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void OnControlUpdateRequired(EventArgs e)
		{
			// Exceptions from listeners are logged here and not propagated, so a failing
			// subscriber cannot break the mode-change handling that raised this.
			try
			{
				if (this.ControlUpdateRequired != null)
				{
					this.ControlUpdateRequired(this, e);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "OnControlUpdateRequired", ex);
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		private VariableListViewItem()
		{
			try
			{
				// Shared defaults for every public constructor; the readonly grant fields must be
				// assigned in a constructor, which is why they start here and are reassigned in
				// the full constructor.
				_bHasButton = false;
				_bIsEditable = false;
				_bIsBoolean = false;

				_bUAS_WriteVariables = false;
				_bUAS_ResetVariables = false;
				_iUAS_WriteUserlevel = 0;

				_bIsTrueVariable = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "VariableListViewItem", ex);
				throw;
			}
		}

		public VariableListViewItem(string description) : this()
		{
			try
			{
				// A label-only row: the empty path means no controller lookup, and _rpdVariable
				// stays null, so the value cell stays blank and the row never reacts to clicks.
				Text = description;
				SubItems.Add("");

				_theVariable = new StationVariable(description, RapidVariablePath.Empty);
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "VariableListViewItem", ex);
				throw;
			}
		}

		/// <summary>
		/// Read-only display: no grants are checked and no controls are created, so _bIsEditable
		/// stays false and booleans always render as text.
		/// </summary>
		public VariableListViewItem(string description, RapidVariablePath path) : this()
		{
			try
			{
				_theVariable = new StationVariable(description, path);

				Text = _theVariable.Description;
				SubItems.Add(string.Empty);

				if (!path.Equals(RapidVariablePath.Empty))
				{
					_dravevioCtrl = DravevioController.GetInstance();

					_rpdVariable = (RapidData) _dravevioCtrl.GetRapidData(_theVariable.VariablePath);

					if (_rpdVariable != null)
					{
						_bIsTrueVariable = _rpdVariable.Type == SymbolTypes.VariableOrPersistent;

						// Bool, Num, Dnum and String are supported; any other RAPID type is
						// released and logged, and the row keeps an empty value cell.
						if (_rpdVariable.Value is Bool)
						{
							_bIsBoolean = true;
						}
						else if (!(_rpdVariable.Value is Num) && !(_rpdVariable.Value is Dnum) && !(_rpdVariable.Value is DRAVEVIO.Robotics.Controllers.RapidDomain.String))
						{
							_rpdVariable.Dispose();
							_rpdVariable = null;

							ErrLog.WriteToLog(ErrorCategory.Warning,
								 "VariableListViewItem.Constructor",
								 string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_UNSUPPORTED_TYPE"),
								 _theVariable.VariablePath));

							// The early return skips UpdateValue because there is no data left to
							// show.
							return;
						}

						UpdateValue();
					}
					else
					{
						// The path was given but nothing resolved on the controller, so a
						// localized undefined marker fills the value cell.
						SubItems[1].Text = GRM.GetString("TXT_UNDEFINED");

						ErrLog.WriteToLog(ErrorCategory.Warning,
							 "VariableListViewItem.Constructor",
							 string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VAR_NOT_DEFINED"),
							 _theVariable.VariablePath));
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "VariableListViewItem", ex);
				throw;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public VariableListViewItem(StationVariable variable, int buttonWidth, int buttonHeight) : this()
		{
			try
			{
				_theVariable = variable;
				_dravevioCtrl = DravevioController.GetInstance();

				_rpdVariable = (RapidData) _dravevioCtrl.GetRapidData(_theVariable.VariablePath);

				try
				{
					string strUserLevel;
					// WriteVariables also implies ResetVariables, so the second grant is only
					// queried when the first is missing.
					_bUAS_WriteVariables = UserAuthorization.CheckApplicationGrant(ApplicationGrant.WriteVariables, out strUserLevel);
					_bUAS_ResetVariables = _bUAS_WriteVariables ||
						 UserAuthorization.CheckApplicationGrant(ApplicationGrant.ResetVariables);
					// The level string must parse as a byte. For example, "5" gives 5, while "300"
					// or "abc" throws, and the catch below sets 0. In that case a user who holds
					// the write grant can still edit only variables whose MinUserLevel is 0.
					_iUAS_WriteUserlevel = _bUAS_WriteVariables
						 ? Convert.ToByte(strUserLevel, CultureInfo.InvariantCulture) : 0;
				}
				catch
				{
					_iUAS_WriteUserlevel = 0;
				}

				Text = _theVariable.Description;
				SubItems.Add("");

				if (_rpdVariable != null)
				{
					// Is a real RAPID variable instance
					_bIsTrueVariable = _rpdVariable.Type == SymbolTypes.VariableOrPersistent;

					if (_rpdVariable.Value is Bool)
					{
						// Bool variable, add checkbox if it can be edited
						_bIsBoolean = true;
						// The checkbox exists only if all three write conditions hold at
						// construction; UpdateEditMode later just enables or disables it by mode,
						// and never creates it.
						if (_bUAS_WriteVariables && _theVariable.Editable && _theVariable.MinUserLevel <= _iUAS_WriteUserlevel)
						{
							// Created hidden; the owning list decides placement and visibility
							// through CheckBox and CheckBoxVisible.
							_chkCheckBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox();
							_chkCheckBox.Font = TpsFont.Font12b;
							_chkCheckBox.Location = new System.Drawing.Point(202, 129);
							_chkCheckBox.Size = new System.Drawing.Size(32, 32);
							_chkCheckBox.TabIndex = 0;
							_chkCheckBox.Text = "";
							_chkCheckBox.Visible = false;
							_chkCheckBox.CheckStateChanged += new EventHandler(_chkCheckBox_CheckStateChanged);
						}
					}
					else if (_rpdVariable.Value is Num || _rpdVariable.Value is Dnum)
					{
						// Numeric variable, add reset button
						if (_bUAS_ResetVariables && _theVariable.ResetButton)
						{
							_bHasButton = true;
							_btnReset = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
							// The icon is scaled to the size supplied by the caller, so every
							// row's button matches the list layout.
							_btnReset.Image = GRM.ResizeBitMap(buttonWidth, buttonHeight, global::TpsViewSYMERIA.Properties.Resources.menu_up);
							_btnReset.Size = new System.Drawing.Size(buttonWidth, buttonHeight);
							_btnReset.Text = GRM.GetString("TXT_MENU_RESET");
							_btnReset.Visible = false;
							_btnReset.Click += new EventHandler(_btnReset_Click);
						}
					}
					else if (!(_rpdVariable.Value is DRAVEVIO.Robotics.Controllers.RapidDomain.String))
					{
						// Unsupported type
						_rpdVariable.Dispose();
						_rpdVariable = null;

						ErrLog.WriteToLog(ErrorCategory.Warning,
							 "VariableListViewItem.Constructor",
							 string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_UNSUPPORTED_TYPE"),
							 _theVariable.VariablePath));

						// Returning here skips UpdateEditMode and UpdateValue, which would
						// otherwise touch the released data.
						return;
					}

					// UpdateEditMode must run first, because UpdateValue chooses between checkbox
					// and text from _bIsEditable.
					UpdateEditMode();
					UpdateValue();
				}
				else
				{
					SubItems[1].Text = GRM.GetString("TXT_UNDEFINED");

					ErrLog.WriteToLog(ErrorCategory.Warning,
						 "VariableListViewItem.Constructor",
						 string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VAR_NOT_DEFINED"),
						 _theVariable.VariablePath));
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "VariableListViewItem", ex);
				throw;
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		public void UpdateValue()
		{
			try
			{
				// Reads the live value from the controller on every call; a null _rpdVariable
				// leaves the cell as it was.
				if (_rpdVariable != null)
				{
					if (_rpdVariable.Value is Bool)
					{
						bool bValue = (bool) (Bool) _rpdVariable.Value;

						// An editable boolean shows only the checkbox and blanks the text.
						// Otherwise the localized true/false text is shown and any checkbox is
						// hidden.
						if (_bIsEditable && _chkCheckBox != null)
						{
							SubItems[1].Text = string.Empty;
							_chkCheckBox.Checked = bValue;
							_chkCheckBox.Visible = _bCheckBoxVisible;
							_chkCheckBox.Invalidate();
						}
						else
						{
							SubItems[1].Text = GRM.GetString(bValue ? "TXT_CHECKBOX_TRUE" : "TXT_CHECKBOX_FALSE");
							if (_chkCheckBox != null)
							{
								_chkCheckBox.Visible = false;
							}
						}
					}
					else
					{
						// Surrounding quote characters are stripped so strings display bare: the
						// controller text "abc" in quotes becomes abc. Numbers are shown as the
						// controller formats them.
						SubItems[1].Text = _rpdVariable.Value.ToString().Trim('\"');
					}

					// The row can exist before it is added to a list, so the repaint is skipped
					// while ListView is null.
					if (ListView != null)
					{
						ListView.Invalidate();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpdateValue", ex);
				throw;
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		private void UpdateEditMode()
		{
			try
			{
				// Label-only and unresolved rows have nothing to evaluate.
				if (_dravevioCtrl == null || _rpdVariable == null)
				{
					return;
				}

				// Modification of value is allowed in mode Auto, T1 and T2
				ControllerOperatingMode opMode = _dravevioCtrl.CtrlOpMode;
				// In any other operating mode the method returns at once, leaving editability, the
				// row image, control states and the event exactly as they were.
				switch (opMode)
				{
					case ControllerOperatingMode.Auto:
					case ControllerOperatingMode.ManualReducedSpeed:
					case ControllerOperatingMode.ManualFullSpeed:
						break;
					default:
						return;
				}

				// The previous state is captured so EditModeChanged fires only on a real
				// transition.
				bool bOldEditable = IsEditable;

				// Not editable if any one test fails: no write grant, not configured as editable,
				// user level too low, Auto mode when the variable forbids Auto changes, or an
				// InputOutput symbol. For example, with ChangeInAutoMode false, a row editable in
				// ManualReduced turns non-editable on switching to Auto.
				if (!_bUAS_WriteVariables || _rpdVariable == null || !_theVariable.Editable
					 || _theVariable.MinUserLevel > _iUAS_WriteUserlevel || (!_theVariable.ChangeInAutoMode && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto)
					 || _rpdVariable.Type == SymbolTypes.InputOutput)
				{
					// Not editable
					_bIsEditable = false;

					// The image index pairs follow the symbol type: 2 and 3 for
					// VariableOrPersistent, 0 and 1 otherwise, with the higher index of each pair
					// meaning editable.
					if (_rpdVariable != null && _rpdVariable.Type == SymbolTypes.VariableOrPersistent)
					{
						this.ImageIndex = 2;
					}
					else
					{
						this.ImageIndex = 0;
					}

					///////////////////////////////////////////////////////////////////////////

					if (_chkCheckBox != null)
					{
						_chkCheckBox.Enabled = false;
					}
				}
				else
				{
					// Editable
					_bIsEditable = true;

					if (_rpdVariable.Type == SymbolTypes.VariableOrPersistent)
					{
						this.ImageIndex = 3;
					}
					else
					{
						this.ImageIndex = 1;
					}

					///////////////////////////////////////////////////////////////////////////

					if (_chkCheckBox != null)
					{
						_chkCheckBox.Enabled = true;
					}
				}

				// The reset button has its own rule, separate from _bIsEditable. It is enabled
				// whenever the reset grant is held, except in Auto for variables that forbid Auto
				// changes.
				if (_btnReset != null)
				{
					if (_theVariable.ResetButton)
					{
						// Reset in Auto only if changes in Auto are allowed
						if (!_bUAS_ResetVariables || (!_theVariable.ChangeInAutoMode && _dravevioCtrl.CtrlOpMode == ControllerOperatingMode.Auto))
						{
							_btnReset.Enabled = false;
						}
						else
						{
							_btnReset.Enabled = true;
						}

						_btnReset.Invalidate();
					}
				}

				if (ListView != null)
				{
					ListView.Invalidate();
				}

				// Subscribers hear only real flips between editable and read-only, not every mode
				// event.
				if (_bIsEditable != bOldEditable)
				{
					if (this.EditModeChanged != null)
					{
						this.EditModeChanged(this, EventArgs.Empty);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "UpdateEditMode", ex);
				throw;
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		public void ShowValue(string value)
		{
			try
			{
				// Renders a value supplied by the caller without reading the controller. For
				// booleans, only a case-insensitive "TRUE" counts as true, and any other text,
				// including "1", shows as false.
				if (_bIsBoolean)
				{
					bool bValue = value.Equals("TRUE", StringComparison.OrdinalIgnoreCase);

					if (_bIsEditable && _chkCheckBox != null)
					{
						SubItems[1].Text = string.Empty;
						_chkCheckBox.Checked = bValue;
						_chkCheckBox.Visible = _bCheckBoxVisible;
						_chkCheckBox.Invalidate();
					}
					else
					{
						SubItems[1].Text = GRM.GetString(bValue ? "TXT_CHECKBOX_TRUE" : "TXT_CHECKBOX_FALSE");
						if (_chkCheckBox != null)
						{
							_chkCheckBox.Visible = false;
						}
					}
				}
				else
				{
					SubItems[1].Text = value;
				}

				if (ListView != null)
				{
					ListView.Invalidate();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.ReThrowException(this, "ShowValue", ex);
				throw;
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _chkCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			try
			{
				// Writes the checkbox state straight to the controller; the type check guards
				// against the controller symbol no longer holding a Bool.
				if (_rpdVariable != null && _rpdVariable.Value is Bool)
				{
					_rpdVariable.Value = new Bool(_chkCheckBox.Checked);

					if (ListView != null)
					{
						ListView.Invalidate();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "_chkCheckBox_CheckStateChanged", ex);
			}
		}

		private void _btnReset_Click(object sender, EventArgs e)
		{

			// The confirmation needs the owning list's ViewControl as its parent; when the row is
			// not in a VariableListView that has one, the click does nothing.
			if (_rpdVariable != null && ListView != null)
			{
				VariableListView fiesListView = (VariableListView) this.ListView;
				if (fiesListView.ViewControl != null)
				{
					// The dialog is non-blocking: the reset itself happens later in
					// ResetBtn_Dialog_Closed. The prompt shows the row text and the configured
					// reset value.
					GTPUMessageBox.Show(fiesListView.ViewControl,
							new MessageBoxEventHandler(ResetBtn_Dialog_Closed),
							string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_DLG_VARIABLE_RESET"), Text, _theVariable.ResetValue),
							GRM.GetString("TXT_DLG_VARIABLE_RESET_HEADER"),
							MessageBoxIcon.Question,
							MessageBoxButtons.YesNo, 
							null);
				}
			}
		}


		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void ResetBtn_Dialog_Closed(object sender, MessageBoxEventArgs e)
		{
			// Any answer other than Yes leaves the value untouched.
			if (e.DialogResult == DialogResult.Yes)
			{
				try
				{
					if ((_rpdVariable != null))
					{
						// The reset value is wrapped in the variable's own numeric type, Num or
						// Dnum; other types are not written, and only the display is refreshed.
						if (_rpdVariable.Value is Num)
						{
							_rpdVariable.Value = new Num(_theVariable.ResetValue);
						}
						else if (_rpdVariable.Value is Dnum)
						{
							_rpdVariable.Value = new Dnum(_theVariable.ResetValue);
						}
					}

					UpdateValue();
				}
				catch (Exception ex)
				{
					// A failed write is logged with the variable path and also reported to the
					// operator when the list has a ViewControl to host the message.
					ErrLog.WriteToLog(
							ErrorCategory.Internal,
							"VariableListViewItem.ResetBtn_Dialog_Closed",
							string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_VARIABLE"), _theVariable.VariablePath),
							ex);

					if (ListView != null)
					{
						VariableListView fiesListView = (VariableListView) this.ListView;
						if (fiesListView.ViewControl != null)
						{
							ErrLog.ShowErrorMessage(
								fiesListView.ViewControl,
								ErrorCategory.Operation,
								string.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ERR_VARIABLE_RESET"), _theVariable.VariablePath),
								ex);
						}
					}
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void OnClick(EventArgs e)
		{
			try
			{
				// Click is raised only for rows bound to controller data, so label-only and
				// unresolved rows ignore clicks.
				if (_rpdVariable != null && this.Click != null)
				{
					this.Click(this, e);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "OnClick", ex);
			}
		}

		///////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _dravevioCtrl_CrtlOpModeChanged(object sender, OperatingModeChangedEventArgs e)
		{
			try
			{
				// A row that is not in a list ignores the mode change; Activate re-evaluates the
				// state the next time the view is activated.
				if (ListView != null)
				{
					// Controller events arrive off the UI thread. The handler invokes itself on
					// the list's thread with the same arguments and then does its work there.
					if (ListView.InvokeRequired)
					{
						ListView.Invoke(new OperatingModeChangedEventHandler(_dravevioCtrl_CrtlOpModeChanged), new object[2] {sender, e});
					}
					else
					{
						// Mode changes can flip editability, so the edit state is re-evaluated
						// before the value is re-rendered.
						UpdateEditMode();
						UpdateValue();

						if (_chkCheckBox != null || _btnReset != null)
						{
							OnControlUpdateRequired(e);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "_dravevioCtrl_CrtlOpModeChanged", ex);
			}
		}

		/////////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void _rpdVariable_ValueChanged(object sender, DataValueChangedEventArgs e)
		{
			try
			{
				// Same marshalling pattern as the mode handler; the new value is read again from
				// the controller instead of being taken from the event arguments.
				if (ListView != null)
				{
					if (ListView.InvokeRequired)
					{
						ListView.Invoke(new DataValueChangedEventHandler(_rpdVariable_ValueChanged), new object[2] {sender, e});
					}
					else
					{
						UpdateValue();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "_rpdVariable_ValueChanged", ex);
			}
		}

		/////////////////////////////////////////////////////////////////////////////////

		// Properties
		public bool HasButton
		{
			get
			{
				return _bHasButton;
			}
			private set
			{
				_bHasButton = value;
			}
		}

		public bool IsEditable
		{
			get
			{
				return _bIsEditable;
			}
			private set
			{
				_bIsEditable = value;
			}
		}

		public bool IsBoolean
		{
			get
			{
				return _bIsBoolean;
			}
			private set
			{
				_bIsBoolean = value;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////

		public string ValueString
		{
			// Returns the quote-stripped display text, or an empty string when no data is bound.
			get
			{
				try
				{
					if (_rpdVariable != null)
					{
						return _rpdVariable.Value.ToString().Trim('\"');
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.ReThrowException(this, "ValueString.get", ex);
					throw;
				}

				return string.Empty;
			}
			set
			{
				try
				{
					if (_rpdVariable != null)
					{
						// Always wraps the text as a RAPID string and then refreshes the cell from
						// the controller.
						_rpdVariable.Value = new DRAVEVIO.Robotics.Controllers.RapidDomain.String(value);

						UpdateValue();
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.ReThrowException(this, "ValueString.set", ex);
					throw;
				}
			}
		}
		public decimal ValueNumerical
		{
			get
			{
				try
				{
					if (_rpdVariable != null)
					{
						// Both numeric types pass through double, so the result carries at most
						// double precision; Convert.ToDecimal rounds to 15 significant digits. It
						// returns 0 when no data is bound or the value is not numeric.
						if (_rpdVariable.Value is Num)
						{
							return Convert.ToDecimal((double) (Num) _rpdVariable.Value);
						}
						else if (_rpdVariable.Value is Dnum)
						{
							return Convert.ToDecimal((double) (Dnum) _rpdVariable.Value);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.ReThrowException(this, "ValueNumerical.get", ex);
					throw;
				}

				return new decimal(0);
			}
			set
			{
				try
				{
					if (_rpdVariable != null)
					{
						if (_rpdVariable.Value is Num)
						{
							// The decimal is converted to double and written in the variable's
							// current numeric type; for non-numeric data nothing is written, but
							// the cell is still refreshed.
							_rpdVariable.Value = new Num(Convert.ToDouble(value));
						}
						else if (_rpdVariable.Value is Dnum)
						{
							_rpdVariable.Value = new Dnum(Convert.ToDouble(value));
						}

						UpdateValue();
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.ReThrowException(this, "ValueNumerical.set", ex);
					throw;
				}
			}
		}

		public string DataType
		{
			get
			{
				if (_rpdVariable == null)
				{
					return string.Empty;
				}

				// The controller type name is upper-cased with invariant culture, so comparisons
				// do not depend on the pendant's language.
				return _rpdVariable.RapidType.ToUpper(CultureInfo.InvariantCulture);
			}
		}

		public DRAVEVIO.Robotics.Tps.Windows.Forms.Button ResetButton
		{
			get
			{
				return _btnReset;
			}
		}

		public DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox CheckBox
		{
			get
			{
				return _chkCheckBox;
			}
		}

		public bool CheckBoxVisible
		{
			set
			{
				// The checkbox is shown at once, but UpdateValue and ShowValue hide it again while
				// the row is not editable.
				_bCheckBoxVisible = value;
				if (_chkCheckBox != null)
				{
					_chkCheckBox.Visible = value;
				}
			}
		}

		public bool IsVariable
		{
			get
			{
				return _bIsTrueVariable;
			}
			private set
			{
				_bIsTrueVariable = value;
			}
		}

		public StationVariable Variable
		{
			get
			{
				return _theVariable;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Each handler is detached before its object is disposed, so no event can
					// reach this row after teardown.
					if (_btnReset != null)
					{
						_btnReset.Click -= new EventHandler(_btnReset_Click);
						_btnReset.Dispose();
						_btnReset = null;
					}

					if (_rpdVariable != null)
					{
						_rpdVariable.Dispose();
						_rpdVariable = null;
					}

					if (_chkCheckBox != null)
					{
						_chkCheckBox.CheckStateChanged -= new EventHandler(_chkCheckBox_CheckStateChanged);
						_chkCheckBox.Dispose();
						_chkCheckBox = null;
					}

					// The operating-mode subscription on the shared controller is removed here as
					// well, so a row disposed without Deactivate leaves no handler behind.
					if (_dravevioCtrl != null)
					{
						_dravevioCtrl.CtrlOpModeChanged -= new EventHandler<OperatingModeChangedEventArgs>(_dravevioCtrl_CrtlOpModeChanged);
						_dravevioCtrl = null;
					}
				}
				catch (Exception ex)
				{
					// Failures are logged and cleanup does not stop; base.Dispose always runs.
					ExceptionHandler.HandleException(this, "Dispose", ex);
				}
			}
			base.Dispose(disposing);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Activate()
		{
			try
			{
				if (_dravevioCtrl != null)
				{
					// Each call adds one subscription, so Activate and Deactivate must stay paired
					// to avoid duplicate handling.
					_dravevioCtrl.CtrlOpModeChanged += new EventHandler<OperatingModeChangedEventArgs>(_dravevioCtrl_CrtlOpModeChanged);
				}

				if (_rpdVariable != null)
				{
					// Only task-persistent and persistent symbols are watched for value changes;
					// other rows refresh on mode changes or explicit calls.
					if (_rpdVariable.IsTaskPers || _rpdVariable.Type == SymbolTypes.PersistentVariable)
					{
						_rpdVariable.ValueChanged += new DataValueChangedEventHandler(_rpdVariable_ValueChanged);
					}
				}

				if (_rpdVariable != null)
				{
					// Refreshes straight away, because the mode or the value may have changed
					// while the view was inactive.
					UpdateEditMode();
					UpdateValue();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Activate", ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Deactivate()
		{
			try
			{
				// Mirrors Activate exactly, so the handlers detached here are the ones that
				// Activate attached.
				if (_dravevioCtrl != null)
				{
					_dravevioCtrl.CtrlOpModeChanged -= new EventHandler<OperatingModeChangedEventArgs>(_dravevioCtrl_CrtlOpModeChanged);
				}

				if (_rpdVariable != null)
				{
					if (_rpdVariable.IsTaskPers || _rpdVariable.Type == SymbolTypes.PersistentVariable)
					{
						_rpdVariable.ValueChanged -= new DataValueChangedEventHandler(_rpdVariable_ValueChanged);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(this, "Deactivate", ex);
			}
		}
	}
}

/*
 * Describes one adjustable controller setting: a display text, the task, module and variable it
 * points to, its allowed range, edit rights and a reset value. A value is built in one of three
 * ways: from an eleven-component controller record, from a description and a path with all limits
 * at zero, or by FillFromString from text in the order ToString writes. Only the record
 * constructor supplies a fallback task when the record names none. Only the record constructor
 * also pulls the reset value into the min to max range. Equality and hashing compare the full
 * serialized text, path names included.
 */
namespace TpsViewSYMERIA
{
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Helper;
    using System;
    using System.Globalization;

    internal struct StationVariable : IRapidData
    {
        private string _strDescription;
        private decimal _decMinValue;
        private decimal _decMaxValue;
        private bool _bEditable;
        private bool _bChangeInAuto;
        private bool _bResetButton;
        /// <summary>
        /// Held as a double while the limits are decimals, so the clamp in the record constructor
        /// converts between the two types.
        /// </summary>
        private double _dblResetValue;
        private int _iMinUserLevel;
        /// <summary>
        /// Points at the controller variable this setting edits; ToString writes its variable,
        /// module and task names as three separate fields.
        /// </summary>
        private RapidVariablePath _rvpVariablePath;

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return _strDescription;
            }
        }

        /// <summary>
        /// Gets the minimum value
        /// </summary>
        public decimal MinValue
        {
            get
            {
                return _decMinValue;
            }
        }

        /// <summary>
        /// Gets the maximum value
        /// </summary>
        public decimal MaxValue
        {
            get
            {
                return _decMaxValue;
            }
        }

        /// <summary>
        /// Gets whether the variable is editable
        /// </summary>
        public bool Editable
        {
            get
            {
                return _bEditable;
            }
        }

        /// <summary>
        /// Gets whether the variable may be changed in auto mode
        /// </summary>
        public bool ChangeInAutoMode
        {
            get
            {
                return _bChangeInAuto;
            }
        }

        /// <summary>
        /// Gets whether a reset button should be shown
        /// </summary>
        public bool ResetButton
        {
            get
            {
                return _bResetButton;
            }
        }

        /// <summary>
        /// Gets the reset value
        /// </summary>
        public double ResetValue
        {
            get
            {
                return _dblResetValue;
            }
        }


        /// <summary>
        /// Gets the minimum user level required for editing this variable
        /// </summary>
        public int MinUserLevel
        {
            get
            {
                return _iMinUserLevel;
            }
        }

        /// <summary>
        /// Gets or sets the variable path
        /// </summary>
        public RapidVariablePath VariablePath
        {
            get
            {
                return _rvpVariablePath;
            }
            set
            {
                _rvpVariablePath = value;
            }
        }

        /// <summary>
        /// Initializes a StationVariable structure from a Rapid user defined structure
        /// </summary>
        /// <param name="task">The task containing the variable</param>
        /// <param name="value">The Rapid user defined structure</param>
        public StationVariable(string task, UserDefined value)
        {
            // Components 0 to 3 are texts and 4 to 10 are numbers and flags, all read by fixed
            // position; a missing index or a bad number ends in the catch below.
            try
            {
                _strDescription = value.Components[0].ToString().Trim('"');
                string varName = value.Components[1].ToString().Trim('"');
                string modName = value.Components[2].ToString().Trim('"');
                string taskName = value.Components[3].ToString().Trim('"');
                // A record with an empty task field falls back to the task argument, so the fields
                // "", "mod", "var" read with task T1 give a path in task T1, module mod.
                if (!string.IsNullOrEmpty(taskName))
                {
                    _rvpVariablePath = new RapidVariablePath(taskName, modName, varName);
                }
                else
                {
                    _rvpVariablePath = new RapidVariablePath(task, modName, varName);
                }
                // Convert.ToDecimal with invariant culture expects a dot as the decimal separator,
                // so 2.5 parses as two and a half on any pendant language.
                _decMinValue = Convert.ToDecimal(value.Components[4].ToString(), CultureInfo.InvariantCulture);
                _decMaxValue = Convert.ToDecimal(value.Components[5].ToString(), CultureInfo.InvariantCulture);
                _bEditable = Convert.ToBoolean(value.Components[6].ToString(), CultureInfo.InvariantCulture);
                _bChangeInAuto = Convert.ToBoolean(value.Components[7].ToString(), CultureInfo.InvariantCulture);
                _bResetButton = Convert.ToBoolean(value.Components[8].ToString(), CultureInfo.InvariantCulture);
                _dblResetValue = Convert.ToDouble(value.Components[9].ToString(), CultureInfo.InvariantCulture);
                _iMinUserLevel = Convert.ToInt32(value.Components[10].ToString(), CultureInfo.InvariantCulture);
                // When a reset button is shown, the reset value is pulled into the min to max
                // range: with min 10 and max 50, a reset value of 75 becomes 50 and 5 becomes 10.
                // If min exceeds max, the max check runs last and wins, so min 50, max 10 and
                // reset 30 end at 10.
                if (_bResetButton == true)
                {
                    // Casting the double to decimal throws OverflowException for NaN, infinities
                    // or values beyond the decimal range, and the catch below wraps it with the
                    // record text.
                    if (_decMinValue > (decimal)_dblResetValue)
                    {
                        _dblResetValue = (double)_decMinValue;
                    }
                    if (_decMaxValue < (decimal)_dblResetValue)
                    {
                        _dblResetValue = (double)_decMaxValue;
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps any failure with the record text and the type name, so callers see one
                // exception type for every bad record.
                throw StringHelper.CreateException(value.ToString(), "stationvariable", e);
            }
        }

        /// <summary>
        /// Initializes a StationVariable structure with passed parameters
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="path">The Rapid variable path</param>
        public StationVariable(string description, RapidVariablePath path)
        {
            try
            {
                // This path sets no limits: both bounds are zero, editing and auto-mode changes
                // are off, and no reset button is shown. Callers that need real limits must use
                // the record constructor.
                _strDescription = description;
                _rvpVariablePath = path;
                _decMinValue = 0;
                _decMaxValue = 0;
                _bEditable = false;
                _bChangeInAuto = false;
                _bResetButton = false;
                _dblResetValue = 0;
                _iMinUserLevel = 0;
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(path.ToString(), "stationvariable", e);
            }
        }

        /// <summary>
        /// Returns an Empty StationVariable structure
        /// </summary>
        public static StationVariable Empty
        {
            get
            {
                // Every field is assigned before the value is returned, as a struct local
                // requires; the path uses RapidVariablePath.Empty.
                StationVariable s;
                s._strDescription = string.Empty;
                s._rvpVariablePath = RapidVariablePath.Empty;
                s._decMinValue = 0;
                s._decMaxValue = 0;
                s._bEditable = false;
                s._bChangeInAuto = false;
                s._bResetButton = false;
                s._dblResetValue = 0;
                s._iMinUserLevel = 0;
                return s;
            }
        }

        /// <summary>
        /// Converts the structure to a string on format "Description, Variable, Module, Task, Min, Max, Editable, ChangeInAuto, Reset, ResetValue, UserLevel"
        /// </summary>
        /// <returns>The converted string</returns>
        public override string ToString()
        {
            string[] c = new string[11];

            // Texts are quoted so the quote trimming in both readers gets them back; the path is
            // split into variable, module and task in that order, matching the record layout the
            // constructor reads.
            c[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription); ;
            c[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.VariableName);
            c[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.ModuleName);
            c[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.TaskName);
            c[4] = _decMinValue.ToString(CultureInfo.InvariantCulture);
            c[5] = _decMaxValue.ToString(CultureInfo.InvariantCulture);
            c[6] = _bEditable.ToString(CultureInfo.InvariantCulture);
            c[7] = _bChangeInAuto.ToString(CultureInfo.InvariantCulture);
            c[8] = _bResetButton.ToString(CultureInfo.InvariantCulture);
            // The reset value is written with invariant culture, so its dot separator matches what
            // FillFromString parses.
            c[9] = _dblResetValue.ToString(CultureInfo.InvariantCulture);
            c[10] = _iMinUserLevel.ToString(CultureInfo.InvariantCulture);
            return StringHelper.CreateValues(c);
        }

        /// <summary>
        /// Sets the structure from a string on format "Description, Variable, Module, Task, Min, Max, Editable, ChangeInAuto, Reset, ResetValue, UserLevel"
        /// </summary>
        /// <param name="newValue">The string from which the structure should be initialized</param>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] s;
                // Reads the same eleven positions that ToString writes. Unlike the record
                // constructor, it has no fallback task and does not clamp the reset value, so text
                // with a reset value outside the limits keeps it as given.
                StringHelper.GetSubValues(newValue, out s);
                _strDescription = s[0].Trim('"');
                string varName = s[1].Trim('"');
                string modName = s[2].Trim('"');
                string taskName = s[3].Trim('"');
                // Trimmed text is never null, so the else branch runs only for an empty task field
                // and builds a path with an empty task name.
                if (!string.IsNullOrEmpty(taskName))
                {
                    _rvpVariablePath = new RapidVariablePath(taskName, modName, varName);
                }
                else
                {
                    _rvpVariablePath = new RapidVariablePath(string.Empty, modName, varName);
                }
                _decMinValue = Convert.ToDecimal(s[4], CultureInfo.InvariantCulture);
                _decMaxValue = Convert.ToDecimal(s[5], CultureInfo.InvariantCulture);
                _bEditable = Convert.ToBoolean(s[6], CultureInfo.InvariantCulture);
                _bChangeInAuto = Convert.ToBoolean(s[7], CultureInfo.InvariantCulture);
                _bResetButton = Convert.ToBoolean(s[8], CultureInfo.InvariantCulture);
                _dblResetValue = Convert.ToDouble(s[9], CultureInfo.InvariantCulture);
                _iMinUserLevel = Convert.ToInt32(s[10], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "stationvariable", e);
            }
        }

        #region overridden operators
        /// <summary>
        /// Compares the full serialized text, so two settings that point at the same variable but
        /// differ in limits, flags or description are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (GetType() != obj.GetType()) { return false; }
            StationVariable rhs = (StationVariable)obj;
            return this.ToString() == rhs.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Both operators box their arguments and defer to Equals, so they follow the same text
        /// comparison.
        /// </summary>
        public static bool operator ==(StationVariable value1, StationVariable value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(StationVariable value1, StationVariable value2)
        {
            return !value1.Equals(value2);
        }
        #endregion
    }
}

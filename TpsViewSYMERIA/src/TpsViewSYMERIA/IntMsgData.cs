/*
 * Converts controller program records to typed values and back: operator messages with task and
 * button data, station signals, hot-edit position sets, info variables and signal pages. Each type
 * can be built from a UserDefined value read from the controller and refilled from its text form
 * with FillFromString. Most types write themselves back with ToString in the same field order they
 * read. Any parsing failure is rethrown through StringHelper.CreateException, with the offending
 * text and a type label. For most types, equality compares the ToString output and the hash code
 * comes from the same text, so the two stay consistent.
 */
using System;
using System.Drawing;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using TpsViewSYMERIA.Properties;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Used to handle the user-defined 'msgtype' data in RAPID
    /// </summary>
    internal struct IntMsgData : IRapidData
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="taskIndex"></param>
        /// <param name="value"></param>
        public IntMsgData(int taskIndex, UserDefined value)
        {
            // Components are read by position: 0 task name, 1 the nested message record, 2
            // sub-header, 3 info text, 4 signal info, 5 the button code as an integer. Surrounding
            // quotes are stripped so the fields hold bare text, and ToString adds the quotes back.
            try
            {
                _strTaskName = value.Components[0].ToString().Trim('"');
                _msg = new MsgData(taskIndex, (UserDefined)value.Components[1]);
                _strSubHeader = value.Components[2].ToString().Trim('"');
                _strInfo = value.Components[3].ToString().Trim('"');
                _strSignalInfo = value.Components[4].ToString().Trim('"');
                // An enum cast accepts any integer, so a button code with no named MsgButton
                // member is kept as it is and written back unchanged by ToString.
                _msgButtons = (MsgButton)Convert.ToInt32(value.Components[5].ToString(), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                // Any failure surfaces as the exception CreateException builds from the record
                // text, such as a missing component, a non-numeric button code or a failed nested
                // MsgData parse.
                throw StringHelper.CreateException(value.ToString(), "IntMsgData", e);
            }
        }

        /// <summary>
        /// Builds a local message from text and type only: task index 0, all other text fields
        /// empty and no buttons, so ToString still yields six values.
        /// </summary>
        public IntMsgData(string text, MsgType type)
        {
            _msg = new MsgData(0, text, type);
            _strTaskName = string.Empty;
            _strSubHeader = string.Empty;
            _strInfo = string.Empty;
            _strSignalInfo = string.Empty;
            _msgButtons = MsgButton.None;
        }

        /// <summary>
        /// Wraps an event log entry for the given task; the fields that only a program record
        /// supplies stay empty and no buttons are set.
        /// </summary>
        public IntMsgData(int taskIndex, EventLogMessage logMessage)
        {
            _msg = new MsgData(taskIndex, logMessage);
            _strTaskName = string.Empty;
            _strSubHeader = string.Empty;
            _strInfo = string.Empty;
            _strSignalInfo = string.Empty;
            _msgButtons = MsgButton.None;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Refills this instance from text in the layout ToString produces; the nested message at
        /// index 1 is parsed by MsgData.FillFromString. At least six sub-values are needed, and
        /// fewer raise IndexOutOfRangeException, which is wrapped below.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                StringHelper.GetSubValues(newValue, out values);
                this._strTaskName = values[0].Trim('"');
                // Assignments happen in order, so if a later value fails the fields already
                // assigned keep their new values when the exception is thrown.
                _msg.FillFromString(values[1]);
                this._strSubHeader = values[2].Trim('"');
                this._strInfo = values[3].Trim('"');
                this._strSignalInfo = values[4].Trim('"');
                // Here the button value is unquoted before conversion, so both 3 and "3" parse to
                // 3.
                this._msgButtons = (MsgButton)Convert.ToInt32(values[5].Trim('"'), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "IntMsgData", e);
            }
        }

        /// <summary>
        /// Two messages are equal when their ToString texts match exactly, so the comparison is
        /// case-sensitive and includes the nested message's text form.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            IntMsgData a = (IntMsgData)obj;
            return this.ToString() == a.ToString();
        }

        /// <summary>
        /// Hashing the same text that Equals compares keeps equal instances on equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Each string field is wrapped in double quotes and the buttons are written as a decimal
        /// integer, giving six values in the order the UserDefined constructor reads them. A null
        /// field formats as empty, so it compares equal to an empty one.
        /// </summary>
        public override string ToString()
        {
            string[] values = new string[6];

            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strTaskName);
            values[1] = _msg.ToString();
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSubHeader);
            values[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strInfo);
            values[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSignalInfo);
            values[5] = Convert.ToString((int)_msgButtons, CultureInfo.InvariantCulture);

            return StringHelper.CreateValues(values);
        }

        /// <summary>
        /// Same layout as ToString; the only difference is that the nested message is rendered with
        /// MsgData.ToRapidString.
        /// </summary>
        public string ToRapidString()
        {
            string[] values = new string[6];

            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strTaskName);
            values[1] = _msg.ToRapidString();
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSubHeader);
            values[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strInfo);
            values[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSignalInfo);
            values[5] = Convert.ToString((int)_msgButtons, CultureInfo.InvariantCulture);

            return StringHelper.CreateValues(values);
        }
        #endregion

        #region Operators

        /// <summary>
        /// Delegates to Equals, which boxes value2 and compares the text forms.
        /// </summary>
        public static bool operator ==(IntMsgData value1, IntMsgData value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(IntMsgData value1, IntMsgData value2)
        {
            return !value1.Equals(value2);
        }
        #endregion

        #region Fields

        /// <summary>
        /// Nested message record; it also supplies TaskIndex, since this struct stores no task
        /// index of its own.
        /// </summary>
        private MsgData _msg;
        private string _strTaskName;
        private string _strSubHeader;
        private string _strInfo;
        private string _strSignalInfo;
        private MsgButton _msgButtons;

        #endregion

        /// <summary>
        /// Shared empty value whose strings are empty rather than the nulls a default IntMsgData
        /// holds; assigning it to a variable copies the struct, so changing Buttons on that copy
        /// leaves this value untouched.
        /// </summary>
        public static IntMsgData Empty = new IntMsgData()
        {
            _msg = MsgData.Empty,
            _strTaskName = string.Empty,
            _strSubHeader = string.Empty,
            _strInfo = string.Empty,
            _strSignalInfo = string.Empty,
            _msgButtons = MsgButton.None
        };

        #region Properties

        public MsgData Message
        {
            get { return (_msg); }
        }

        public string TaskName
        {
            get { return (_strTaskName); }
        }

        public string SubHeader
        {
            get { return (_strSubHeader); }
        }

        public string Info
        {
            get { return (_strInfo); }
        }

        public string SignalInfo
        {
            get { return (_strSignalInfo); }
        }

        /// <summary>
        /// The only settable property; the text fields change only through FillFromString.
        /// </summary>
        public MsgButton Buttons
        {
            get { return (_msgButtons); }
            set { _msgButtons = value; }
        }

        public int TaskIndex
        {
            get { return _msg.TaskIndex; }
        }

        #endregion
    }

    /// <summary>
    /// Used to handle the user-defined 'stationsignal' data in RAPID
    /// </summary>
    internal struct StationSignal : IRapidData
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public StationSignal(UserDefined value)
        {
            // Components are read in the order description, signal name, alias signal name, with
            // quotes removed; a record with fewer than three components is wrapped as an exception
            // labelled stationsignal.
            try
            {
                _strDescription = value.Components[0].ToString().Trim('"');
                _strSignalName = value.Components[1].ToString().Trim('"');
                _strAliasSignal = value.Components[2].ToString().Trim('"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "stationsignal", e);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty instance of the StationSignal object
        /// </summary>
        public static StationSignal Empty
        {
            // Builds a new instance on every read, with empty strings in place of the nulls a
            // default StationSignal holds.
            get
            {
                StationSignal result = new StationSignal();
                result._strDescription = string.Empty;
                result._strSignalName = string.Empty;
                result._strAliasSignal = string.Empty;
                return result;
            }
        }

        /// <summary>
        /// Writes the three fields quoted, in the order the constructor reads them; for example a
        /// signal with no alias gives "Door", "di_Door" and "".
        /// </summary>
        public override string ToString()
        {
            string[] values = new string[3];

            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
            values[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSignalName);
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strAliasSignal);

            return StringHelper.CreateValues(values);
        }

        /// <summary>
        /// At least three sub-values are needed; any values past the third are ignored.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                StringHelper.GetSubValues(newValue, out values);
                this._strDescription = values[0].Trim('"');
                this._strSignalName = values[1].Trim('"');
                this._strAliasSignal = values[2].Trim('"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "stationsignal", e);
            }
        }

        /// <summary>
        /// Equal when the quoted text forms match; because string.Format writes a null argument as
        /// empty text, a null alias and an empty alias compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            StationSignal a = (StationSignal)obj;
            return this.ToString() == a.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        #endregion

        #region Operators

        public static bool operator ==(StationSignal value1, StationSignal value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(StationSignal value1, StationSignal value2)
        {
            return !value1.Equals(value2);
        }
        #endregion

        #region Properties

        public string Description
        {
            get { return (_strDescription); }
        }

        public string SignalName
        {
            get { return (_strSignalName); }
        }

        public string AliasName
        {
            get { return (_strAliasSignal); }
        }
        #endregion

        #region Fields

        private string _strDescription;
        private string _strSignalName;
        private string _strAliasSignal;

        #endregion
    }

    /// <summary>
    /// Used to handle the user-defined hot edit data in RAPID
    /// </summary>
    public class HotEditData : IRapidData, IDisposable
    {
        #region Constructor

        /// <summary>
        /// Default instance: type code -1, no icon loaded, and an empty position list until a record
        /// is parsed.
        /// </summary>
        public HotEditData()
        {
            _strDescription = string.Empty;
            _strIconPath = string.Empty;
            _strModuleName = string.Empty;
            _strRoutineName = string.Empty;
            _strPosition1 = string.Empty;
            _strPosition2 = string.Empty;
            _strPosition3 = string.Empty;
            _lngTypeCode = -1;
            _imgIcon = null;
            _strPositionList = new string[0];
        }

        /// <summary>
        /// Initialize a new instance of the HotEditData class
        /// </summary>
        internal HotEditData(RapidVariablePath path, UserDefined value, string typePrefix)
        {
            // Components are description, icon path, module, routine and three position fields;
            // the cached icon is cleared first so Icon resolves the new path on its next read.
            try
            {
                this._imgIcon = null;
                _strDescription = value.Components[0].ToString().Trim('"');
                _strIconPath = value.Components[1].ToString().Trim('"');
                _strModuleName = value.Components[2].ToString().Trim('"');
                _strRoutineName = value.Components[3].ToString().Trim('"');
                _strPosition1 = value.Components[4].ToString().Trim('"');
                _strPosition2 = value.Components[5].ToString().Trim('"');
                _strPosition3 = value.Components[6].ToString().Trim('"');

                // The three position fields are joined into _strPosition1 with commas, skipping
                // empty ones. For example, "p10,p20", "" and "p30" become "p10,p20,p30". From here
                // on, _strPosition1 holds the joined text.
                if (_strPosition2.Length > 0)
                {
                    _strPosition1 += ("," + _strPosition2);
                }
                if (_strPosition3.Length > 0)
                {
                    _strPosition1 += ("," + _strPosition3);
                }

                // Split never returns an empty array, so if all three positions are empty the list
                // holds one empty string.
                _strPositionList = _strPosition1.Split(new char[] { ',' });

                int index;
                // The type code comes from a suffix of the variable name. Without a prefix, the
                // last "_T" is searched case-insensitively; with a prefix, the last "_" followed
                // by that prefix.
                if (string.IsNullOrEmpty(typePrefix))
                {
                    index = (path.VariableName.LastIndexOf("_T", StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    index = path.VariableName.LastIndexOf("_" + typePrefix, StringComparison.OrdinalIgnoreCase);
                }

                if (index == -1)
                {
                    _lngTypeCode = -1;
                }
                else
                {
                    // The number starts right after the match, past the underscore and the
                    // prefix. For example, "pos_T12" finds "_T" at index 3 and converts
                    // "12" to 12, while "pos_Tx" fails to parse and gives -1. An overflow is not
                    // caught here and reaches the outer handler.
                    try
                    {
                        _lngTypeCode = Convert.ToInt32(path.VariableName.Substring(index + (string.IsNullOrEmpty(typePrefix) ? 2 : typePrefix.Length + 1)), CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        _lngTypeCode = -1;
                    }
                }
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "HotEditData", e);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Each read builds a fresh HotEditData, so callers never share one mutable empty instance.
        /// </summary>
        public static HotEditData Empty
        {
            get
            {
                HotEditData result = new HotEditData();
                return (result);
            }
        }

        /// <summary>
        /// Parses the same seven values and merges positions the same way, but with no variable
        /// path the type code is reset to -1; set TypeCode afterwards if it is needed.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                StringHelper.GetSubValues(newValue, out values);
                _strDescription = values[0].Trim('"');
                _strIconPath = values[1].Trim('"');
                _strModuleName = values[2].Trim('"');
                _strRoutineName = values[3].Trim('"');
                _strPosition1 = values[4].Trim('"');
                _strPosition2 = values[5].Trim('"');
                _strPosition3 = values[6].Trim('"');
                // Clearing the cached icon makes the next Icon read load the newly parsed icon
                // path.
                this._imgIcon = null;

                if (_strPosition2.Length > 0)
                {
                    _strPosition1 += ("," + _strPosition2);
                }
                if (_strPosition3.Length > 0)
                {
                    _strPosition1 += ("," + _strPosition3);
                }

                _strPositionList = _strPosition1.Split(new char[] { ',' });
                _lngTypeCode = -1;
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "HotEditData", e);
            }
        }

        /// <summary>
        /// Compares the seven quoted text values only; the icon, position list and type code are
        /// not part of it, so records from variables with different suffixes can compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            HotEditData a = (HotEditData)obj;
            return this.ToString() == a.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Seven quoted values in the order they are read; after parsing, the first position slot
        /// carries the joined positions.
        /// </summary>
        public override string ToString()
        {
            string[] values = new string[7];

            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
            values[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strIconPath);
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strModuleName);
            values[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strRoutineName);
            values[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strPosition1);
            values[5] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strPosition2);
            values[6] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strPosition3);

            return StringHelper.CreateValues(values);
        }

        #region IDisposable Members

        /// <summary>
        /// Drops the icon and position list references; no finalizer is declared, so
        /// SuppressFinalize only follows the dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    _imgIcon = null;
                    _strPositionList = null;
                }
                catch (Exception e)
                {
                    DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.HandleException(this, "Dispose", e);
                }
            }
        }
        #endregion

        #endregion

        #region Properties

        public string Description
        {
            get { return (_strDescription); }
        }

        public string IconPath
        {
            get { return (_strIconPath); }
        }

        public string ModuleName
        {
            get { return _strModuleName; }
        }

        public string RoutineName
        {
            get { return _strRoutineName; }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored list.
        /// </summary>
        public string[] GetPositionList()
        {
            return (string[])_strPositionList.Clone();
        }

        /// <summary>
        /// Holds the number parsed from the variable-name suffix, or -1 when none was found or
        /// after FillFromString.
        /// </summary>
        public long TypeCode
        {
            get { return _lngTypeCode; }
            set { _lngTypeCode = value; }
        }

        /// <summary>
        /// The icon is loaded lazily on first read and cached. An empty icon path, or a path for
        /// which GetImage returns null, falls back to the HotEdit32 resource.
        /// </summary>
        public Image Icon
        {
            get
            {
                if (_imgIcon == null)
                {
                    if (string.IsNullOrEmpty(_strIconPath))
                    {
                        _imgIcon = Resources.HotEdit32;
                    }
                    else
                    {
                        _imgIcon = (GRM.GetImage(_strIconPath) ?? Resources.HotEdit32);
                    }
                }
                return (_imgIcon);
            }
        }

        /// <summary>
        /// Joins the three stored position fields with commas without skipping empty ones; for
        /// example "a", "" and "" give "a,,".
        /// </summary>
        public string Positions
        {
            get { return (string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", _strPosition1, _strPosition2, _strPosition3)); }
        }
        #endregion

        #region Fields

        private string _strDescription;
        private string _strIconPath;
        private string _strModuleName;
        private string _strRoutineName;
        private string _strPosition1;
        private string _strPosition2;
        private string _strPosition3;
        /// <summary>
        /// Split result of the joined positions; GetPositionList hands out copies of it.
        /// </summary>
        private string[] _strPositionList;
        private long _lngTypeCode;
        private Image _imgIcon;
        #endregion
    }

    /// <summary>
    /// Used to handle the user-defined 'infovariabledata' data in RAPID
    /// </summary>
    internal struct InfoVariableData : IRapidData
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="task"></param>
        /// <param name="value"></param>
        public InfoVariableData(string task, UserDefined value)
        {
            // Components are description, variable name, module name and task name. An empty task
            // name falls back to the task argument, so a record ("Speed", "nSpeed", "Main", "")
            // read with task "T_ROB1" points at T_ROB1, module Main, variable nSpeed.
            try
            {
                _strDescription = value.Components[0].ToString().Trim('"');

                string variableName = value.Components[1].ToString().Trim('"');
                string moduleName = value.Components[2].ToString().Trim('"');
                string taskName = value.Components[3].ToString().Trim('"');

                if (!string.IsNullOrEmpty(taskName))
                {
                    _rvpVariablePath = new RapidVariablePath(taskName, moduleName, variableName);
                }
                else
                {
                    _rvpVariablePath = new RapidVariablePath(task, moduleName, variableName);
                }

            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "InfoVariableData", e);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty instance of the object
        /// </summary>
        public static InfoVariableData Empty
        {
            // Builds a fresh value with an empty description and RapidVariablePath.Empty instead
            // of the nulls a default instance holds.
            get
            {
                InfoVariableData result = new InfoVariableData();
                result._strDescription = string.Empty;
                result._rvpVariablePath = RapidVariablePath.Empty;
                return result;
            }
        }

        /// <summary>
        /// The task name comes from the path, so a record built with the fallback task writes that
        /// task explicitly rather than the empty text it was read with.
        /// </summary>
        public override string ToString()
        {
            string[] values = new string[4];

            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
            values[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.VariableName);
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.ModuleName);
            values[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _rvpVariablePath.TaskName);

            return StringHelper.CreateValues(values);
        }

        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                StringHelper.GetSubValues(newValue, out values);
                this._strDescription = values[0].Trim('"');
                string variableName = values[1].Trim('"');
                string moduleName = values[2].Trim('"');
                string taskName = values[3].Trim('"');
                // No default task is available here, so an empty task name stays empty in the
                // path.
                if (!string.IsNullOrEmpty(taskName))
                {
                    _rvpVariablePath = new RapidVariablePath(taskName, moduleName, variableName);
                }
                else
                {
                    _rvpVariablePath = new RapidVariablePath(string.Empty, moduleName, variableName);
                }
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "infovariabledata", e);
            }
        }

        /// <summary>
        /// Text equality includes the resolved task name, so two records that differ only in their
        /// task compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            InfoVariableData a = (InfoVariableData)obj;
            return this.ToString() == a.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        #endregion

        #region Operators

        public static bool operator ==(InfoVariableData value1, InfoVariableData value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(InfoVariableData value1, InfoVariableData value2)
        {
            return !value1.Equals(value2);
        }
        #endregion

        #region Properties

        public string Description
        {
            get { return (_strDescription); }
        }

        /// <summary>
        /// Settable, so callers can point the record at another variable without reparsing it.
        /// </summary>
        internal RapidVariablePath VariablePath
        {
            get { return (_rvpVariablePath); }
            set { _rvpVariablePath = value; }
        }
        #endregion

        #region Fields

        private string _strDescription;
        private RapidVariablePath _rvpVariablePath;

        #endregion
    }

    /// <summary>
    /// Used to handle the user-defined 'signalpage' data in RAPID
    /// </summary>
    [Serializable()]
    internal struct SignalPage : IRapidData, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public SignalPage(UserDefined value)
        {
            // Components are the page name, the page index as an integer, then any number of
            // signal names from position 2 onward. Empty entries are dropped, so ("IO", 1, "di1",
            // "", "do3") gives the signals di1 and do3.
            try
            {
                _strPageName = value.Components[0].ToString().Trim('"');
                _iPageIndex = Convert.ToInt32(value.Components[1].ToString(), CultureInfo.InvariantCulture);
                _strSignalList = new System.Collections.ObjectModel.Collection<string>();
                _strSignalList.Clear();
                for (int i = 2; i < value.Components.Length; i++)
                {
                    string data = value.Components[i].ToString().Trim('"');
                    if (!string.IsNullOrEmpty(data)) { _strSignalList.Add(data); }
                }
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "signalpage", e);
            }
        }

        /// <summary>
        /// Appends the other page's signals that are not already present, keeping their order.
        /// Matching is ordinal and case-sensitive, so "di1" and "DI1" are both kept, while a repeat
        /// within the other page is added only once.
        /// </summary>
        public void AddSignals(SignalPage page)
        {
            for (int i = 0; i < page.Signals.Count; i++)
            {
                if (_strSignalList.IndexOf(page.Signals[i]) < 0)
                {
                    _strSignalList.Add(page.Signals[i]);
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Appends the non-empty signal names from the third value onward to the current list
        /// without clearing it; the list must already exist, as it does after the UserDefined
        /// constructor.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] values;
                StringHelper.GetSubValues(newValue, out values);
                _strPageName = values[0].Trim('"');
                _iPageIndex = Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
                for (int i = 2; i < values.Length; i++)
                {
                    string data = values[i].Trim('"');
                    if (!string.IsNullOrEmpty(data)) { _strSignalList.Add(data); }
                }
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "signalpage", e);
            }
        }

        /// <summary>
        /// Pages are equal when name, index and number of signals match; the signal names
        /// themselves are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            SignalPage value;

            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            value = (SignalPage)obj;
            if (value.PageName != this.PageName) return false;
            if (value.PageIndex != this.PageIndex) return false;
            if (value.Signals.Count != this.Signals.Count) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        #endregion

        #region Operators

        public static bool operator ==(SignalPage value1, SignalPage value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(SignalPage value1, SignalPage value2)
        {
            return !value1.Equals(value2);
        }
        #endregion

        #region Properties

        public string PageName
        {
            get { return _strPageName; }
        }

        public int PageIndex
        {
            get { return _iPageIndex; }
        }

        /// <summary>
        /// Returns the stored collection itself, so changes made through it alter this page and
        /// every copy of the struct that shares it.
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> Signals
        {
            get { return _strSignalList; }
        }
        #endregion

        #region Fields

        [NonSerialized()]
        private string _strPageName;
        [NonSerialized()]
        private int _iPageIndex;
        [NonSerialized()]
        private System.Collections.ObjectModel.Collection<string> _strSignalList;
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Because SignalPage is a struct, Clear empties the collection shared by all copies, while
        /// setting the field to null affects only this copy.
        /// </summary>
        public void Dispose()
        {
            if (_strSignalList != null)
            {
                _strSignalList.Clear();
                _strSignalList = null;
            }
        }
        #endregion
    }
}

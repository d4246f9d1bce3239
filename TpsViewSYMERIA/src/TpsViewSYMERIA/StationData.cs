/*
 * Holds one work station's settings as read from a controller record of twelve components: eight
 * quoted texts, two flags, and a grid column and row. The constructor reads a record value
 * component by component. FillFromString parses the same twelve fields from text, and ToString
 * writes them back in that order, so the two text methods mirror each other. Equality and hashing
 * both go through ToString, so every field takes part in them. Any parse failure in either reading
 * path is rethrown as one exception carrying the raw input and the type name.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
    internal struct StationData : IRapidData
    {
        #region member declarations
        private string _strDescription;
        private string _strStationName;
        private string _strStationLabel;
        private string _strIconPath;
        private string _strReadyState;
        private string _strBusyState;
        private string _strErrorState;
        private string _strRemoteEnable;
        private bool _bEnabled;
        private bool _bAllowDisable;
        private int _iColumn;
        private int _iRow;
        #endregion

        /// <summary>
        /// Gets the station description
        /// </summary>
        public string Description
        {
            get { return _strDescription; }
        }
        /// <summary>
        /// Gets or sets the station name, all capital letters
        /// </summary>
        public string Name
        {
            // The constructor and FillFromString store the name as read, so a record holding
            // "Lathe1" returns LATHE1 here while ToString and Equals still see Lathe1; on a
            // default-constructed value the name field is null and this getter throws
            // NullReferenceException.
            get { return _strStationName.ToUpper(CultureInfo.InvariantCulture); }
            // Setting the name uppercases it at write time, so after Name = "lathe1" both this
            // getter and ToString give LATHE1; a null value throws here.
            set { _strStationName = value.ToUpper(CultureInfo.InvariantCulture); }
        }
        /// <summary>
        /// Gets or sets the station label, which is shown on the graphics
        /// </summary>
        public string Label
        {
            get { return _strStationLabel; }
            set { _strStationLabel = value; }
        }
        /// <summary>
        /// Gets the ready state
        /// </summary>
        public string ReadyState
        {
            get { return _strReadyState; }
        }
        /// <summary>
        /// Gets the busy state
        /// </summary>
        public string BusyState
        {
            get { return _strBusyState; }
        }
        /// <summary>
        /// Gets the error state
        /// </summary>
        public string ErrorState
        {
            get { return _strErrorState; }
        }
        /// <summary>
        /// Gets the remote enable flag
        /// </summary>
        public string RemoteEnable
        {
            get { return _strRemoteEnable; }
        }
        /// <summary>
        /// Gets or sets whether the station is enabled
        /// </summary>
        public bool Enabled
        {
            get { return _bEnabled; }
            set { _bEnabled = value; }
        }
        /// <summary>
        /// Gets whether the station is allowed to be disabled
        /// </summary>
        public bool AllowDisable
        {
            get { return _bAllowDisable; }
        }
        /// <summary>
        /// Gets or sets the station column, which is used when showing the station
        /// </summary>
        public int Column
        {
            get { return _iColumn; }
            set { _iColumn = value; }
        }
        /// <summary>
        /// Gets or sets the station row, which is used when showing the station
        /// </summary>
        public int Row
        {
            get { return _iRow; }
            set { _iRow = value; }
        }
        /// <summary>
        /// Gets the icon used to represent the station
        /// </summary>
        public string Image
        {
            get { return _strIconPath; }
        }

        /// <summary>
        /// Initializes a StationData structure from a Rapid user defined structure
        /// </summary>
        /// <param name="value">The Rapid user defined structure</param>
        public StationData(UserDefined value)
        {
            // Components are read by fixed position 0 to 11, so this order must match the
            // controller record's component order; a shorter record throws on the missing index,
            // and the catch below wraps that exception.
            try
            {
                // Trim strips every leading and trailing double quote, so the quoted text "Cell A"
                // becomes Cell A, while quotes inside the text are kept.
                _strStationName = value.Components[0].ToString().Trim('"');
                _strStationLabel = value.Components[1].ToString().Trim('"');
                _strDescription = value.Components[2].ToString().Trim('"');
                _strIconPath = value.Components[3].ToString().Trim('"');
                _strReadyState = value.Components[4].ToString().Trim('"');
                _strBusyState = value.Components[5].ToString().Trim('"');
                _strErrorState = value.Components[6].ToString().Trim('"');
                _strRemoteEnable = value.Components[7].ToString().Trim('"');
                // Convert.ToBoolean accepts True or False in any letter case and throws
                // FormatException on anything else, such as 1 or 0.
                _bEnabled = Convert.ToBoolean(value.Components[8].ToString(), CultureInfo.InvariantCulture);
                _bAllowDisable = Convert.ToBoolean(value.Components[9].ToString(), CultureInfo.InvariantCulture);
                // Invariant culture keeps parsing independent of the pendant's language settings;
                // a number outside the Int32 range throws OverflowException.
                _iColumn = Convert.ToInt32(value.Components[10].ToString(), CultureInfo.InvariantCulture);
                _iRow = Convert.ToInt32(value.Components[11].ToString(), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                // Wraps whatever failed, whether a missing index or a bad number, so callers see
                // one exception type that includes the whole record text.
                throw StringHelper.CreateException(value.ToString(), "stationdata", e);
            }
        }

        /// <summary>
        /// Returns an Empty StationData structure
        /// </summary>
        public static StationData Empty
        {
            get
            {
                // A struct local must have every field assigned before it is returned; filling the
                // strings with empty text instead of null lets Name and ToString work on Empty.
                StationData d;
                d._strStationName = string.Empty;
                d._strStationLabel = string.Empty;
                d._strDescription = string.Empty;
                d._strIconPath = string.Empty;
                d._strReadyState = string.Empty;
                d._strBusyState = string.Empty;
                d._strErrorState = string.Empty;
                d._strRemoteEnable = string.Empty;
                d._bEnabled = false;
                d._bAllowDisable = false;
                d._iColumn = 0;
                d._iRow = 0;
                return d;
            }
        }
        /// <summary>
        /// Converts the structure to a string on format "Name, Label, Description, Image, Ready, Busy, Error, Remote, Enable, Disable, Column, Row"
        /// </summary>
        /// <returns>The converted string</returns>
        public override string ToString()
        {
            string[] c = new string[12];

            // Texts are wrapped in double quotes, and both readers trim quotes, so plain text
            // round-trips unchanged.
            c[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strStationName);
            c[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strStationLabel);
            c[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
            c[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strIconPath);
            c[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strReadyState);
            c[5] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strBusyState);
            c[6] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strErrorState);
            c[7] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strRemoteEnable);
            // Booleans are written as True or False, which Convert.ToBoolean reads back.
            c[8] = _bEnabled.ToString(CultureInfo.InvariantCulture);
            c[9] = _bAllowDisable.ToString(CultureInfo.InvariantCulture);
            c[10] = _iColumn.ToString(CultureInfo.InvariantCulture);
            c[11] = _iRow.ToString(CultureInfo.InvariantCulture);
            return StringHelper.CreateValues(c);
        }

        /// <summary>
        /// Sets the structure from a string on format "Name, Label, Description, Image, Ready, Busy, Error, Remote, Enable, Disable, Column, Row"
        /// </summary>
        /// <param name="newValue">The string from which the structure should be initialized</param>
        public void FillFromString(string newValue)
        {
            // Fields are assigned one by one, so if a later field fails to parse, the earlier
            // fields keep their new values when the exception leaves.
            try
            {
                string[] s;
                // After splitting, fields are taken from the same positions that ToString writes
                // them to.
                StringHelper.GetSubValues(newValue, out s);
                _strStationName = s[0].Trim('"');
                _strStationLabel = s[1].Trim('"');
                _strDescription = s[2].Trim('"');
                _strIconPath = s[3].Trim('"');
                _strReadyState = s[4].Trim('"');
                _strBusyState = s[5].Trim('"');
                _strErrorState = s[6].Trim('"');
                _strRemoteEnable = s[7].Trim('"');
                _bEnabled = Convert.ToBoolean(s[8], CultureInfo.InvariantCulture);
                _bAllowDisable = Convert.ToBoolean(s[9], CultureInfo.InvariantCulture);
                _iColumn = Convert.ToInt32(s[10], CultureInfo.InvariantCulture);
                _iRow = Convert.ToInt32(s[11], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "stationdata", e);
            }
        }

        #region overridden operators
        /// <summary>
        /// Two stations are equal only when all twelve fields serialize to the same text; names
        /// that differ only in letter case, as the constructor may store them, therefore compare
        /// unequal even though Name returns the same value for both.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // The type check rejects boxed values of any other type before the unboxing cast,
            // which would otherwise throw InvalidCastException.
            if (GetType() != obj.GetType()) { return false; }
            StationData rhs = (StationData)obj;
            return this.ToString() == rhs.ToString();
        }

        /// <summary>
        /// Hashing the same text that Equals compares keeps equal values on equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Both operators box their arguments and go through Equals, so they follow its text
        /// comparison exactly.
        /// </summary>
        public static bool operator ==(StationData value1, StationData value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(StationData value1, StationData value2)
        {
            return !value1.Equals(value2);
        }
        #endregion
    }
}

/*
 * Holds the gripper records read from the controller as structs with read-only properties.
 * GripValve has the close and open outputs, pulse lengths and button texts; GripSensor has a label
 * plus close and open inputs; GripSignal has a label plus a signal name. GripData has a tool code,
 * flags, a wait time, one valve and four sensors, and GripPart has a tool code and eight signals.
 * Each can be built from a controller UserDefined value by component index or refilled from text
 * with FillFromString, and ToString writes the same fields back in the same order, quoting strings
 * and formatting numbers with the invariant culture. Equality and hashing all go through ToString,
 * and every parse failure is rethrown as the exception built by StringHelper.CreateException from
 * the raw input and a type name.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Valve record with six fields in this order: close output, close pulse length, open output,
    /// open pulse length, close button text, open button text. The close pair always comes before
    /// the open pair in the constructor, FillFromString and ToString alike, so the three must be
    /// changed together.
    /// </summary>
    [Serializable]
    internal struct GripValve : IRapidData
    {
        [NonSerialized]
        private string _strOutputClose;
        [NonSerialized]
        private string _strOutputOpen;
        [NonSerialized]
        private double _dblPulseLenClose;
        [NonSerialized]
        private double _dblPulseLenOpen;
        [NonSerialized]
        private string _strOpenText;
        [NonSerialized]
        private string _strCloseText;

        /// <summary>
        /// Returns empty strings and zero pulse lengths. The local is never created with new, so it
        /// can only be returned because every field is assigned first; a field added to the struct
        /// must be set here too or this will not compile.
        /// </summary>
        public static GripValve Empty
        {
            get
            {
                GripValve valve;
                valve._strOutputClose = string.Empty;
                valve._dblPulseLenClose = 0.0;
                valve._strOutputOpen = string.Empty;
                valve._dblPulseLenOpen = 0.0;
                valve._strCloseText = string.Empty;
                valve._strOpenText = string.Empty;
                return valve;
            }
        }


        public string OutputClose
        {
            get
            {
                return _strOutputClose;
            }
        }

        public string OutputOpen
        {
            get
            {
                return _strOutputOpen;
            }
        }

        public double PulseLenOpen
        {
            get
            {
                return _dblPulseLenOpen;
            }
        }

        public double PulseLenClose
        {
            get
            {
                return _dblPulseLenClose;
            }
        }

        public string OpenButtonText
        {
            get
            {
                return _strOpenText;
            }
        }

        public string CloseButtonText
        {
            get
            {
                return _strCloseText;
            }
        }

        /// <summary>
        /// Reads components 0 to 5 by position, trimming quotes from strings and parsing numbers
        /// with the invariant culture, so 0.5 reads as 0.5 whatever the pendant's locale. Fewer
        /// than six components, a non-numeric pulse length or any other failure is rethrown via
        /// CreateException with the whole value's text.
        /// </summary>
        public GripValve(UserDefined value)
        {
            try
            {
                // Trim removes every leading and trailing double quote, not just one pair, so a
                // name that itself ends in a quote loses it.
                _strOutputClose = value.Components[0].ToString().Trim('\"');
                _dblPulseLenClose = Convert.ToDouble(value.Components[1].ToString(), CultureInfo.InvariantCulture);
                _strOutputOpen = value.Components[2].ToString().Trim('\"');
                _dblPulseLenOpen = Convert.ToDouble(value.Components[3].ToString(), CultureInfo.InvariantCulture);
                _strCloseText = value.Components[4].ToString().Trim('\"');
                _strOpenText = value.Components[5].ToString().Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "gripvalve", e);
            }
        }

        /// <summary>
        /// Builds six items and joins them with StringHelper.CreateValues, quoting the strings so
        /// the Trim calls on reading restore them. Example: close output A, pulse 0.2, open output
        /// B, pulse 0.3, texts Close and Open give the items "A", 0.2, "B", 0.3, "Close", "Open".
        /// </summary>
        public override string ToString()
        {
            string[] valuesGripValve = new string[6];
            valuesGripValve[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strOutputClose);
            valuesGripValve[1] = _dblPulseLenClose.ToString(CultureInfo.InvariantCulture);
            valuesGripValve[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strOutputOpen);
            valuesGripValve[3] = _dblPulseLenOpen.ToString(CultureInfo.InvariantCulture);
            valuesGripValve[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strCloseText);
            valuesGripValve[5] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strOpenText);
            return StringHelper.CreateValues(valuesGripValve);
        }

        /// <summary>
        /// Refills this value in place from text in the layout ToString writes; GetSubValues splits
        /// it and items 0 to 5 are read by index. Fields assigned before a failing item keep their
        /// new values when the exception is rethrown, so a failed call can leave the value partly
        /// updated.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] subvalues;
                StringHelper.GetSubValues(newValue, out subvalues);
                _strOutputClose = subvalues[0].Trim('\"');
                _dblPulseLenClose = Convert.ToDouble(subvalues[1], CultureInfo.InvariantCulture);
                _strOutputOpen = subvalues[2].Trim('\"');
                _dblPulseLenOpen = Convert.ToDouble(subvalues[3], CultureInfo.InvariantCulture);
                _strCloseText = subvalues[4].Trim('\"');
                _strOpenText = subvalues[5].Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "gripvalve", e);
            }
        }

        /// <summary>
        /// Null or a different runtime type gives false; otherwise the two ToString texts must
        /// match exactly. Since doubles are rewritten with the invariant culture, pulse lengths
        /// parsed from 0.50 and 0.5 give the same text and compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripValve value = (GripValve)obj;
            return ToString() == value.ToString();
        }

        /// <summary>
        /// Hashes the same text Equals compares, so equal values always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Boxes value2 into Equals, so == and != follow the text comparison.
        /// </summary>
        public static bool operator ==(GripValve value1, GripValve value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripValve value1, GripValve value2)
        {
            return !value1.Equals(value2);
        }
    }

    /// <summary>
    /// Sensor record: a label, then the close input, then the open input, items 0 to 2 in that
    /// order in every reader and in ToString.
    /// </summary>
    [Serializable]
    internal struct GripSensor : IRapidData
    {
        [NonSerialized]
        private string _strLabel;
        [NonSerialized]
        private string _strCloseInput;
        [NonSerialized]
        private string _strOpenInput;

        /// <summary>
        /// Reads components 0 to 2 by position and trims quotes; a missing component is rethrown
        /// via CreateException tagged gripsensor.
        /// </summary>
        public GripSensor(UserDefined value)
        {
            try
            {
                _strLabel = value.Components[0].ToString().Trim('\"');
                _strCloseInput = value.Components[1].ToString().Trim('\"');
                _strOpenInput = value.Components[2].ToString().Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "gripsensor", e);
            }
        }

        /// <summary>
        /// Splits the text with GetSubValues and reads items 0 to 2; as in GripValve, fields set
        /// before a failure stay changed.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] subvalues;
                StringHelper.GetSubValues(newValue, out subvalues);
                _strLabel = subvalues[0].Trim('\"');
                _strCloseInput = subvalues[1].Trim('\"');
                _strOpenInput = subvalues[2].Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "gripsensor", e);
            }
        }

        /// <summary>
        /// Writes label, close input and open input, each quoted, joined by CreateValues.
        /// </summary>
        public override string ToString()
        {
            string[] valuesGripSensor = new string[3];
            valuesGripSensor[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strLabel);
            valuesGripSensor[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strCloseInput);
            valuesGripSensor[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strOpenInput);
            return StringHelper.CreateValues(valuesGripSensor);
        }

        /// <summary>
        /// Empty strings for all three fields; like GripValve.Empty it compiles only because every
        /// field is assigned, so new fields must be added here.
        /// </summary>
        public static GripSensor Empty
        {
            get
            {
                GripSensor sensor;
                sensor._strLabel = string.Empty;
                sensor._strCloseInput = string.Empty;
                sensor._strOpenInput = string.Empty;
                return sensor;
            }
        }


        public string Label
        {
            get
            {
                return _strLabel;
            }
        }

        public string CloseSignal
        {
            get
            {
                return _strCloseInput;
            }
        }

        public string OpenSignal
        {
            get
            {
                return _strOpenInput;
            }
        }

        /// <summary>
        /// Same text rule as GripValve.Equals; string == is ordinal, so labels and signal names
        /// differing only in letter case are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripSensor value = (GripSensor)obj;
            return ToString() == value.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(GripSensor value1, GripSensor value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripSensor value1, GripSensor value2)
        {
            return !value1.Equals(value2);
        }
    }

    /// <summary>
    /// Pairs a label with a signal name; GripPart holds eight of these.
    /// </summary>
    [Serializable]
    internal struct GripSignal : IRapidData
    {
        [NonSerialized]
        private string _strLabel;
        [NonSerialized]
        private string _strSignalName;

        public string Label
        {
            get
            {
                return _strLabel;
            }
        }

        public string SignalName
        {
            get
            {
                return _strSignalName;
            }
        }

        /// <summary>
        /// Components 0 and 1 are the label and signal name with quotes trimmed; errors are
        /// rethrown tagged GripSignal.
        /// </summary>
        public GripSignal(UserDefined value)
        {
            try
            {
                _strLabel = value.Components[0].ToString().Trim('\"');
                _strSignalName = value.Components[1].ToString().Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "GripSignal", e);
            }
        }

        /// <summary>
        /// Both strings empty, so ToString gives two items that are each a pair of double quotes.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static GripSignal Empty
        {
            get
            {
                GripSignal signal;
                signal._strLabel = string.Empty;
                signal._strSignalName = string.Empty;
                return signal;
            }
        }

        /// <summary>
        /// Label first, then signal name, both quoted; FillFromString reads them back in this
        /// order.
        /// </summary>
        public override string ToString()
        {
            string[] valuesGripSignal = new string[2];
            valuesGripSignal[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strLabel);
            valuesGripSignal[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strSignalName);
            return StringHelper.CreateValues(valuesGripSignal);
        }

        /// <summary>
        /// Items 0 and 1 of the split text; fewer than two items fails on the index and is rethrown
        /// tagged GripSignal.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] subvalues;
                StringHelper.GetSubValues(newValue, out subvalues);
                _strLabel = subvalues[0].Trim('\"');
                _strSignalName = subvalues[1].Trim('\"');
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "GripSignal", e);
            }
        }

        /// <summary>
        /// Text equality over label and signal name.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripSignal value = (GripSignal)obj;
            return ToString() == value.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(GripSignal value1, GripSignal value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripSignal value1, GripSignal value2)
        {
            return !value1.Equals(value2);
        }
    }

    /// <summary>
    /// Full gripper record of eleven items: label, tool code, validated flag, wait time, two
    /// NoGhost flags, one GripValve and four GripSensor records. It also keeps the
    /// RapidVariablePath it was read from, which is not written into the text and so plays no part
    /// in equality or hashing.
    /// </summary>
    [Serializable]
    internal struct GripData : IRapidData
    {
        [NonSerialized]
        private string _strLabel;
        [NonSerialized]
        private int _iToolCode;
        [NonSerialized]
        private bool _bNoGhostSet;
        [NonSerialized]
        private bool _bNoGhostCheck;
        [NonSerialized]
        private bool _bValidated;
        [NonSerialized]
        private double _dblWaitTime;
        [NonSerialized]
        private GripValve _valve;
        [NonSerialized]
        private GripSensor[] _sensors;
        [NonSerialized]
        private RapidVariablePath _rvpVariable;

        public string Label
        {
            get
            {
                return _strLabel;
            }
        }

        public int ToolCode
        {
            get
            {
                return _iToolCode;
            }
        }

        public bool IsValidated
        {
            get
            {
                return _bValidated;
            }
        }

        public GripValve Valve
        {
            get
            {
                return _valve;
            }
        }

        /// <summary>
        /// Returns a copy of the array; GripSensor is a struct, so the elements are copied too and
        /// changes to the result never reach this record. Throws if _sensors is null, as in
        /// default(GripData), but not on Empty or a parsed value.
        /// </summary>
        public GripSensor[] GetSensors()
        {
            return (GripSensor[])(_sensors.Clone());
        }

        internal RapidVariablePath VariablePath
        {
            get
            {
                return _rvpVariable;
            }
        }

        /// <summary>
        /// Reads components by position: 0 label, 1 tool code, 2 validated, 3 wait time, 4 and 5
        /// the NoGhost flags, 6 the valve, 7 to 10 the sensors. Components 6 to 10 must be
        /// UserDefined or the cast fails; an error inside GripValve or GripSensor is already
        /// wrapped there and is wrapped again here with the whole record's text. Convert.ToBoolean
        /// accepts True and False in any letter case.
        /// </summary>
        internal GripData(RapidVariablePath path, UserDefined value)
        {
            try
            {
                _strLabel = value.Components[0].ToString().Trim('\"');
                _iToolCode = Convert.ToInt32(value.Components[1].ToString(), CultureInfo.InvariantCulture);
                _bValidated = Convert.ToBoolean(value.Components[2].ToString(), CultureInfo.InvariantCulture);
                _dblWaitTime = Convert.ToDouble(value.Components[3].ToString(), CultureInfo.InvariantCulture);
                _bNoGhostSet = Convert.ToBoolean(value.Components[4].ToString(), CultureInfo.InvariantCulture);
                _bNoGhostCheck = Convert.ToBoolean(value.Components[5].ToString(), CultureInfo.InvariantCulture);
                _valve = new GripValve((UserDefined)value.Components[6]);
                _sensors = new GripSensor[4];
                _sensors[0] = new GripSensor((UserDefined)value.Components[7]);
                _sensors[1] = new GripSensor((UserDefined)value.Components[8]);
                _sensors[2] = new GripSensor((UserDefined)value.Components[9]);
                _sensors[3] = new GripSensor((UserDefined)value.Components[10]);
                // The path is stored only after every component parsed; on failure the constructor
                // throws and no value is produced.
                _rvpVariable = path;
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "GripData", e);
            }
        }

        /// <summary>
        /// Starts from new GripData() and sets every field, so the sensors are a four-item array of
        /// empty sensors and the path is RapidVariablePath.Empty rather than null, which lets
        /// ToString and GetSensors run on it.
        /// </summary>
        public static GripData Empty
        {
            get
            {
                GripData data = new GripData();
                data._strLabel = string.Empty;
                data._iToolCode = 0;
                data._bValidated = false;
                data._bNoGhostSet = false;
                data._bNoGhostCheck = false;
                data._dblWaitTime = 0.0;
                data._valve = GripValve.Empty;
                data._sensors = new GripSensor[4];
                data._sensors[0] = GripSensor.Empty;
                data._sensors[1] = GripSensor.Empty;
                data._sensors[2] = GripSensor.Empty;
                data._sensors[3] = GripSensor.Empty;
                data._rvpVariable = RapidVariablePath.Empty;
                return data;
            }
        }

        /// <summary>
        /// Writes eleven items in the constructor's order; items 6 to 10 are the nested records'
        /// own ToString texts. bool.ToString writes True or False, which Convert.ToBoolean reads
        /// back.
        /// </summary>
        public override string ToString()
        {
            string[] valuesGripData = new string[11];
            valuesGripData[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strLabel);
            valuesGripData[1] = _iToolCode.ToString(CultureInfo.InvariantCulture);
            valuesGripData[2] = _bValidated.ToString(CultureInfo.InvariantCulture);
            valuesGripData[3] = _dblWaitTime.ToString(CultureInfo.InvariantCulture);
            valuesGripData[4] = _bNoGhostSet.ToString(CultureInfo.InvariantCulture);
            valuesGripData[5] = _bNoGhostCheck.ToString(CultureInfo.InvariantCulture);
            valuesGripData[6] = _valve.ToString();
            valuesGripData[7] = _sensors[0].ToString();
            valuesGripData[8] = _sensors[1].ToString();
            valuesGripData[9] = _sensors[2].ToString();
            valuesGripData[10] = _sensors[3].ToString();
            return StringHelper.CreateValues(valuesGripData);
        }

        /// <summary>
        /// Reads text in the ToString layout by consuming s from the front: s starts as what
        /// GetInternalData returns for the whole text, each GetNextData call takes the next piece,
        /// six scalars cut at commas and then each nested record cut at ']'. The reads must stay in
        /// exactly the written order, since each call shortens s for the next.
        /// </summary>
        public void FillFromString(string newValue)
        {
            try
            {
                string s = StringHelper.GetInternalData(newValue);
                _strLabel = StringHelper.GetNextData(ref s, ',', 1, false).Trim('\"');
                _iToolCode = Convert.ToInt32(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                _bValidated = Convert.ToBoolean(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                _dblWaitTime = Convert.ToDouble(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                _bNoGhostSet = Convert.ToBoolean(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                _bNoGhostCheck = Convert.ToBoolean(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                // The valve starts as a default value and is then filled from its own piece, which
                // GripValve.FillFromString splits into six items.
                _valve = new GripValve();
                _valve.FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
                // The array is re-created with four items every time; any text left in s after the
                // fourth sensor is never read.
                _sensors = new GripSensor[4];
                _sensors[0] = new GripSensor();
                _sensors[0].FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
                _sensors[1] = new GripSensor();
                _sensors[1].FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
                _sensors[2] = new GripSensor();
                _sensors[2].FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
                _sensors[3] = new GripSensor();
                _sensors[3].FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "GripData", e);
            }
        }

        /// <summary>
        /// Compares the full nested text, so a difference in any sensor or in the valve makes
        /// records unequal, while the variable path is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripData value = (GripData)obj;
            return ToString() == value.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(GripData value1, GripData value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripData value1, GripData value2)
        {
            return !value1.Equals(value2);
        }
    }

    /// <summary>
    /// Part record: label, tool code and eight GripSignal entries, ten text items in all, plus the
    /// RapidVariablePath it came from, which stays outside the text.
    /// </summary>
    [Serializable]
    internal struct GripPart : IRapidData
    {
        [NonSerialized]
        private string _strLabel;
        [NonSerialized]
        private int _iToolCode;
        [NonSerialized]
        private GripSignal[] _sensors;
        [NonSerialized]
        private RapidVariablePath _rvpVariable;

        public string Label
        {
            get
            {
                return _strLabel;
            }
        }

        public int ToolCode
        {
            get
            {
                return _iToolCode;
            }
        }

        /// <summary>
        /// Returns a copy of the eight signals, so changes to it do not reach this record.
        /// </summary>
        public GripSignal[] GetSensors()
        {
            return (GripSignal[])(_sensors.Clone());
        }

        internal RapidVariablePath VariablePath
        {
            get
            {
                return _rvpVariable;
            }
        }

        /// <summary>
        /// Components 2 to 9 become signals 0 to 7, signal i coming from component i + 2; a record
        /// with fewer than ten components fails on the index and is rethrown tagged GripPart.
        /// </summary>
        internal GripPart(RapidVariablePath path, UserDefined value)
        {
            int i;
            try
            {
                _strLabel = value.Components[0].ToString().Trim('\"');
                _iToolCode = Convert.ToInt32(value.Components[1].ToString(), CultureInfo.InvariantCulture);
                _sensors = new GripSignal[8];

                for (i = 0; i < 8; i++)
                    _sensors[i] = new GripSignal((UserDefined)value.Components[i + 2]);

                _rvpVariable = path;
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "GripPart", e);
            }
        }

        /// <summary>
        /// Eight empty signals, so ToString on it still writes all ten items.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static GripPart Empty
        {
            get
            {
                GripPart data = new GripPart();
                data._strLabel = string.Empty;
                data._iToolCode = 0;
                data._sensors = new GripSignal[8];

                for (int n = 0; n < 8; n++)
                    data._sensors[n] = GripSignal.Empty;

                data._rvpVariable = RapidVariablePath.Empty;
                return data;
            }
        }

        /// <summary>
        /// The eight signals go to items 2 to 9, the same offset of two the constructor uses.
        /// </summary>
        public override string ToString()
        {
            string[] valuesGripPart = new string[10];
            valuesGripPart[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strLabel);
            valuesGripPart[1] = _iToolCode.ToString(CultureInfo.InvariantCulture);
            valuesGripPart[2] = _sensors[0].ToString();
            valuesGripPart[3] = _sensors[1].ToString();
            valuesGripPart[4] = _sensors[2].ToString();
            valuesGripPart[5] = _sensors[3].ToString();
            valuesGripPart[6] = _sensors[4].ToString();
            valuesGripPart[7] = _sensors[5].ToString();
            valuesGripPart[8] = _sensors[6].ToString();
            valuesGripPart[9] = _sensors[7].ToString();
            return StringHelper.CreateValues(valuesGripPart);
        }

        /// <summary>
        /// Reads label and tool code at commas, then eight signals each cut at ']' in order; as in
        /// GripData.FillFromString each GetNextData call removes what it returns from s, and fields
        /// set before a failure stay changed.
        /// </summary>
        public void FillFromString(string newValue)
        {
            int i;
            try
            {
                string s = StringHelper.GetInternalData(newValue);
                _strLabel = StringHelper.GetNextData(ref s, ',', 1, false).Trim('\"');
                _iToolCode = Convert.ToInt32(StringHelper.GetNextData(ref s, ',', 1, false), CultureInfo.InvariantCulture);
                _sensors = new GripSignal[8];

                for (i = 0; i < 8; i++)
                {
                    _sensors[i] = new GripSignal();
                    _sensors[i].FillFromString(StringHelper.GetNextData(ref s, ']', 1, true));
                }
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "GripPart", e);
            }
        }

        /// <summary>
        /// Text equality over label, tool code and all eight signals; the variable path is not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripPart value = (GripPart)obj;
            return ToString() == value.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(GripPart value1, GripPart value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripPart value1, GripPart value2)
        {
            return !value1.Equals(value2);
        }
    }
}

/*
 * Maps RAPID gripper records between controller data and text. GripSequence is filled either from
 * a UserDefined value, reading nine components in a fixed order, or from a string split by
 * StringHelper.GetSubValues. ToString rebuilds the nine-value text through
 * StringHelper.CreateValues, so the component order must match on both sides. Equality and hashing
 * compare those ToString results. GripSequenceList pairs a RAPID variable path with a shared
 * collection of sequences.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Controllers;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Every field is marked NonSerialized, so runtime serialization of this struct carries none of
    /// its values.
    /// </summary>
    [Serializable]
    internal struct GripSequence:IRapidData
    {
        [NonSerialized]
        private Int32 _gripAction;
        [NonSerialized]
        private GripPosition _gripPosition;
        [NonSerialized]
        private string _strWaittime;
        [NonSerialized]
        private string[] _strActuators;

        /// <summary>
        /// The grip action.
        /// </summary>
        public int GripAction
        {
            get
            {
                return _gripAction;
            }
        }

        /// <summary>
        /// The grip position (open/close)
        /// </summary>
        public GripPosition GripPosition
        {
            get
            {
                return _gripPosition;
            }
        }

        /// <summary>
        /// Returns a copy of the six-entry array, so callers cannot change the stored actuator
        /// names through the returned array.
        /// </summary>
        public string[] GetActuators()
        {
            return (string[])_strActuators.Clone();
        }

        public string WaitingTime
        {
            get
            {
                return _strWaittime;
            }
        }

        #region ctor
        /// <summary>
        /// Constructor.
        /// Creates the structure using the values given in a UserDefined data
        /// structure.
        /// The UserDefined data structure must have this layout:
        /// <br/>GripSequence {grip_position, grip_action, actuator1,..., actuator6}
        /// </summary>
        /// <param name="value">RAPID data</param>
        public GripSequence(UserDefined value)
        {
            try
            {
                // Component 0 is read as an integer and cast to GripPosition; the cast does not
                // check the value against the defined members. Component 1 is the action number.
                // Both parse with the invariant culture, so the text must use plain digits with no
                // culture-specific separators.
                this._gripPosition = (GripPosition) Convert.ToInt32(value.Components[0].ToString(), CultureInfo.InvariantCulture);
                this._gripAction = Convert.ToInt32(value.Components[1].ToString(), CultureInfo.InvariantCulture);

                _strActuators = new string[6];
                // Components 2 to 7 hold the six actuator names, and component 8 is the waiting
                // time. Trim strips the double quotes RAPID puts around strings, e.g. "Valve1"
                // becomes Valve1.
                for (int i = 0; i < 6; i++)
                {
                    _strActuators[i] = value.Components[i + 2].ToString().Trim('"');
                }
                this._strWaittime = value.Components[8].ToString().Trim('"');
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing component or non-numeric text, is wrapped by
                // StringHelper.CreateException together with the raw value and the type name.
                throw StringHelper.CreateException(value.ToString(), "GripSequence", ex);
            }

        }
        #endregion ctor

        /// <summary>
        /// Creates an empty <code>GripSequence</code>.
        /// Use when ceating a <code>GripSequence</code> from GUI.
        /// </summary>
        public static GripSequence Empty
        {
            get
            {
                // Builds a fully initialised value for the GUI. Six empty actuator strings and an
                // empty waiting time mean ToString, Equals and GetActuators never meet a null
                // array or field.
                GripSequence newSeq = new GripSequence();
                newSeq._gripPosition = GripPosition.Close;
                newSeq._gripAction = 0;
                newSeq._strActuators = new string[6] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                newSeq._strWaittime = string.Empty;
                return newSeq;
            }
        }

        /// <summary>
        /// Gets a string representation of the values.
        /// User when saving/sending this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes the nine values in the same order the constructor reads them: the position as
            // its integer value, then the action, the six actuators wrapped in double quotes, and
            // the waiting time without quotes. Example: action 3, actuator A followed by five
            // empty ones, and wait time 1.5 give the values [position, 3, "A", "", "", "", "", "",
            // 1.5].
            string[] strValues = new string[9];
            strValues[0] = ((Int32)_gripPosition).ToString(CultureInfo.InvariantCulture);
            strValues[1] = _gripAction.ToString(CultureInfo.InvariantCulture);
            strValues[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[0]);
            strValues[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[1]);
            strValues[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[2]);
            strValues[5] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[3]);
            strValues[6] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[4]);
            strValues[7] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strActuators[5]);
            strValues[8] = _strWaittime;
            return StringHelper.CreateValues(strValues);
        }

        #region IRapidData Members
        /// <summary>
        /// Fill the structure form values given in a string.
        /// The format must be GripSequence {grip_position, grip_action, actuator1,..., actuator6}
        /// </summary>
        /// <param name="newValue">string representation of GripSequence</param>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] strValues;
                // GetSubValues splits the text into its values. Indexes 0 to 8 follow the same
                // layout as the UserDefined constructor, and the actuator and waiting-time strings
                // are stored exactly as GetSubValues returns them.
                StringHelper.GetSubValues(newValue, out strValues);
                this._gripPosition = (GripPosition) Convert.ToInt32(strValues[0], CultureInfo.InvariantCulture);
                this._gripAction = Convert.ToInt32(strValues[1], CultureInfo.InvariantCulture);

                _strActuators = new string[6];
                for (int i = 0; i < 6; i++)
                {
                    _strActuators[i] = strValues[i + 2];
                }
                this._strWaittime = strValues[8];
            }
            catch (Exception ex)
            {
                // A string with fewer than nine values, or with numbers that cannot be parsed,
                // ends here and is wrapped with the input text.
                throw StringHelper.CreateException(newValue, "GripSequence", ex);
            }

        }

        #endregion IRapidData Members

        #region equals & gethashcode
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripSequence other = (GripSequence)obj;
            // Two sequences are equal when their text forms match, so position, action, every
            // actuator and the waiting time must all agree. GetHashCode uses the same text, so
            // equal values hash alike.
            return this.ToString() == other.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public static bool operator ==(GripSequence value1, GripSequence value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripSequence value1, GripSequence value2)
        {
            return !value1.Equals(value2);
        }
        #endregion equals & gethashcode
    }

    #region GripSequenceList
    #region class GripSequenceList
    /// <summary>
    /// Class representation of RAPID data strucrure
    /// GripSequenceList.
    /// </summary>
    internal struct GripSequenceList
    {
        #region Private Members

        /// <summary>
        /// Collection of GripSequence.
        /// </summary>
        private Collection<GripSequence> _liSequence;
        /// <summary>
        /// Path of the RAPID variable this list belongs to; it is set once, in the constructor.
        /// </summary>
        private readonly RapidVariablePath _rvpVariable;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="path">The path of variable</param>
        /// <param name="seqList">Collection of sequences</param>
        internal GripSequenceList(RapidVariablePath path, ref Collection<GripSequence> seqList)
        {
            try
            {
                _rvpVariable = path;
                // Stores the caller's collection instance itself, not a copy. Sequences added or
                // removed through Sequences are therefore seen by the caller, and the other way
                // round.
                _liSequence = seqList;
            }
            catch (Exception ex)
            {
                throw StringHelper.CreateException(path.ToString(), "GripSequenceList", ex);
            }

        }

        #endregion Constructors

        #region equals & gethashcode
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            GripSequenceList other = (GripSequenceList)obj;
            return object.Equals(_rvpVariable, other._rvpVariable) && SameSequences(_liSequence, other._liSequence);
        }

        private static bool SameSequences(Collection<GripSequence> first, Collection<GripSequence> second)
        {
            if (object.ReferenceEquals(first, second))
                return true;
            if (first == null || second == null || first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
            {
                if (!first[i].Equals(second[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return object.ReferenceEquals(_rvpVariable, null) ? 0 : _rvpVariable.GetHashCode();
        }

        public static bool operator ==(GripSequenceList value1, GripSequenceList value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(GripSequenceList value1, GripSequenceList value2)
        {
            return !value1.Equals(value2);
        }
        #endregion

        /// <summary>
        /// Collection of sequences.
        /// </summary>
        public Collection<GripSequence> Sequences
        {
            get
            {
                return _liSequence;
            }
        }

        internal RapidVariablePath VariablePath
        {
            get
            {
                return _rvpVariable;
            }
        }
    }
    #endregion END class GripSequenceList
    #endregion END GripSequenceList
}

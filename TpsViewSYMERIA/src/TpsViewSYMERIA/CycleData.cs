/*
 * Holds one production cycle read from one element of a controller record array: name, image,
 * index, cycle type, set and actual run counts, interval, and the index to continue with. Text
 * conversion covers only these eight fields. The array position and the list of involved tasks
 * live only in memory, set by the constructor and by AddTaskNames. Equality looks at name, type
 * and index alone. Empty is built once by the static constructor, and its array position of -1
 * marks it as belonging to no element.
 */
namespace TpsViewSYMERIA
{
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Helper;
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;

    internal struct CycleData : IRapidData
    {
        /// <summary>
        /// Position of this cycle in the controller array; it is never serialized, so
        /// FillFromString leaves it as it was.
        /// </summary>
        private int _iArrayIndex;
        private string _strName;
        private string _strImage;
        private int _iIndex;
        private CycleType _ctCycleType;
        private int _iNoOfExecCyclesSet;
        private int _iInterval;
        private int _iContIndex;
        private int _iNoOfExecCyclesAct;
        /// <summary>
        /// Uppercase task names, filled only through AddTaskNames. The struct holds only a
        /// reference to the collection, so every copy of a CycleData shares it, and names added
        /// through one copy appear in all of them.
        /// </summary>
        private Collection<string> _liTaskList;

        public int ArrayIndex
        {
            get
            {
                return _iArrayIndex;
            }
        }

        /// <summary>
        /// Gets the cycle name
        /// </summary>
        public string Name
        {
            get
            {
                return _strName;
            }
        }

        /// <summary>
        /// Gets the cycle image
        /// </summary>
        public string Image
        {
            get
            {
                return _strImage;
            }
        }

        /// <summary>
        /// Gets the cycle index
        /// </summary>
        public int Index
        {
            get
            {
                return _iIndex;
            }
        }

        /// <summary>
        /// Gets or sets the type of cycle (one cycle or continuous)
        /// </summary>
        public CycleType CycleType
        {
            get
            {
                return _ctCycleType;
            }
            set
            {
                _ctCycleType = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of cycles to run (only used for one cycle)
        /// </summary>
        public int NoOfExecCycles
        {
            get
            {
                return _iNoOfExecCyclesSet;
            }
            set
            {
                _iNoOfExecCyclesSet = value;
            }
        }

        /// <summary>
        /// Gets or sets the interval between cycles (only used for one cycle)
        /// </summary>
        public int Interval
        {
            get
            {
                return _iInterval;
            }
            set
            {
                _iInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the cycle to continue with when finished
        /// </summary>
        public int ContinueIndex
        {
            get
            {
                return _iContIndex;
            }
            set
            {
                _iContIndex = value;
            }
        }

        /// <summary>
        /// Gets the actual number of executed cycles
        /// </summary>
        public int CurrentCycleCount
        {
            get
            {
                return _iNoOfExecCyclesAct;
            }
        }

        /// <summary>
        /// Gets the number of tasks involved
        /// </summary>
        public int TaskCount
        {
            get
            {
                // Throws NullReferenceException when the list is null, as in default(CycleData);
                // values from the constructor or from Empty always have a list.
                return _liTaskList.Count;
            }
        }

        /// <summary>
        /// Initializes a cycle data structure using a user defined rapid variable
        /// </summary>
        /// <param name="arrayIndex">the array index in the rapid record</param>
        /// <param name="value">the rapid user defined structure</param>
        public CycleData(int arrayIndex, UserDefined value)
        {
            // Components 0 and 1 are texts, and components 2 to 7 are integers, all read by fixed
            // position.
            try
            {
                _iArrayIndex = arrayIndex;
                _strName = value.Components[0].ToString().Trim('"');
                _strImage = value.Components[1].ToString().Trim('"');
                _iIndex = Convert.ToInt32(value.Components[2].ToString(), CultureInfo.InvariantCulture);
                // The integer is cast to CycleType without a range check, so a number that matches
                // no named member is kept as is, and ToString writes it back unchanged.
                _ctCycleType = (CycleType)Convert.ToInt32(value.Components[3].ToString(), CultureInfo.InvariantCulture);
                _iNoOfExecCyclesSet = Convert.ToInt32(value.Components[4].ToString(), CultureInfo.InvariantCulture);
                _iInterval = Convert.ToInt32(value.Components[5].ToString(), CultureInfo.InvariantCulture);
                _iContIndex = Convert.ToInt32(value.Components[6].ToString(), CultureInfo.InvariantCulture);
                _iNoOfExecCyclesAct = Convert.ToInt32(value.Components[7].ToString(), CultureInfo.InvariantCulture);
                // Each constructed cycle starts with its own empty task list; tasks are added
                // afterwards through AddTaskNames.
                _liTaskList = new Collection<string>();
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(value.ToString(), "cycledata", e);
            }
        }

        /// <summary>
        /// Set once by the static constructor; each read yields a copy, but all copies share the
        /// one task collection created there.
        /// </summary>
        public static CycleData Empty;

        /// <summary>
        /// Converts the structure to a string on format "Name, Image, Index, CycleType, NoOfExecCycles, Interval, ContinueIndex, CurrentNoOfExecCycles"
        /// </summary>
        /// <returns>The converted string</returns>
        public override string ToString()
        {
            // Writes eight fields and leaves out the array index and the task list, so the text
            // carries neither.
            string[] c = new string[8];

            c[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strName);
            c[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strImage);
            c[2] = _iIndex.ToString(CultureInfo.InvariantCulture);
            // CycleType goes out as its integer value, which is the form both readers cast back
            // from.
            c[3] = ((int)_ctCycleType).ToString(CultureInfo.InvariantCulture);
            c[4] = _iNoOfExecCyclesSet.ToString(CultureInfo.InvariantCulture);
            c[5] = _iInterval.ToString(CultureInfo.InvariantCulture);
            c[6] = _iContIndex.ToString(CultureInfo.InvariantCulture);
            c[7] = _iNoOfExecCyclesAct.ToString(CultureInfo.InvariantCulture);
            return StringHelper.CreateValues(c);
        }

        /// <summary>
        /// Initializes the structure from a string on format "Name, Image, Index, CycleType, NoOfExecCycles, Interval, ContinueIndex, CurrentNoOfExecCycles"
        /// </summary>
        /// <param name="newValue">The string to initialize from</param>
        public void FillFromString(string newValue)
        {
            try
            {
                string[] c;
                // Reads the same eight positions that ToString writes; the task list and the array
                // index keep their current values.
                StringHelper.GetSubValues(newValue, out c);
                _strName = c[0].Trim('"');
                _strImage = c[1].Trim('"');
                _iIndex = Convert.ToInt32(c[2], CultureInfo.InvariantCulture);
                _ctCycleType = (CycleType)Convert.ToInt32(c[3], CultureInfo.InvariantCulture);
                _iNoOfExecCyclesSet = Convert.ToInt32(c[4], CultureInfo.InvariantCulture);
                _iInterval = Convert.ToInt32(c[5], CultureInfo.InvariantCulture);
                _iContIndex = Convert.ToInt32(c[6], CultureInfo.InvariantCulture);
                _iNoOfExecCyclesAct = Convert.ToInt32(c[7], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw StringHelper.CreateException(newValue, "cycledata", e);
            }
        }

        #region overridden operators
        /// <summary>
        /// Only name, cycle type and index are compared, so two cycles that differ in run counts,
        /// interval or tasks are still equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (GetType() != obj.GetType()) { return false; }
            CycleData rhs = (CycleData)obj;
            return this._strName == rhs._strName && this._ctCycleType == rhs._ctCycleType && this._iIndex == rhs._iIndex;
        }

        public override int GetHashCode()
        {
            return (this._strName == null ? 0 : this._strName.GetHashCode()) ^ ((int)this._ctCycleType * 397) ^ this._iIndex;
        }

        public static bool operator ==(CycleData value1, CycleData value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(CycleData value1, CycleData value2)
        {
            return !value1.Equals(value2);
        }

        #endregion

        /// <summary>
        /// Returns whether or not a given task is involved in this cycle or not
        /// </summary>
        /// <param name="taskName">The name of the task to check</param>
        /// <returns>True if the task is involved, otherwise false</returns>
        public bool InTaskList(string taskName)
        {
            // Both sides are compared in uppercase, so after AddTaskNames("rob1", "ROB2") the call
            // InTaskList("Rob1") returns true. A null or empty list returns false before the
            // argument is touched.
            return _liTaskList != null && _liTaskList.Count > 0 && _liTaskList.IndexOf(taskName.ToUpper(CultureInfo.InvariantCulture)) > -1;
        }

        /// <summary>
        /// Adds task names to the list of involved tasks
        /// </summary>
        /// <param name="task1">A task to add</param>
        /// <param name="task2">Another task to add</param>
        public void AddTaskNames(string task1, string task2)
        {
            // A value whose list is null, such as default(CycleData), gets a new list here on
            // first use, and only that copy sees it.
            if (_liTaskList == null) { _liTaskList = new Collection<string>(); }
            // Names are uppercased before the duplicate check, so AddTaskNames("rob1", "ROB1")
            // stores a single ROB1; a null argument throws NullReferenceException.
            if (_liTaskList.IndexOf(task1.ToUpper(CultureInfo.InvariantCulture)) == -1) { _liTaskList.Add(task1.ToUpper(CultureInfo.InvariantCulture)); }
            if (_liTaskList.IndexOf(task2.ToUpper(CultureInfo.InvariantCulture)) == -1) { _liTaskList.Add(task2.ToUpper(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Runs once before Empty is first used; the -1 array index marks a cycle tied to no array
        /// element, and the cycle type is set to Continuous.
        /// </summary>
        static CycleData()
        {
            // default(CycleData) starts with every field zeroed or null, so the fields can be set
            // one by one before the value is copied into Empty.
            CycleData empty = default(CycleData);
            empty._strName = string.Empty;
            empty._strImage = string.Empty;
            empty._iIndex = 0;
            empty._ctCycleType = CycleType.Continuous;
            empty._iNoOfExecCyclesSet = 0;
            empty._iInterval = 0;
            empty._iContIndex = 0;
            empty._iNoOfExecCyclesAct = 0;
            empty._iArrayIndex = -1;
            empty._liTaskList = new Collection<string>();
            Empty = empty;
        }
    }
}

/*
 * Holds one menu entry read from a ten-component controller record and converts it both ways. The
 * internal constructor reads the components of a UserDefined value, and FillFromString reads the
 * same ten fields from text. ToString writes them back in the same order, with the five string
 * fields in double quotes. The task list is kept twice: as a trimmed, upper-cased, colon-separated
 * string and as the array it splits into. InTaskList and IsTaskListEqual read that array, and
 * Equals builds on IsTaskListEqual. Every parse failure is rethrown through
 * StringHelper.CreateException together with the offending value.
 */
using System;
using String = System.String;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Globalization;
using DRAVEVIO.Robotics.Helper;

namespace TpsViewSYMERIA
{
    /// <summary>
    /// Holds a row of data in the rmqmenu package. It is possible to convert a 
    /// MenuData variable to a UserDefined variable and vice versa.
    /// </summary>
    internal struct MenuData : IRapidData
    {
        private string _strDescription;
        private string _strCategory;
        private string _strImage;
        private string _strProcName;
        /// <summary>
        /// Must always match _strTaskListArray, which is its Split(':'); every path that sets one
        /// sets the other.
        /// </summary>
        private string _strTaskList;
        /// <summary>
        /// Null in a default(MenuData), which is why InTaskList and IsTaskListEqual test it for
        /// null before use.
        /// </summary>
        private string[] _strTaskListArray;
        private int _iValidPosition;
        private bool _bRunInAutoMode;
        private int _iProgCode;
        private MenuDataType _mdtMenuType;
        private int _iMinUserLevel;
        /// <summary>
        /// True when _strTaskList is null or empty; a split of an empty string still yields one
        /// empty element, so the array length alone cannot tell this.
        /// </summary>
        private bool _bTaskListEmpty;
        private RapidVariablePath _rvpVariablePath;
        /// <summary>
        /// Filled by the static constructor so callers get non-null strings and a one-element task
        /// array instead of the nulls of default(MenuData).
        /// </summary>
        public static MenuData Empty;

        /// <summary>
        /// Get Description field as string.
        /// </summary>
        public string Description { get { return _strDescription; } }

        /// <summary>
        /// Get Category field as string.
        /// </summary>
        public string Category { get { return _strCategory; } }

        /// <summary>
        /// Get image name.
        /// </summary>
        public string Image { get { return _strImage; } }

        /// <summary>
        /// Get name of the procedure.
        /// </summary>
        public string ProcName { get { return _strProcName; } }

        /// <summary>
        /// Get task list as array.
        /// </summary>
        /// <returns>The tasks in the tasklist.</returns>
        public string[] GetTaskList()
        {
            // A copy is returned so a caller changing the array cannot make it disagree with
            // _strTaskList.
            return _strTaskListArray == null ? new string[0] : (string[])_strTaskListArray.Clone();
        }

        /// <summary>
        /// Get task list as string.
        /// </summary>
        public string TaskListAsString { get { return _strTaskList; } }

        /// <summary>
        /// Get information about if task list is empty.
        /// </summary>
        public bool TaskListEmpty { get { return _bTaskListEmpty; } }

        /// <summary>
        /// Get valid vision position.
        /// </summary>
        public int ValidPosition { get { return _iValidPosition; } }

        /// <summary>
        /// Get autmatic flag.
        /// </summary>
        public bool RunInAutoMode { get { return _bRunInAutoMode; } }

        /// <summary>
        /// Get program code.
        /// </summary>
        public int ProgCode { get { return _iProgCode; } }

        /// <summary>
        /// Get procedure type.
        /// </summary>
        public MenuDataType MenuType { get { return _mdtMenuType; } }

        /// <summary>
        /// Get minimum user level.
        /// </summary>
        public int MinUserLevel { get { return _iMinUserLevel; } }

        /// <summary>
        /// Get variable path.
        /// </summary>
        internal RapidVariablePath VariablePath { get { return _rvpVariablePath; } }

        /// <summary>
        /// Constructs a new instance of the MenuData type.
        /// </summary>
        /// <param name="value">The user defined rapid variable to assign 
        /// MenuData struct fields to.</param>
        /// <param name="path">The variable path to where the MenuData 
        /// variable is located.</param>
        internal MenuData
            (
            UserDefined value,
            RapidVariablePath path
            )
        {
            try
            {
                _bTaskListEmpty = true;
                // Components are read by fixed position 0 to 9: description, category, image,
                // procedure name, task list, valid position, auto flag, program code, menu type,
                // minimum user level; string components arrive quoted, so the quotes are trimmed.
                _strDescription = value.Components[0].ToString().Trim('"');
                _strCategory = value.Components[1].ToString().Trim('"');
                _strImage = value.Components[2].ToString().Trim('"');
                _strProcName = value.Components[3].ToString().Trim('"');
                // Quotes, then surrounding spaces, are removed and the result is upper-cased
                // invariantly, e.g. "\" t_rob1:t_rob2 \"" becomes "T_ROB1:T_ROB2".
                _strTaskList = value.Components[4].ToString().Trim('"')
                    .Trim().ToUpper(CultureInfo.InvariantCulture);
                _iValidPosition = Convert.ToInt32(value.Components[5].ToString(),
                    CultureInfo.InvariantCulture);
                // Convert.ToBoolean accepts "TRUE" or "FALSE" in any letter case; any other text
                // throws a FormatException, which the outer catch wraps.
                _bRunInAutoMode = Convert.ToBoolean(value.Components[6].ToString(),
                    CultureInfo.InvariantCulture);
                _iProgCode = Convert.ToInt32(value.Components[7].ToString(),
                    CultureInfo.InvariantCulture);
                try
                {
                    //This try..catch is only in place to prevent exceptions 
                    //when constructing a MenuData with data from a menuItem of 
                    //a package of an earlier version than current version.
                    //Constructing a MenuData is always from a menuItem.
                    _mdtMenuType = (MenuDataType)Convert.ToInt32
                        (
                        value.Components[8].ToString(),
                        CultureInfo.InvariantCulture
                        );
                }
                catch (FormatException)
                {
                    // Only a non-numeric menu type falls back to Service1; a number outside the
                    // enum is still cast without error, and a missing component reaches the outer
                    // catch instead.
                    _mdtMenuType = MenuDataType.Service1;
                }
                _iMinUserLevel = Convert.ToInt32(value.Components[9].ToString(),
                    CultureInfo.InvariantCulture);
                _rvpVariablePath = path;
                // "T_ROB1:T_ROB2" splits into ["T_ROB1", "T_ROB2"]; an empty list gives [""], and
                // the flag below marks that case.
                _strTaskListArray = _strTaskList.Split(':');
                //Set up flag for if tasklist empty or not.
                _bTaskListEmpty = String.IsNullOrEmpty(_strTaskList);
            }
            catch (Exception e)
            {
                // Any failure in the block, including a record with fewer than ten components,
                // surfaces as the exception built here from the whole record text.
                throw StringHelper.CreateException(value.ToString(),
                    "menudata", e);
            }
        }

        /// <summary>
        /// Constructs a new instance of the MenuData type.
        /// </summary>
        /// <param name="taskList">The tasks MenuData instance will be valid in.</param>
        public MenuData(string taskList)
        {
            // Builds an entry that only carries a task list, with empty strings, -1 numbers and no
            // variable path, matching Empty apart from the list.
            _strDescription = String.Empty;
            _strCategory = String.Empty;
            _strImage = String.Empty;
            _strProcName = String.Empty;
            // Kept exactly as given, not trimmed or upper-cased as the parsing paths do; a null
            // taskList throws at the Split below.
            _strTaskList = taskList;
            _iValidPosition = -1;
            _bRunInAutoMode = false;
            _iProgCode = -1;
            _mdtMenuType = MenuDataType.None;
            _iMinUserLevel = -1;
            _rvpVariablePath = RapidVariablePath.Empty;
            _strTaskListArray = _strTaskList.Split(':');
            //Set up flag for if tasklist empty or not.
            _bTaskListEmpty = String.IsNullOrEmpty(_strTaskList);
        }

        /// <summary>
        /// Determines whether two MenuData instances are equal.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        /// <returns>True if obj has the same value as this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A null or boxed value of another type never equals a MenuData.
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            MenuData menuData = (MenuData)obj;
            // Only description, category, image, procedure name and the task list decide equality;
            // position, flags, codes, menu type, user level and path are ignored.
            return menuData.Description == this.Description &&
                menuData.Category == this.Category &&
                menuData.Image == this.Image &&
                menuData.ProcName == this.ProcName &&
                //Comparing the string arrays of TaskLists
                this.IsTaskListEqual(menuData.GetTaskList());
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The hash is taken only from the four string fields that Equals compares.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (_strDescription == null ? 0 : _strDescription.GetHashCode());
                hash = hash * 31 + (_strCategory == null ? 0 : _strCategory.GetHashCode());
                hash = hash * 31 + (_strImage == null ? 0 : _strImage.GetHashCode());
                hash = hash * 31 + (_strProcName == null ? 0 : _strProcName.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Converts the MenuData instance to a string representation.
        /// </summary>
        /// <returns>The string representation of the MenuData instance.</returns>
        public override string ToString()
        {
            // Field order and quoting mirror what the constructor and FillFromString read back:
            // fields 0 to 4 quoted, 5 to 9 as invariant numbers or True/False, with the menu type
            // written as its integer value.
            string[] values = new string[10];
            values[0] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
            values[1] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strCategory);
            values[2] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strImage);
            values[3] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strProcName);
            values[4] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strTaskList);
            values[5] = _iValidPosition.ToString(CultureInfo.InvariantCulture);
            values[6] = _bRunInAutoMode.ToString(CultureInfo.InvariantCulture);
            values[7] = _iProgCode.ToString(CultureInfo.InvariantCulture);
            values[8] = ((int)_mdtMenuType).ToString(CultureInfo.InvariantCulture);
            values[9] = _iMinUserLevel.ToString(CultureInfo.InvariantCulture);

            return StringHelper.CreateValues(values);
        }

        /// <summary>
        /// Fills in attributes of the MenuData instance from a string.
        /// </summary>
        /// <param name="newValue">The string to fill in attributes from.</param>
        public void FillFromString(string newValue)
        {
            try
            {
                // Fields are overwritten one by one, so if a later field fails to parse, the
                // instance keeps the new values already read and the old values after that point.
                _bTaskListEmpty = true;
                string[] values;
                // GetSubValues yields the field texts; at least ten are required, or indexing
                // below throws and is wrapped.
                StringHelper.GetSubValues(newValue, out values);
                _strDescription = values[0].Trim('"');
                _strCategory = values[1].Trim('"');
                _strImage = values[2].Trim('"');
                _strProcName = values[3].Trim('"');
                // Normalized the same way as in the constructor, so a round trip through ToString
                // keeps the list upper-cased.
                _strTaskList = values[4].Trim('"')
                    .Trim().ToUpper(CultureInfo.InvariantCulture);
                _strTaskListArray = _strTaskList.Split(':');
                _iValidPosition = Convert.ToInt32(values[5],
                    CultureInfo.InvariantCulture);
                _bRunInAutoMode = Convert.ToBoolean(values[6],
                    CultureInfo.InvariantCulture);
                _iProgCode = Convert.ToInt32(values[7],
                    CultureInfo.InvariantCulture);
                try
                {
                    //This try..catch is only in place to prevent exceptions 
                    //when constructing a MenuData with data from a menuItem of 
                    //a package of an earlier version than current version.
                    //Constructing a MenuData is always from a menuItem.
                    _mdtMenuType = (MenuDataType)Convert.ToInt32
                        (
                        values[8],
                        CultureInfo.InvariantCulture
                        );
                }
                catch (FormatException)
                {
                    _mdtMenuType = MenuDataType.Service1;
                }
                // Read as an int, the same way as in the constructor.
                _iMinUserLevel = Convert.ToInt32(values[9],
                    CultureInfo.InvariantCulture);
                //Set up flag for if tasklist empty or not.
                _bTaskListEmpty = String.IsNullOrEmpty(_strTaskList);
            }
            catch (Exception e)
            {
                // The wrapped exception carries the whole input text for context.
                throw StringHelper.CreateException(newValue,
                    "menudata", e);
            }
        }

        /// <summary>
        /// Determines whether two specified MenuData instances are equal.
        /// </summary>
        /// <param name="value1">The first MenuData instance.</param>
        /// <param name="value2">The second MenuData instance.</param>
        /// <returns>True if they are equal; otherwise, false.</returns>
        public static bool operator ==(MenuData value1, MenuData value2)
        {
            // Both operators go through Equals, so they compare the same five fields; a struct is
            // never null, so no null test is needed.
            return value1.Equals(value2);
        }

        /// <summary>
        /// Determines whether two specified MenuData instances are not equal.
        /// </summary>
        /// <param name="value1">The first MenuData instance.</param>
        /// <param name="value2">The second MenuData instance.</param>
        /// <returns>True if they are not equal; otherwise, false.</returns>
        public static bool operator !=(MenuData value1, MenuData value2)
        {
            return !value1.Equals(value2);
        }

        /// <summary>
        /// Check to see if task is in tasklist.
        /// </summary>
        /// <param name="taskName">The name of the task.</param>
        /// <returns>True if task is in tasklist; otherwise, false.</returns>
        public bool InTaskList(string taskName)
        {
            // The null test covers default(MenuData), whose array was never set.
            if (_strTaskListArray != null)
            {
                // Only iterate tasklist if tasklist is not empty.
                if (_bTaskListEmpty == false)
                {
                    //Look for taskname in TaskListArray.
                    for (int taskIndex = 0; taskIndex < _strTaskListArray.Length; taskIndex++)
                    {
                        // The match ignores case, so "t_rob1" is found in a list parsed to
                        // "T_ROB1".
                        if (_strTaskListArray[taskIndex].Equals(taskName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            //If no match is found in tasklistarray, then taskname is not in tasklist.
            return false;
        }

        /// <summary>
        /// Checks the tasklist instance attribute of a MenuData instance is 
        /// equal to a given string array of tasknames.
        /// </summary>
        /// <param name="taskList">String array of tasknames to compare 
        /// _strTaskListArray to.</param>
        /// <returns>Returns true or false depending on the strings in the two tasklists.</returns>
        public bool IsTaskListEqual(string[] taskList)
        {
            //Prevent NullReferenceException
            if (taskList == null || _strTaskListArray == null)
            {
                return false;
            }

            // Empty elements, e.g. from "A::B" or a trailing colon, are not counted, so "A::B" and
            // "A:B" count two names each.
            int instanceTaskNameCount = 0;
            int comparedTaskNameCount = 0;
            for (int instanceIndex = 0; instanceIndex < _strTaskListArray.Length; instanceIndex++)
            {
                if (!String.IsNullOrEmpty(_strTaskListArray[instanceIndex]))
                {
                    instanceTaskNameCount++;
                }
            }
            for (int comparedIndex = 0; comparedIndex < taskList.Length; comparedIndex++)
            {
                if (!String.IsNullOrEmpty(taskList[comparedIndex]))
                {
                    comparedTaskNameCount++;
                }
            }
            // Different counts of non-empty names can never be equal, which avoids the nested
            // search.
            if (instanceTaskNameCount != comparedTaskNameCount)
            {
                return false;
            }
            // Every non-empty name here must occur in taskList by exact, case-sensitive
            // comparison; order does not matter, so ["A","B"] equals ["B","A"].
            for (int instanceIndex = 0; instanceIndex < _strTaskListArray.Length; instanceIndex++)
            {
                if (!String.IsNullOrEmpty(_strTaskListArray[instanceIndex]))
                {
                    bool hasMatch = false;
                    for (int comparedIndex = 0; comparedIndex < taskList.Length; comparedIndex++)
                    {
                        // Matches are not used up, so with equal counts ["A","A"] still compares
                        // equal to ["A","B"], because each "A" finds the same partner.
                        if (!String.IsNullOrEmpty(taskList[comparedIndex]) &&
                            _strTaskListArray[instanceIndex] == taskList[comparedIndex])
                        {
                            hasMatch = true;
                            break;
                        }
                    }
                    if (!hasMatch)
                    {
                        return false;
                    }
                }
            }
            // Reached also when both lists hold no non-empty names, e.g. [""] against [""].
            return true;
        }

        /// <summary>
        /// Static constructor makes sure a default instance of MenuData struct is intialized.
        /// </summary>
        static MenuData()
        {
            // new MenuData() is the all-default value, so every field, including the task array,
            // is set here before it is published as Empty.
            MenuData value = new MenuData();
            value._bTaskListEmpty = true;
            value._strDescription = String.Empty;
            value._strCategory = String.Empty;
            value._strImage = String.Empty;
            value._strProcName = String.Empty;
            value._strTaskList = String.Empty;
            // A one-element empty array, the same result that splitting an empty task list gives
            // elsewhere.
            value._strTaskListArray = new String[] { String.Empty };
            value._iValidPosition = -1;
            value._bRunInAutoMode = false;
            value._iProgCode = -1;
            value._mdtMenuType = MenuDataType.None;
            value._iMinUserLevel = -1;
            value._rvpVariablePath = RapidVariablePath.Empty;
            Empty = value;
        }
    }
}

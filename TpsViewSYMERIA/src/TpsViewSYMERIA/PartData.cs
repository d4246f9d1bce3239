/*
 * Models one part type as a RAPID record of twelve components: description, routine,
 * colon-separated task list, a cycle flag, program, type, auxiliary and gripper codes, eight check
 * codes, image path, load data and one further text. It is built either from a controller record
 * with its variable path, or from the controller's text form. ToString writes the same twelve
 * fields back in that order. Besides the record, it keeps the task list split into names and three
 * validity flags that outside code sets; IsValid is true only when all three are true.
 */
using DRAVEVIO.Robotics.Helper;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace TpsViewSYMERIA
{
  [Serializable()]
  internal struct PartData : IRapidData
  {
    [NonSerialized()]private string              _strDescription;
    [NonSerialized()]private string              _strRoutine;
    [NonSerialized()]private string              _strTaskList;
    [NonSerialized()]private bool                _bNoCycles;
    [NonSerialized()]private long                _lngProgCode;
    [NonSerialized()]private long                _lngTypeCode;
    [NonSerialized()]private long                _lngToolCode;
    [NonSerialized()]private long                _lngAuxCode;
    [NonSerialized()]private PartCodes           _checkCodes;
    [NonSerialized()]private string              _strImagePath;
    [NonSerialized()]private string              _strAdvPart;
    [NonSerialized()]private LoadData            _loadData;

    //Extra properties:
    [NonSerialized()]private bool                _bTaskListEmpty;
    /// <summary>
    /// Produced by splitting the task list at ':' in both the constructor and FillFromString. Empty
    /// segments are kept, so an empty list gives one empty name.
    /// </summary>
    [NonSerialized()]private string []           _strTaskListArray;
    /// <summary>
    /// These three flags start as true each time a value is built or parsed, change only through
    /// their setters, and are not part of the record text.
    /// </summary>
    [NonSerialized()]private bool                _bRoutineNameIsValid;
    [NonSerialized()]private bool                _bProgNoUnique;
    [NonSerialized()]private bool                _bTaskListIsValid;
    /// <summary>
    /// Taken from the constructor argument; FillFromString sets it to RapidVariablePath.Empty
    /// because the text carries no location.
    /// </summary>
    [NonSerialized()]private RapidVariablePath   _rvpVariablePath;

    /// <summary>
    /// Filled in the static constructor with -1 codes, empty strings and an empty task list.
    /// </summary>
    public static readonly PartData              Empty;


    public bool NoCyclesUsed
    {
      get { return _bNoCycles; }
    }

    public string Description
    {
      get { return _strDescription; }
    }

    public string Routine
    {
      get { return _strRoutine; }
    }

    public string [] GetTaskList()
    {
      // Returns a copy, so callers cannot change the array that InTaskList and Equals rely on.
      return (string [])_strTaskListArray.Clone();
    }

    public string TaskListAsString
    {
      get { return _strTaskList; }
    }

    public bool TaskListEmpty
    {
      get { return _bTaskListEmpty; }
    }

    public long ProgCode
    {
      get { return _lngProgCode; }
    }

    public long TypeCode
    {
      get { return _lngTypeCode; }
    }

    public long AuxCode
    {
      get { return _lngAuxCode; }
    }

    /// <summary>
    /// Reads the tool code, component 7.
    /// </summary>
    public long GripperCode
    {
      get { return _lngToolCode; }
    }

    public string Image
    {
      get { return _strImagePath; }
    }

    internal RapidVariablePath VariablePath
    {
      get { return _rvpVariablePath; }
    }

    public PartCodes CheckCodes
    {
      get { return _checkCodes; }
    }

    public bool IsValid
    {
      get { return _bProgNoUnique && _bRoutineNameIsValid && _bTaskListIsValid; }
    }

    public bool ProgNoIsUnique
    {
      get { return _bProgNoUnique; }
      set { _bProgNoUnique = value; }
    }

    public bool RoutineNameIsValid
    {
      get { return _bRoutineNameIsValid; }
      set { _bRoutineNameIsValid = value; }
    }

    public bool TaskListIsValid
    {
      get { return _bTaskListIsValid; }
      set { _bTaskListIsValid = value; }
    }
    //
    //	Constructor:
    //
    internal PartData(RapidVariablePath variablePath, UserDefined value)
    {
      try
      {
        _bTaskListEmpty      = true;
        _bRoutineNameIsValid = true;
        _bProgNoUnique       = true;
        _bTaskListIsValid    = true;

        // Component order is fixed. String components have their surrounding double quotes
        // trimmed, and numbers and the boolean are parsed with the invariant culture. Component 8
        // must itself be a record to cast to UserDefined. Any failure is rethrown wrapped with the
        // record text.
        _strDescription      = value.Components[0].ToString().Trim(new char[] { '"' });
        _strRoutine          = value.Components[1].ToString().Trim(new char[] { '"' });
        _strTaskList         = value.Components[2].ToString().Trim(new char[] { '"' });
        _bNoCycles           = Convert.ToBoolean(value.Components[3].ToString(), CultureInfo.InvariantCulture);
        _lngProgCode         = Convert.ToInt64(value.Components[4].ToString(), CultureInfo.InvariantCulture);
        _lngTypeCode         = Convert.ToInt64(value.Components[5].ToString(), CultureInfo.InvariantCulture);
        _lngAuxCode          = Convert.ToInt64(value.Components[6].ToString(), CultureInfo.InvariantCulture);
        _lngToolCode         = Convert.ToInt64(value.Components[7].ToString(), CultureInfo.InvariantCulture);
        _checkCodes          = new PartCodes((UserDefined)value.Components[8]);
        _strImagePath        = value.Components[9].ToString().Trim(new char[] { '"' });
        
        //Extra components for future use:
        _loadData            = new LoadData();
        // Load data is filled from its own text form rather than read component by component.
        _loadData.FillFromString(value.Components[10].ToString());
        _strAdvPart          = value.Components[11].ToString().Trim(new char[] { '"' });       

        _rvpVariablePath     = variablePath;

        // Example: "T_ROB1:T_ROB2" gives two names, while an empty list gives one empty name and
        // sets TaskListEmpty to true.
        _strTaskListArray    = _strTaskList.Split(new char[]{':'});
        _bTaskListEmpty      = string.IsNullOrEmpty(_strTaskList);
      }
      catch (Exception exc)
      {
        throw StringHelper.CreateException(value.ToString(), "partdata", exc);
      }
    }
    //
    //	Function ToString:
    //
    public override string ToString()
    {
      string[] sub = new string[12];

      // Strings are wrapped in double quotes again, undoing the trimming done when reading.
      sub[0]  = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strDescription);
      sub[1]  = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strRoutine);
      sub[2]  = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strTaskList);
      sub[3]  = _bNoCycles.ToString(CultureInfo.InvariantCulture);
      sub[4]  = _lngProgCode.ToString("G", CultureInfo.InvariantCulture);
      sub[5]  = _lngTypeCode.ToString("G", CultureInfo.InvariantCulture);
      sub[6]  = _lngAuxCode.ToString("G", CultureInfo.InvariantCulture);
      sub[7]  = _lngToolCode.ToString("G", CultureInfo.InvariantCulture);
      sub[8]  = _checkCodes.ToString();
      sub[9]  = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strImagePath);
      sub[10] = _loadData.ToString();
      sub[11] = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", _strAdvPart);

      return StringHelper.CreateValues(sub);
    }
    //
    // FillFromString
    //
    public void FillFromString(string newValue)
    {
      try
      {
        // Fields are consumed from temp left to right, so their order must match ToString. Single
        // values end at a comma, while the nested check codes and load data are taken up to a
        // closing bracket.
        string temp = StringHelper.GetInternalData(newValue);
        _strDescription      = StringHelper.GetNextData(ref temp, ',', 1, false).Trim(new char[] { '"' });
        _strRoutine          = StringHelper.GetNextData(ref temp, ',', 1, false).Trim(new char[] { '"' });
        _strTaskList         = StringHelper.GetNextData(ref temp, ',', 1, false).Trim(new char[] { '"' });

        _bNoCycles           = Convert.ToBoolean(StringHelper.GetNextData(ref temp, ',', 1, false), 
                                                 CultureInfo.InvariantCulture);
        _lngProgCode         = Convert.ToInt64(StringHelper.GetNextData(ref temp, ',', 1, false), 
                                               CultureInfo.InvariantCulture);
        _lngTypeCode         = Convert.ToInt64(StringHelper.GetNextData(ref temp, ',', 1, false), 
                                               CultureInfo.InvariantCulture);
        _lngAuxCode          = Convert.ToInt64(StringHelper.GetNextData(ref temp, ',', 1, false), 
                                               CultureInfo.InvariantCulture);
        _lngToolCode         = Convert.ToInt64(StringHelper.GetNextData(ref temp, ',', 1, false), 
                                               CultureInfo.InvariantCulture);
        
        // Starting from Empty gives a new array. Filling the existing one would also change any
        // copy of this struct that shares it, and a default value has no array at all.
        _checkCodes = PartCodes.Empty;
        _checkCodes.FillFromString(StringHelper.GetNextData(ref temp, ']', 1, true));
        
        _strImagePath        = StringHelper.GetNextData(ref temp, ',', 1, false).Trim(new char[] { '"' });
        
        //Extra components for future use:
        _loadData            = new LoadData();
        _loadData.FillFromString(StringHelper.GetNextData(ref temp, ']', 1, true));
        _strAdvPart          = StringHelper.GetNextData(ref temp, ',', 1, false).Trim(new char[] { '"' }); 

        _rvpVariablePath     = RapidVariablePath.Empty;

        _strTaskListArray    = _strTaskList.Split(new char[]{':'});
        _bTaskListEmpty      = string.IsNullOrEmpty(_strTaskList);

        // The flags are reset so that a parsed value starts out valid, the same as one built by
        // the constructor.
        _bRoutineNameIsValid = true;
        _bProgNoUnique       = true;
        _bTaskListIsValid    = true;
      }
      catch (Exception exc)
      {
        throw StringHelper.CreateException(newValue, "partdata", exc);
      }
    }
    //
    // Function Equals:
    //
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (GetType() != obj.GetType())
        return false;

      PartData pd = (PartData)obj;

      // Only the description, routine, program code, type code and task list are compared; all
      // other fields are ignored. The task list is compared as a set of names, not as text.
      return (pd.Description  == Description &&
              pd.Routine      == Routine     && 
              pd.ProgCode     == ProgCode    &&
              pd.TypeCode     == TypeCode    &&
              IsTaskListEqual (pd.GetTaskList()));
    }

    public override int GetHashCode()
    {
      return (_strDescription ?? string.Empty).GetHashCode() ^ (_strRoutine ?? string.Empty).GetHashCode() ^ _lngProgCode.GetHashCode() ^ _lngTypeCode.GetHashCode();
    }
    //
    // Operator ==
    //
    public static bool operator == (PartData value1, PartData value2)
    {
      return value1.Equals(value2);
    }
    //
    // Operator !=
    //
    public static bool operator != (PartData value1, PartData value2)
    {
      return !value1.Equals(value2);
    }
    //
    // InTaskList:
    //
    public bool InTaskList(string taskName)
    {
      // Matches whole names, ignoring case; an empty task list never matches.
      if (_strTaskListArray!=null && !_bTaskListEmpty)
      {
        for (int i=0; i<_strTaskListArray.Length; i++)
        {
          if (_strTaskListArray[i].Equals(taskName, StringComparison.OrdinalIgnoreCase))
            return true;
        }
      }
      return false;
    }
    //
    // IsTaskListEqual:
    //
    public bool IsTaskListEqual(string [] taskList)
    {
      // If either list is missing, the lists are treated as not equal.
      if (taskList  == null ||
          _strTaskListArray == null)
        return false;

      //Compare TaskList in RMT here. We can't simple do a string comparison
      //because we can have ":" inside the string which will lead to
      //unmatching strings for equivalent Tasklists. 
      //We take another way and split the strings at ":" into arrays. Then
      //we pass through the arrays one by one and find a matching string.
      int count1 = 0;
      int count2 = 0;
      // Empty entries left by repeated colons are skipped in both counts. Example: "A::B" splits
      // into A, an empty entry and B, counting 2, and matches {B, A} in any order. Names are
      // compared case-sensitively.
      for (int i=0; i<_strTaskListArray.Length; i++)
      {
        if (!string.IsNullOrEmpty(_strTaskListArray[i]))
          count1++;
      }
      
      for (int i=0; i<taskList.Length; i++)
      {
        if (!string.IsNullOrEmpty(taskList[i]))
          count2++;
      }

      if (count1 != count2)
        return false; //Tasklists not equal!

      for (int i=0; i<_strTaskListArray.Length; i++)
      {
        if (!string.IsNullOrEmpty(_strTaskListArray[i]))
        {
          bool isFound = false;
          // Every non-empty name in this list must appear somewhere in the other list.
          for (int j=0; j<taskList.Length; j++)
          {
            if (!string.IsNullOrEmpty(taskList[j]) &&
                _strTaskListArray[i] == taskList[j])
            {
              isFound = true; 
              break;
            }
          }

          if (!isFound) 
            return false; //Tasklists not equal!
        }
      }

      return true;
    }
    //
    //	Constructor:
    //
    static PartData()
    {
      // The fields of the readonly Empty can be set here because this is the static constructor.
      Empty                = new PartData();

      Empty._strDescription        = string.Empty;
      Empty._strRoutine            = string.Empty;
      Empty._strTaskList           = string.Empty;
      Empty._bNoCycles             = false;
      Empty._lngProgCode           = -1;
      Empty._lngTypeCode           = -1;
      Empty._lngToolCode           = -1;
      Empty._lngAuxCode            = -1;
      Empty._checkCodes            = PartCodes.Empty;
      Empty._strImagePath          = string.Empty;
      Empty._strAdvPart            = string.Empty;
      Empty._loadData              = new LoadData();

      Empty._rvpVariablePath       = RapidVariablePath.Empty;

      //Extra properties:
      Empty._strTaskListArray      = new string[]{string.Empty};
      // Together with the one-empty-name array above, this matches what splitting an empty task
      // list yields, so Empty behaves like a parsed value with no tasks.
      Empty._bTaskListEmpty        = true;
      Empty._bRoutineNameIsValid   = true;
      Empty._bProgNoUnique         = true;
      Empty._bTaskListIsValid      = true;

      return;
    }

  }
}

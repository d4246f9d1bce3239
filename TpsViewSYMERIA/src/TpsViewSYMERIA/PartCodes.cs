/*
 * Holds a fixed set of eight integer codes taken from a RAPID record and converts between that
 * record and the controller's text form. Values are parsed and written with the invariant culture.
 * Equality and hashing both go through the text form, so two instances with the same eight numbers
 * compare equal. Because the struct holds only an array reference, copies share the same codes,
 * and FillFromString changes every copy. A fresh array comes only from the constructor or from
 * Empty.
 */
using System;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Helper;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace TpsViewSYMERIA
{
  //
  // PartCodes.
  //
  internal struct PartCodes : IRapidData
  {
    /// <summary>
    /// Has eight entries once built by the constructor or Empty; a default-constructed value holds
    /// null here.
    /// </summary>
    private long []        _lngCodes;
    //
    // Indexing
    //
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public long this[int index]
    {
      get 
      {
        // An index outside 0 to 7, or a null array, yields -1 instead of throwing.
        try
        {
          return _lngCodes[index];
        }
        catch (Exception exc)
        {
          ExceptionHandler.TraceHandledSystemExceptions(this, "this.set", exc);
          return -1;
        }
      }
    }

    public int Count
    {
      get { return _lngCodes.Length; }
    }
    //
    //	Constructor:
    //
    public PartCodes(UserDefined value)
    {
      try
      {
        // If the record has no components, the array keeps its default zeros, unlike Empty, which
        // uses -1.
        _lngCodes = new long[8];

        if (value.Components != null)
        {
          // Needs at least eight components; a missing component or a failed conversion is
          // rethrown wrapped with the record text.
          _lngCodes[0] = Convert.ToInt64(value.Components[0].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[1] = Convert.ToInt64(value.Components[1].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[2] = Convert.ToInt64(value.Components[2].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[3] = Convert.ToInt64(value.Components[3].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[4] = Convert.ToInt64(value.Components[4].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[5] = Convert.ToInt64(value.Components[5].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[6] = Convert.ToInt64(value.Components[6].ToString(), CultureInfo.InvariantCulture);
          _lngCodes[7] = Convert.ToInt64(value.Components[7].ToString(), CultureInfo.InvariantCulture);
        }
      }
      catch (Exception exc)
      {
        throw StringHelper.CreateException(value.ToString(), "PartCodes", exc);
      }
    }
    //
    //	Empty:
    //
    public static PartCodes Empty
    {
      get 
      {
        PartCodes empty;
        
        // Each call builds a new array, so the value returned shares nothing with other instances.
        empty._lngCodes = new long[8];
        for (int i=0; i<empty._lngCodes.Length; i++)
          empty._lngCodes[i] = -1;

        return empty;
      }
    }
    //
    //	Function ToString:
    //
    public override string ToString()
    {
      string[] sub = new string[8];

      sub[0] = _lngCodes[0].ToString("G", CultureInfo.InvariantCulture);
      sub[1] = _lngCodes[1].ToString("G", CultureInfo.InvariantCulture);
      sub[2] = _lngCodes[2].ToString("G", CultureInfo.InvariantCulture);
      sub[3] = _lngCodes[3].ToString("G", CultureInfo.InvariantCulture);
      sub[4] = _lngCodes[4].ToString("G", CultureInfo.InvariantCulture);
      sub[5] = _lngCodes[5].ToString("G", CultureInfo.InvariantCulture);
      sub[6] = _lngCodes[6].ToString("G", CultureInfo.InvariantCulture);
      sub[7] = _lngCodes[7].ToString("G", CultureInfo.InvariantCulture);

      return StringHelper.CreateValues(sub);
    }
    //
    // FillFromString
    //
    public void FillFromString(string newValue)
    {
      try
      {
        string[] sub;

        // Only the first eight sub-values are read. Fewer sub-values, or one that is not an
        // integer, ends in an exception naming the input text. The array is written in place, so
        // it must already exist.
        StringHelper.GetSubValues(newValue, out sub);

        _lngCodes[0] = Convert.ToInt64(sub[0], CultureInfo.InvariantCulture);
        _lngCodes[1] = Convert.ToInt64(sub[1], CultureInfo.InvariantCulture);
        _lngCodes[2] = Convert.ToInt64(sub[2], CultureInfo.InvariantCulture);
        _lngCodes[3] = Convert.ToInt64(sub[3], CultureInfo.InvariantCulture);
        _lngCodes[4] = Convert.ToInt64(sub[4], CultureInfo.InvariantCulture);
        _lngCodes[5] = Convert.ToInt64(sub[5], CultureInfo.InvariantCulture);
        _lngCodes[6] = Convert.ToInt64(sub[6], CultureInfo.InvariantCulture);
        _lngCodes[7] = Convert.ToInt64(sub[7], CultureInfo.InvariantCulture);
      }
      catch (Exception exc)
      {
        throw StringHelper.CreateException(newValue, "Partcodes", exc);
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

      PartCodes pc = (PartCodes)obj;

      // Example: two instances both holding the codes 1 to 8 render the same text and are equal.
      return (ToString() == pc.ToString());
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }
    //
    // Operator ==
    //
    public static bool operator == (PartCodes value1, PartCodes value2)
    {
      return value1.Equals(value2);
    }
    //
    // Operator !=
    //
    public static bool operator != (PartCodes value1, PartCodes value2)
    {
      return !value1.Equals(value2);
    }
  }
}

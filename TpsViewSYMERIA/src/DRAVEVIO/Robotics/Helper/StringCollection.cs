/*
 * Keeps an ordered, editable list of text lines in a Collection<string> and records in _bModified
 * whether it changed since it was last loaded or cleared. Lines come in through the constructors,
 * Add, AddRange, Insert or LoadFromFile, which reads a file line by line in the system default
 * encoding, and go out through WriteToFile, the indexer or enumeration. All IndexOfContent
 * overloads funnel into one search that finds the first line, from a start index, containing one
 * or two substrings. Most members pass any exception to ExceptionHandler with their own name and
 * then rethrow the original. After Dispose the inner list is null, so the object must not be used
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Helper
{
    /// <summary>
    /// Collection for storing strings.
    /// This StringCollection is more flexible then the standard StringCollection.
    /// For example it is possible to insert at a given index.
    /// Futher it is possible to load and store a text-file into the collection.
    /// </summary>
    public class StringCollection : ICollection<string>, System.Collections.Generic.IEnumerable<string>, System.Collections.IEnumerable, IDisposable
    {
        /// <summary>
        /// Backing store for all lines; every member reads or writes through it, and Dispose sets
        /// it to null.
        /// </summary>
        private Collection<string> _strList;
        /// <summary>
        /// Set by edits and reset only by Clear and LoadFromFile; read through Modified.
        /// </summary>
        private bool _bModified;


        
        /// <summary>
        /// Construct a StringCollection.
        /// </summary>
        public StringCollection()
        {
            try
            {
                _strList = new Collection<string>();
                _bModified = false;
            }
            catch (Exception ex)
            {
                // The handler gets the instance and member name; the bare throw after it keeps the
                // original exception and stack trace going to the caller.
                ExceptionHandler.ReThrowException(this, "StringCollection", ex);
                throw;
            }
        }



        /// <summary>
        /// This ctor copies the given StringCollection.
        /// </summary>
        /// <param name="collection"></param>
        public StringCollection(StringCollection collection)
        {
            try
            {
                _strList = new Collection<string>();
                // AddRange copies the source lines by index and sets _bModified, so Modified is
                // true on a fresh copy; a null source throws here and is rethrown.
                AddRange(collection);
            }
            catch (Exception ex)
            {     
                ExceptionHandler.ReThrowException(this, "StringCollection", ex);
                throw;
            }
        }



        /// <summary>
        /// This ctor loads a text-file into the collection.
        /// </summary>
        /// <param name="fileName">File to be loaded.</param>
        public StringCollection(string fileName)
        {
            try
            {
                _strList = new Collection<string>();
                // LoadFromFile clears first and resets _bModified even when the read fails, so a
                // loaded collection starts unmodified.
                LoadFromFile(fileName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "StringCollection", ex);
                throw;
            }
        }
        #region IEnumerable<string> Members

        /// <summary>
        /// Generic enumeration hands out the inner collection's enumerator directly; changing the
        /// collection during a foreach makes the next MoveNext throw InvalidOperationException.
        /// </summary>
        System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator()
        {
            return _strList.GetEnumerator();
        }

        #endregion



        /// <summary>
        /// Dtor
        /// </summary>
        ~StringCollection()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }



        #region IDisposable Member
        public void Dispose()
        {
            // Take yourself off the Finalization queue
            // to prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            // The finalizer only calls Dispose(false), which has no work, so suppressing it just
            // spares the object a finalization pass.
            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path touches _strList; on the finalizer path managed
            // objects may already be collected, so they are left alone.
            if(disposing)
            {     
                if (_strList != null)
                {
                    // Managed resources
                    _strList.Clear();
                    // Nulling the field makes any later member call fail with
                    // NullReferenceException, while the null check above lets Dispose run twice.
                    _strList = null;
                }
            }
        }



        /// <summary>
        /// Loads a text-file into the collection.
        /// </summary>
        /// <param name="fileName">File to be loaded.</param>
        public void LoadFromFile(string fileName)
        {     
            // Clearing before the try means the old content is gone even when the file cannot be
            // opened; if reading fails midway, the lines read so far stay in the list.
            this.Clear();
            try
            {
                // Encoding.Default is the system ANSI code page; WriteToFile uses the same
                // encoding, so a file written and read back on the same machine matches.
                using(StreamReader sr = new StreamReader(fileName, Encoding.Default))
                {
                    string strLine;
                    // ReadLine strips the CR/LF terminator and returns null at end of file; an
                    // empty line comes back as an empty string and is kept as a line.
                    while((strLine=sr.ReadLine()) != null)
                    {
                        _strList.Add(strLine);
                    }
                }
            }
            catch (Exception ex)
            {
                // The file name is formatted into the localized read-error text for the handler,
                // then the original exception is rethrown.
                ExceptionHandler.GenerateException(this, "LoadfromFile", ex, 
                     String.Format(CultureInfo.InvariantCulture, GRM.GetString("TXT_ABBHELPER_ERR_FILE_READ"), fileName));
                throw;
            }
            finally
            {
                // Runs after success and failure alike, so Modified is false after any load
                // attempt.
                _bModified = false;
            }
        }



        /// <summary>
        /// Writes collection to a text-file.
        /// </summary>
        /// <param name="fileName">File to be written.</param>
        public void WriteToFile(string fileName)
        {
            try
            {
                // append false means an existing file is overwritten.
                WriteToFile(fileName, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "WriteToFile", ex);
                throw;
            }
        }



        /// <summary>
        /// Writes collection to a text-file.
        /// </summary>
        /// <param name="fileName">File to be written.</param>
        /// <param name="append">Append file, content will be appened to an existing file without overwriting it.</param>
        public void WriteToFile(string fileName, bool append)
        {
            try
            {
                // With append true the lines go after the file's existing content; a missing file
                // is created in both modes. WriteLine adds a terminator to every line, so the
                // written file always ends with a newline.
                using(StreamWriter sw = new StreamWriter(fileName,append, Encoding.Default))
                {
                    foreach(string str in _strList)
                    {
                        sw.WriteLine(str);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "WriteToFile", ex);
                throw;
            }
        }



        /// <summary>
        /// This function indicates whether a line is empty, without whitespaces, or not.
        /// </summary>
        /// <param name="index">Index of the line to be checked.</param>
        /// <returns>True if line is not empty, else false.</returns>
        public bool IsEmpty(int index)
        {
            try
            {
                // Returns true when the line holds at least one non-whitespace character, and
                // false for null, empty or whitespace-only lines and for an empty collection.
                // Example: "  " trims to "" and gives false, " x " gives true. With a non-empty
                // list, an index outside 0..Count-1 throws ArgumentOutOfRangeException, which is
                // rethrown.
                if (_strList.Count > 0 &&
                    _strList[index] != null &&
                    !string.IsNullOrEmpty(_strList[index].Trim()))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IsEmpty", ex);
                throw;
            }
            return false;
        }

        #region ICollection<string> Members

        void ICollection<string>.Add(string item)
        {
            try
            {
                // This interface path silently ignores null items, whereas the public Add stores
                // null.
                if (item != null)
                {
                    _bModified = true;
                    _strList.Add(item);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IList.Add", ex);
                throw;
            }
        }



        public void Clear()
        {
            // Clearing counts as a fresh state, so Modified goes back to false.
            _strList.Clear();
            _bModified = false;
        }



        /// <summary>
        /// Returns whether the string exists.
        /// </summary>
        /// <param name="value">String to be checked.</param>
        /// <returns>True if existing, else false.</returns>
        bool ICollection<string>.Contains(string item)
        {
            // Forwards to the private string overload, which treats null and empty strings as
            // never contained.
            return this.Contains(item);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private bool Contains(string value)
        {
            try
            {
                // Collection.IndexOf uses default string equality, so the whole line must match
                // exactly and case-sensitively.
                if (!string.IsNullOrEmpty(value) && _strList.IndexOf(value) > -1)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Contains", ex);
                throw;
            }
            return false;
        }



        /// <summary>
        /// Removes the string at the specified index.
        /// </summary>
        /// <param name="index">Index of string to be removed.</param>
        public void RemoveAt(int index)
        {     
            try
            {
                // An index outside 0..Count-1 throws before _bModified is set, leaving the flag
                // unchanged.
                _strList.RemoveAt(index);
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "RemoveAt", ex);
                throw;
            }
        }



        /// <summary>
        /// Static, so it is reached through the type rather than an instance; the list can always
        /// grow.
        /// </summary>
        public static bool IsFixedSize
        {
            get
            {
                return false;
            }
        }



        /// <summary>
        /// Removes the specified string.
        /// </summary>
        /// <param name="item">String to be removed.</param>
        bool ICollection<string>.Remove(string item)
        {
            try
            {
                // Returns false for null or a string that is not present; only the first equal
                // line is removed, and _bModified is set only when a line was removed.
                if (item != null)
                {
                    bool removed = _strList.Remove(item);
                    if (removed)
                    {
                        _bModified = true;
                    }
                    return removed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IList.Remove", ex);
                throw;
            }
            return false;
        }



        public int Count
        {
            get
            {
                return _strList.Count;
            }
        }



        /// <summary>
        /// Forwards to the static IsReadOnly, which is always false.
        /// </summary>
        bool ICollection<string>.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }



        public object SyncRoot
        {
            get
            {
                // Returns the inner collection, so callers that lock on it lock the object holding
                // the lines; no shown member takes a lock itself.
                return _strList;
            }
        }



        public static bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        #endregion



        /// <summary>
        /// A foreach over a StringCollection variable binds to this public method before the
        /// explicit interface ones, so its items arrive as object and are cast to string by the
        /// loop.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _strList.GetEnumerator();
        }



        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public string this[int index]
        {
            get
            {
                try
                {
                    return _strList[index];
                }
                catch (Exception ex)
                {
                    // A failed read, such as an index out of range, is handled and returned as
                    // String.Empty instead of throwing, so callers cannot tell a missing line from
                    // an empty one.
                    ExceptionHandler.HandleException(this, "this.set", ex);
                    return String.Empty;
                }
            }
            set
            { 
                try
                {
                    // Setting needs an existing index; it replaces a line and never extends the
                    // list.
                    _strList[index]=value;
                    _bModified=true;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReThrowException(this, "this.set", ex);
                    throw;
                }
            }
        }



        /// <summary>
        /// Adds a string.
        /// </summary>
        /// <param name="value">String to be added.</param>
        /// <returns>New count of the collection.</returns>
        public int Add(string value)
        {
            try
            {
                // Null is accepted and stored here; the returned count equals the new item's index
                // plus one.
                _strList.Add(value);
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Add", ex);
                throw;
            }
            return _strList.Count;
        }



        /// <summary>
        /// Adds a array of strings.
        /// </summary>
        /// <param name="value">Array of strings to be added.</param>
        public void AddRange(string[] value)
        {
            try
            {
                // A null array throws before any line is added; _bModified is set only after every
                // line is in.
                foreach (string str in value)
                {
                    _strList.Add(str);
                }
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddRange", ex);
                throw;
            }
        }


        /// <summary>
        /// Inserts a range of any object that implements ICollection.
        /// </summary>
        /// <param name="index">Index where to insert.</param>
        /// <param name="value">New strings.</param>
        public void InsertRange(int index, string[] value)
        {
            try
            {
                for (int i = 0; i < value.Length; i++)
                {
                    _strList.Insert(index + i, value[i]);
                }
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "InsertRange", ex);
                throw;
            }
        }



        /// <summary>
        /// Adds a StringCollection.
        /// </summary>
        /// <param name="value">StringCollection to be added.</param>
        public void AddRange(StringCollection value)
        {
            try
            {
                // Reads the source through its indexer, one line per index up to the source's
                // Count.
                int count = value.Count;
                for (int i = 0; i < count; i++)
                {
                    _strList.Add(value[i]);
                }
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "AddRange", ex);
                throw;
            }
        }



        /// <summary>
        /// Indicated whether the string exists.
        /// </summary>
        /// <param name="value">String to be checked.</param>
        /// <returns>True if existing, else false.</returns>
        public bool Contains(object value)
        {
            try
            {
                // The cast throws InvalidCastException for a non-string argument, which is
                // rethrown; null casts fine and finds a stored null line.
                return _strList.Contains((string)value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IList.Contains", ex);
                throw;
            }
        }



        /// <summary>
        /// Copies all of the strings of the collection to an array.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="arrayIndex">Destination index.</param>
        public void CopyTo(string[] array, int arrayIndex)
        {
            try
            {
                // Throws when array is null, arrayIndex is negative or the array lacks room for
                // Count items from arrayIndex on.
                _strList.CopyTo(array, arrayIndex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "CopyTo", ex);
                throw;
            }
        }



        /// <summary>
        /// Returns the index of the string:value.
        /// </summary>
        /// <param name="value">String one wants to find.</param>
        /// <returns>Index of the string if found, otherwise -1.</returns>
        public int IndexOf(string value)
        {
            // Matches whole lines exactly and case-sensitively and returns -1 when absent;
            // IndexOfContent matches substrings instead.
            return _strList.IndexOf(value);
        }



        /// <summary>
        /// Returns the index of the string:value.
        /// </summary>
        /// <param name="value">String one wants to find.</param>
        /// <returns>Index of the string if found, otherwise -1.</returns>
        public int IndexOfContent(string value)
        {
            int position;
            // The position is discarded; only the line index is returned.
            return IndexOfContent(0, value, out position);
        }



        /// <summary>
        /// Returns the index of the string:value.
        /// </summary>
        /// <param name="value">String one wants to find.</param>
        /// <param name="position">Out, Position of the "value" in the found string.</param>
        /// <returns>Index of the string if found, otherwise -1.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="1#")]
        public int IndexOfContent(string value, out int position)
        {
            return IndexOfContent(0, value, out position);
        }



        /// <summary>
        /// Returns the index of the string:value.
        /// </summary>
        /// <param name="value">String one wants to find.</param>
        /// <param name="startIndex">Index where to start the search.</param>
        /// <param name="position">Out,Position of the "value" in the found string.</param>
        /// <returns>Index of the string if found, otherwise -1.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="2#")]
        public int IndexOfContent(int startIndex, string value, out int position)
        {
            int lineNumber;
            // An empty second value makes the shared search need only value; the line number
            // output is dropped.
            return IndexOfContent(startIndex, value, "", out position, out lineNumber);
        }



        /// <summary>
        /// Returns the index of the string value that contains value1 and value2.
        /// </summary>
        /// <param name="value1">Value 1</param>
        /// <param name="value2">If no second value is needed, use string.Empty as value!</param>
        /// <param name="position1">Out,Position of the "value1" in the found string.</param>
        /// <param name="position2">Out,Position of the "value2" in the found string.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="3#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="2#")]
        public int IndexOfContent(string value1, string value2, out int position1, out int position2)
        {
            return IndexOfContent (0, value1, value2, out position1, out position2);
        }




        /// <summary>
        /// Returns the index of the string value that contains value1 and value2.
        /// </summary>
        /// <param name="startIndex">Index where to start the search.</param>
        /// <param name="value1">Value 1</param>
        /// <param name="value2">If no second value is needed, use string.Empty as value!</param>
        /// <param name="position1">Out,Position of the "value1" in the found string.</param>
        /// <param name="position2">Out,Position of the "value2" in the found string.</param>
        /// <returns>Index of the string if found, otherwise -1.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="4#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId="3#")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public int IndexOfContent(int startIndex, string value1, string value2, out int position1, out int position2)
        {
            // All outputs default to -1, so a miss leaves the result, position1 and position2 at
            // -1.
            int indexOfContent = -1;
            position1 = -1;
            position2 = -1;

            try
            {
                // Scans from startIndex to the end and stops at the first line containing value1,
                // plus value2 unless it is empty, using ordinal, case-sensitive comparison.
                // Example: lines {"a=1", "b=2 c"} with value1 "b" and value2 "c" return 1,
                // position1 0 and position2 4. A startIndex at or beyond Count returns -1 without
                // searching; a negative one throws.
                for(int i = startIndex; i < _strList.Count; i++)
                {
                    int value1Index = _strList[i].IndexOf(value1,StringComparison.Ordinal);
                    // Both values must be non-null and no stored line may be null, or IndexOf
                    // throws and the exception is rethrown; for an empty value2 IndexOf returns 0,
                    // which the IsNullOrEmpty test below sets aside.
                    int value2Index = _strList[i].IndexOf(value2,StringComparison.Ordinal);
                    if (value1Index > -1 && (string.IsNullOrEmpty(value2) || value2Index>-1))
                    {
                        indexOfContent = i;
                        position1 = value1Index;

                        // Without a second value, position2 stays -1 even though a line was found.
                        if(string.IsNullOrEmpty(value2))
                        {
                            //Second value not used -> return index and position1
                            break;
                        }
                        
                        //Return index, position1 and position2
                        position2 = value2Index;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "IndexOfContent", ex);
                throw;
            }

            return indexOfContent;
        }



        /// <summary>
        /// Inserts an item to this list at a specific index.
        /// </summary>
        /// <param name="index">Index where the line is inserted.</param>
        /// <param name="value">Line to be inserted.</param>
        public void Insert(int index, string value)
        {
            try
            {
                // index may range from 0 to Count; Count appends at the end.
                _strList.Insert(index, value);
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Insert", ex);
                throw;
            }
        }



        /// <summary>
        /// Removes the specified string.
        /// </summary>
        /// <param name="value">String which is to be removed.</param>
        public void Remove(string value)
        {
           try
            {
                // Removes only the first equal line; _bModified is set even when nothing matched.
                _strList.Remove(value);
                _bModified = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Remove", ex);
                throw;
            }
        }



        /// <summary>
        /// Copies a StringCollection. It removes all items from the collection and copies them from StringCollection.
        /// </summary>
        /// <param name="value">StringCollection</param>
        public void Assign(StringCollection value)
        {
            try
            {
                // The old content is dropped first, so afterwards the list holds exactly the lines
                // of value.
                List<string> lines = new List<string>(value);
                _strList.Clear();
                foreach(string str in lines)
                {
                    this._strList.Add(str);
                }
                _bModified = true;

            }
            catch (Exception ex)
            {
                ExceptionHandler.ReThrowException(this, "Assign", ex);
                throw;
            }
        }



        /// <summary>
        /// Returns whether the collection has been modified since last opening, saving or clearing it.
        /// </summary>
        public bool Modified
        {
            // Only Clear and LoadFromFile reset the flag; the WriteToFile methods leave it as it
            // is.
            get
            {
                return _bModified;
            }
        }

        #region IEnumerable Members
        /// <summary>
        /// Non-generic interface path, returning the same kind of enumerator over the inner list as
        /// the other two.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _strList.GetEnumerator();
        }
        #endregion
    }
}

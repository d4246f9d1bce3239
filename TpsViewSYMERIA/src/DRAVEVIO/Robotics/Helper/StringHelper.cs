/*
 * Turns bracketed controller data text into its elements and back. CreateValues joins items into a
 * bracketed list. GetInternalData checks and strips the outer brackets, and GetSubValues splits
 * what remains on every comma. GetNextData consumes one element at a time from the front of a
 * string passed by ref. GetSubValues2 splits only on top-level commas, keeps nested brackets whole
 * and records the whitespace around each element in FormatDataSupport items. Malformed input
 * surfaces as RapidDataFormatException.
 */
using System;
using System.Globalization;
using System.Text;

namespace DRAVEVIO.Robotics.Helper
{
    public static class StringHelper
    {

        /// <summary>
        /// Appends a comma after every item and then drops the last character, so ("1","2") gives
        /// "[1,2]"; items are inserted as given, with no quoting or escaping.
        /// </summary>
        public static string CreateValues(params string[] items)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("[");

            for (int i = 0; i < items.Length; i++)
            {
                sb.Append(items[i]);
                sb.Append(",");
            }

            if (items.Length > 0) sb.Remove(sb.Length - 1, 1);

            sb.Append("]");

            return sb.ToString();
        }


        /// <summary>
        /// Splits on every comma regardless of nesting, so "[1,[2,3]]" gives "1", "[2" and "3]";
        /// GetSubValues2 keeps nested lists whole. Missing outer brackets throw
        /// RapidDataFormatException from GetInternalData.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static void GetSubValues(string data, out string[] values)
        {
            data = GetInternalData(data);

            values = data.Split(',');

        }


        /// <summary>
        /// Removes at most one double quote from each end, each end checked on its own, so "abc" in
        /// quotes gives abc and abc" gives abc; quotes inside the text are kept.
        /// </summary>
        public static string TrimQuotes(string data)
        {

            // Remove intial quote
            if (data.Length > 0 && data[0] == '\"')
            {

                data = data.Remove(0, 1);
            }

            // Remove final quote
            if (data.Length > 0 && data[data.Length - 1] == '\"')
            {

                data = data.Remove(data.Length - 1, 1);
            }

            return data;
        }


        /// <summary>
        /// Trims every entry in place and returns the same array, so the caller's array is changed
        /// too.
        /// </summary>
        public static string[] TrimArrayQuotes(string[] data)
        {

            for (int i = 0; i < data.Length; i++)
            {
                data[i] = TrimQuotes(data[i]);
            }

            return data;
        }



        /*
         * Get next RAPID element in the data.
         * Change ref data, what is passed in
         * return what is taken 
         */
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
        public static string GetNextData(ref string data, char delimiter, int instances, bool checkComma)
        {

            // Returns the text from startIndex up to the instances-th delimiter at or after it,
            // and cuts everything before that delimiter from data. A non-comma delimiter such as
            // ']' is included in the returned element. A comma delimiter stays at the front of
            // data, so the next call with checkComma set consumes it. Example: ",[1,2],3" with
            // ']', 1 instance and checkComma gives "[1,2]" and leaves ",3".
            int startIndex = 0;
            int index = 0;
            int searchIndex;
            string retStr;


            if (checkComma)
            {

                // Assume there is initial white-space
                data = data.TrimStart();

                // First character must be a comma
                if (data[0] != ',')
                {
                    // Throw exception 
                    throw new RapidDataFormatException(string.Format(CultureInfo.InvariantCulture, "The string '{0}' is missing comma at the beginning. ", data));
                }
                else
                {
                    // Skip the leading comma so it is neither returned nor searched.
                    startIndex = index = 1;
                }
            }

            // Move to start position
            index = startIndex;
            searchIndex = index;

            // Move to current delimiter instance
            while (instances-- > 0)
            {

                // Each pass starts just after the previous hit, so instances counts successive
                // delimiters; with ']' and 2 on "[[1]]" the hits are at 3 and then 4, and the
                // whole string is returned.
                index = data.IndexOf(delimiter, searchIndex);

                if (index == -1)
                {
                    // A missing comma means the element runs to the end of data.
                    if (delimiter != ',')
                        throw new RapidDataFormatException(string.Format(CultureInfo.InvariantCulture, "The string '{0}' is missing the delimiter '{1}'.", data, delimiter));
                    index = data.Length;
                    break;
                }

                searchIndex = index + 1;
            }

            // Skip the end delimiter
            if (delimiter != ',') index++;


            // Copy element in string
            if (index == data.Length)
            {
                // The delimiter was the last character, so the whole remainder after any leading
                // comma is the element and data is left empty.
                retStr = data.Substring(startIndex);
                data = string.Empty;
            }
            else
            {
                retStr = data.Substring(startIndex, index - startIndex);
                // Removes the leading comma and the element, so data now starts at the comma
                // delimiter or just after any other delimiter.
                data = data.Remove(0, index);
            }

            return retStr;
        }


        /// <summary>
        /// Trims whitespace, requires at least one character between an opening '[' and a closing
        /// ']', and returns what lies between them: " [1,2] " gives "1,2", while "[]" throws.
        /// </summary>
        public static string GetInternalData(string data)
        {

            data = data.Trim();

            if (data.Length < 3
            || data[0] != '['
            || data[data.Length - 1] != ']')
            {

                // Throw exception 
                throw new RapidDataFormatException(string.Format(CultureInfo.InvariantCulture, "The string '{0}' is missing initial or final bracket", data));
            }

            return data.Substring(1, data.Length - 2);
        }


        /// <summary>
        /// Wraps a parse failure of data as the named type, keeping the original exception as
        /// InnerException.
        /// </summary>
        internal static RapidDataFormatException CreateException(string data, string rapidData, Exception inner)
        {

            return new RapidDataFormatException(string.Format(CultureInfo.InvariantCulture, "The string '{0}' does not represent represent a '{1}' data.", data, rapidData), inner);
        }

        /// <summary>
        /// Splits a bracketed list into its top-level elements. The outer characters are dropped
        /// without checking. An element ends at the first comma unless it starts with '['; then
        /// brackets are counted to the matching ']' and the element ends at the next comma after
        /// it. With provideFormat, the whitespace around each element goes into Before and After.
        /// Any exception ends parsing and returns the items collected so far.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static FormatDataSupportCollection GetSubValues2(string srcData, bool provideFormat)
        {

            FormatDataSupportCollection retVal = new FormatDataSupportCollection();

            try
            {

                string data = srcData.TrimStart();
                data = data.TrimEnd();

                // Loop data to get values
                data = data.Substring(1, data.Length - 2);
                char[] c = { ('['), (']') };

                while (data.Length > 0)
                {
                    string old = data;

                    // Trim start
                    data = data.TrimStart();

                    string before = string.Empty;
                    string after = string.Empty;

                    // Whatever TrimStart removed is this element's leading whitespace.
                    if (provideFormat)
                        if (old.Length != data.Length)
                            before = old.Substring(0, old.Length - data.Length);

                    // Trim end
                    int index = data.IndexOf(',');

                    string text;
                    if (index == -1)
                        text = data;
                    else
                    {
                        text = data.Substring(0, index);

                        if (text.StartsWith("[", StringComparison.OrdinalIgnoreCase))
                        {

                            // Depth starts at 1 for the bracket at position 0; after each bracket
                            // found, the loop increment moves j past k so the search resumes after
                            // it.
                            int count = 1;

                            for (int j = 1; j < data.Length; j++)
                            {
                                int k = data.IndexOfAny(c, j);
                                j = k;
                                switch (data[j])
                                {
                                    case '[':
                                        count++;
                                        break;
                                    case ']':
                                        count--;
                                        // Example: in "[2,3],4" the ']' at index 4 brings depth to
                                        // 0, the next comma is at 5, and the element is "[2,3]".
                                        if (count == 0)
                                        {
                                            index = data.IndexOf(",", j, StringComparison.Ordinal);
                                            if (index == -1)
                                                text = data;
                                            else
                                                text = data.Substring(0, index);
                                            j = data.Length;
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    // old now holds the untrimmed element; its length is what gets cut from data
                    // below.
                    old = text;
                    text = text.TrimEnd();

                    if (provideFormat)
                        if (old.Length != text.Length)
                            after = old.Substring(text.Length);

                    // Example: " 1 ,[2,3]" first yields Text "1", Before " " and After " ", and
                    // data continues at "[2,3]". When no comma followed the element, data equals
                    // old and the loop stops; otherwise the element and its comma are cut off.
                    FormatDataSupport item = new FormatDataSupport(text, before, after);
                    retVal.Add(item);

                    // Stop at trailing ','
                    if (data == old)
                        break;
                    else
                        data = data.Substring(old.Length + 1);
                }

            }
            catch (Exception) { }

            return retVal;
        }
    }

    /// <summary>
    /// Holds one element's text together with the whitespace found before and after it, so the
    /// original spacing can be rebuilt; ToString gives only the text. A default value has null
    /// fields, while the one-argument constructor sets Before and After to empty.
    /// </summary>
    internal struct FormatDataSupport
    {
        private string _text;
        private string _after;
        private string _before;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal string After
        {
            get { return _after; }
            set { _after = value; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal string Before
        {
            get { return _before; }
            set { _before = value; }
        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public FormatDataSupport(string text)
        {
            _text = text;
            _after = string.Empty;
            _before = string.Empty;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public FormatDataSupport(string text, string before, string after)
        {

            _text = text;
            _before = before;
            _after = after;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// ArrayList with a FormatDataSupport indexer. A failing read, such as an index out of range,
    /// returns a default FormatDataSupport with null fields, and a failing write leaves the list
    /// unchanged, so neither throws.
    /// </summary>
    internal class FormatDataSupportCollection : System.Collections.ArrayList
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public new FormatDataSupport this[int index]
        {
            get
            {
                try
                {
                    return (FormatDataSupport)base[index];
                }
                catch (Exception) { }
                return new FormatDataSupport();
            }
            set
            {
                try
                {
                    base[index] = value;
                }
                catch (Exception) { }
            }
        }
    }


    /// <summary>
    /// Thrown by the parsing helpers when text lacks the expected bracket or comma layout.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class RapidDataFormatException : Exception
    {
        public RapidDataFormatException() { }

        public RapidDataFormatException(string message) : base(message) { }

        public RapidDataFormatException(string message, Exception inner) : base(message, inner) { }
    }
}

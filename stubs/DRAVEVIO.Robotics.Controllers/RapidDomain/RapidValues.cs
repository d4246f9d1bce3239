// Stand-in for the controller API's RAPID value types (Num, Dnum, Bool, String, RobTarget,
// LoadData, UserDefined, ArrayData): values of the simulated controller, kept as trees of RAPID
// literal text and read and written as RAPID text (ToString / FillFromString).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// A RAPID value that can be filled from its RAPID text; ToString gives the RAPID text.
    /// </summary>
    public interface IRapidData
    {
        /// <summary>Sets the value from RAPID text.</summary>
        void FillFromString(string value);
    }

    /// <summary>
    /// A RAPID literal as a tree: an atom (number, bool, quoted string, name) or an aggregate
    /// <c>[a,b,...]</c>. Values handed out by the API share nodes with their parents, so a change
    /// of a component shows in the record that holds it.
    /// </summary>
    internal sealed class RapidValue
    {
        /// <summary>Atom text as written in RAPID (strings keep their quotes); null for aggregates.</summary>
        internal string Atom;
        /// <summary>Items of an aggregate; null for atoms.</summary>
        internal List<RapidValue> Items;

        internal RapidValue(string atom)
        {
            Atom = atom;
        }

        internal RapidValue(List<RapidValue> items)
        {
            Items = items;
        }

        internal bool IsString
        {
            get { return Atom != null && Atom.Length >= 2 && Atom[0] == '"'; }
        }

        internal bool IsBool
        {
            get { return Atom == "TRUE" || Atom == "FALSE"; }
        }

        internal bool IsNumber
        {
            get
            {
                double d;
                return Atom != null && double.TryParse(Atom, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }
        }

        internal RapidValue Clone()
        {
            if (Items == null)
            {
                return new RapidValue(Atom);
            }
            List<RapidValue> items = new List<RapidValue>(Items.Count);
            foreach (RapidValue item in Items)
            {
                items.Add(item.Clone());
            }
            return new RapidValue(items);
        }

        /// <summary>Takes over the content of another value (a copy of it).</summary>
        internal void Assign(RapidValue other)
        {
            RapidValue copy = other.Clone();
            Atom = copy.Atom;
            Items = copy.Items;
        }

        public override string ToString()
        {
            if (Items == null)
            {
                return Atom;
            }
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Items[i].ToString());
            }
            return sb.Append(']').ToString();
        }

        /// <summary>
        /// Parses RAPID literal text, quote-aware; <c>True</c>/<c>False</c> in any case become
        /// <c>TRUE</c>/<c>FALSE</c>. Throws GeneralException on malformed text.
        /// </summary>
        internal static RapidValue Parse(string text)
        {
            if (text == null)
            {
                throw new GeneralException("No RAPID value text.");
            }
            int pos = 0;
            RapidValue value = ParseItem(text, ref pos);
            SkipBlanks(text, ref pos);
            if (pos != text.Length)
            {
                throw new GeneralException("Invalid RAPID value: " + text);
            }
            return value;
        }

        private static void SkipBlanks(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private static RapidValue ParseItem(string text, ref int pos)
        {
            SkipBlanks(text, ref pos);
            if (pos < text.Length && text[pos] == '[')
            {
                pos++;
                List<RapidValue> items = new List<RapidValue>();
                SkipBlanks(text, ref pos);
                if (pos < text.Length && text[pos] == ']')
                {
                    pos++;
                    return new RapidValue(items);
                }
                while (true)
                {
                    items.Add(ParseItem(text, ref pos));
                    SkipBlanks(text, ref pos);
                    if (pos >= text.Length)
                    {
                        throw new GeneralException("Unclosed '[' in RAPID value: " + text);
                    }
                    char c = text[pos++];
                    if (c == ']')
                    {
                        return new RapidValue(items);
                    }
                    if (c != ',')
                    {
                        throw new GeneralException("Invalid RAPID value: " + text);
                    }
                }
            }
            if (pos < text.Length && text[pos] == '"')
            {
                int start = pos++;
                while (true)
                {
                    if (pos >= text.Length)
                    {
                        throw new GeneralException("Unclosed string in RAPID value: " + text);
                    }
                    if (text[pos] == '\\' && pos + 1 < text.Length)
                    {
                        pos += 2;
                        continue;
                    }
                    if (text[pos] == '"')
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == '"')
                        {
                            pos += 2;
                            continue;
                        }
                        pos++;
                        return new RapidValue(text.Substring(start, pos - start));
                    }
                    pos++;
                }
            }
            int begin = pos;
            while (pos < text.Length && text[pos] != ',' && text[pos] != ']' && text[pos] != '[' && text[pos] != '"')
            {
                pos++;
            }
            string atom = text.Substring(begin, pos - begin).Trim();
            if (atom.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || atom.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                atom = atom.ToUpperInvariant();
            }
            return new RapidValue(atom);
        }

        /// <summary>RAPID text of a string value: quoted, with <c>"</c> and <c>\</c> doubled.</summary>
        internal static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>The string a quoted RAPID string stands for; other text is returned as it is.</summary>
        internal static string Unquote(string text)
        {
            if (text == null || text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
            {
                return text ?? string.Empty;
            }
            return text.Substring(1, text.Length - 2).Replace("\"\"", "\"").Replace("\\\\", "\\");
        }

        /// <summary>RAPID text of a number: integers without decimals, others invariant.</summary>
        internal static string FormatNumber(double value)
        {
            double abs = Math.Abs(value);
            if (abs >= 1E9 && abs < 1E30)
            {
                return value.ToString("0.#########E+00", CultureInfo.InvariantCulture);
            }
            if (value == Math.Floor(value))
            {
                return value.ToString("0", CultureInfo.InvariantCulture);
            }
            return value.ToString("0.#########", CultureInfo.InvariantCulture);
        }

        internal static double ParseNumber(string text)
        {
            double d;
            if (text == null || !double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new GeneralException("Not a RAPID number: " + text);
            }
            return d;
        }

        internal static bool ParseBool(string text)
        {
            string t = (text ?? string.Empty).Trim();
            if (t.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (t.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            throw new GeneralException("Not a RAPID bool: " + text);
        }
    }

    /// <summary>
    /// What the simulated controller knows of RAPID data types: the built-in ones, the record
    /// types declared in the loaded modules, default values, and how a value is checked and
    /// converted when written.
    /// </summary>
    internal static class RapidTypes
    {
        /// <summary>Record types declared with RECORD ... ENDRECORD: name to (component, type) list.</summary>
        internal static readonly Dictionary<string, List<KeyValuePair<string, string>>> Records =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Default literals of the built-in types used by the cell.</summary>
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "num", "0" }, { "dnum", "0" }, { "bool", "FALSE" }, { "string", "\"\"" },
            { "pos", "[0,0,0]" }, { "orient", "[1,0,0,0]" }, { "pose", "[[0,0,0],[1,0,0,0]]" },
            { "confdata", "[0,0,0,0]" }, { "extjoint", "[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]" },
            { "robtarget", "[[0,0,0],[1,0,0,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]]" },
            { "loaddata", "[0.001,[0,0,0.001],[1,0,0,0],0,0,0]" },
        };

        /// <summary>Type of component <paramref name="index"/> of a record type, or null when unknown.</summary>
        internal static string ComponentType(string recordType, int index)
        {
            List<KeyValuePair<string, string>> comps;
            if (recordType != null && Records.TryGetValue(recordType, out comps) && index >= 0 && index < comps.Count)
            {
                return comps[index].Value;
            }
            return null;
        }

        /// <summary>Default value of a type, or null when the type is unknown.</summary>
        internal static RapidValue DefaultValue(string type, int[] dims)
        {
            RapidValue element = DefaultValue(type);
            if (element == null || dims == null)
            {
                return element;
            }
            return DefaultArray(element, dims, 0);
        }

        private static RapidValue DefaultArray(RapidValue element, int[] dims, int level)
        {
            List<RapidValue> items = new List<RapidValue>();
            for (int i = 0; i < dims[level]; i++)
            {
                items.Add(level == dims.Length - 1 ? element.Clone() : DefaultArray(element, dims, level + 1));
            }
            return new RapidValue(items);
        }

        private static RapidValue DefaultValue(string type)
        {
            string text;
            if (Defaults.TryGetValue(type, out text))
            {
                return RapidValue.Parse(text);
            }
            List<KeyValuePair<string, string>> comps;
            if (!Records.TryGetValue(type, out comps))
            {
                return null;
            }
            List<RapidValue> items = new List<RapidValue>();
            foreach (KeyValuePair<string, string> comp in comps)
            {
                RapidValue item = DefaultValue(comp.Value);
                if (item == null)
                {
                    return null;
                }
                items.Add(item);
            }
            return new RapidValue(items);
        }

        /// <summary>
        /// Checks a new value against the current one and the declared type and returns it in the
        /// controller's form: aggregates must have the same shape, numbers stay numbers and bools
        /// bools, and a bare atom written where a string is held becomes that string.
        /// </summary>
        internal static RapidValue Conform(RapidValue value, RapidValue current, string type, int arrayLevels)
        {
            if (arrayLevels > 0 || current.Items != null)
            {
                if (value.Items == null || current.Items == null || value.Items.Count != current.Items.Count)
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture,
                        "Value {0} does not fit data of type {1} holding {2}.", value, type, current));
                }
                List<RapidValue> items = new List<RapidValue>();
                for (int i = 0; i < value.Items.Count; i++)
                {
                    string itemType = arrayLevels > 0 ? type : ComponentType(type, i);
                    items.Add(Conform(value.Items[i], current.Items[i], itemType, arrayLevels > 0 ? arrayLevels - 1 : 0));
                }
                return new RapidValue(items);
            }
            string t = type == null ? null : type.ToLowerInvariant();
            bool wantString = t == "string" || (t == null && current.IsString);
            bool wantBool = t == "bool" || (t == null && current.IsBool);
            bool wantNumber = t == "num" || t == "dnum" || (t == null && current.IsNumber);
            if (wantString && !value.IsString)
            {
                if (value.Items != null)
                {
                    throw new GeneralException("A string was expected instead of " + value + ".");
                }
                return new RapidValue(RapidValue.Quote(value.Atom));
            }
            if ((wantBool && !value.IsBool) || (wantNumber && !value.IsNumber))
            {
                throw new GeneralException(string.Format(CultureInfo.InvariantCulture,
                    "Value {0} does not fit data of type {1} holding {2}.", value, type ?? "?", current));
            }
            return value.Clone();
        }

        /// <summary>
        /// The API object for a value node: by the declared type when known, else by the text
        /// (aggregate, quoted string, bool, number). The object shares the node.
        /// </summary>
        internal static IRapidData Wrap(RapidValue node, string type)
        {
            string t = type == null ? null : type.ToLowerInvariant();
            if (t == null && node.Atom != null)
            {
                t = node.IsString ? "string" : node.IsBool ? "bool" : node.IsNumber ? "num" : null;
            }
            switch (t)
            {
                case "num":
                    return new Num(node);
                case "dnum":
                    return new Dnum(node);
                case "bool":
                    return new Bool(node);
                case "string":
                    return new String(node);
                case "robtarget":
                    return new RobTarget(node);
                case "loaddata":
                    return new LoadData(node);
                default:
                    return new UserDefined(node, type);
            }
        }
    }

    /// <summary>RAPID <c>num</c>.</summary>
    public struct Num : IRapidData
    {
        private double _value;
        private readonly RapidValue _node;

        /// <summary>Creates a num with the given value.</summary>
        public Num(double value)
        {
            _value = value;
            _node = null;
        }

        internal Num(RapidValue node)
        {
            _node = node;
            _value = RapidValue.ParseNumber(node.Atom);
        }

        /// <summary>The value.</summary>
        public double Value
        {
            get { return _value; }
        }

        /// <summary>Sets the value from RAPID text such as <c>3</c> or <c>-2.5</c>.</summary>
        public void FillFromString(string value)
        {
            _value = RapidValue.ParseNumber(value);
            if (_node != null)
            {
                _node.Atom = ToString();
            }
        }

        /// <summary>RAPID text of the value.</summary>
        public override string ToString()
        {
            return RapidValue.FormatNumber(_value);
        }

        /// <summary>The value as a double.</summary>
        public static implicit operator double(Num value)
        {
            return value._value;
        }
    }

    /// <summary>RAPID <c>dnum</c>.</summary>
    public struct Dnum : IRapidData
    {
        private double _value;
        private readonly RapidValue _node;

        /// <summary>Creates a dnum with the given value.</summary>
        public Dnum(double value)
        {
            _value = value;
            _node = null;
        }

        internal Dnum(RapidValue node)
        {
            _node = node;
            _value = RapidValue.ParseNumber(node.Atom);
        }

        /// <summary>Sets the value from RAPID text.</summary>
        public void FillFromString(string value)
        {
            _value = RapidValue.ParseNumber(value);
            if (_node != null)
            {
                _node.Atom = ToString();
            }
        }

        /// <summary>RAPID text of the value.</summary>
        public override string ToString()
        {
            return RapidValue.FormatNumber(_value);
        }

        /// <summary>The value as a double.</summary>
        public static explicit operator double(Dnum value)
        {
            return value._value;
        }
    }

    /// <summary>RAPID <c>bool</c>.</summary>
    public struct Bool : IRapidData
    {
        private bool _value;
        private readonly RapidValue _node;

        /// <summary>Creates a bool with the given value.</summary>
        public Bool(bool value)
        {
            _value = value;
            _node = null;
        }

        internal Bool(RapidValue node)
        {
            _node = node;
            _value = RapidValue.ParseBool(node.Atom);
        }

        /// <summary>Sets the value from <c>TRUE</c>/<c>FALSE</c> in any case.</summary>
        public void FillFromString(string value)
        {
            _value = RapidValue.ParseBool(value);
            if (_node != null)
            {
                _node.Atom = ToString();
            }
        }

        /// <summary><c>TRUE</c> or <c>FALSE</c>.</summary>
        public override string ToString()
        {
            return _value ? "TRUE" : "FALSE";
        }

        /// <summary>The value as a bool.</summary>
        public static implicit operator bool(Bool value)
        {
            return value._value;
        }
    }

    /// <summary>RAPID <c>string</c>; ToString gives the quoted RAPID text.</summary>
    public struct String : IRapidData
    {
        private string _value;
        private readonly RapidValue _node;

        /// <summary>Creates a string with the given text.</summary>
        public String(string value)
        {
            _value = value ?? string.Empty;
            _node = null;
        }

        internal String(RapidValue node)
        {
            _node = node;
            _value = RapidValue.Unquote(node.Atom);
        }

        /// <summary>Sets the text from quoted RAPID text, or takes unquoted text as it is.</summary>
        public void FillFromString(string value)
        {
            _value = RapidValue.Unquote(value);
            if (_node != null)
            {
                _node.Atom = ToString();
            }
        }

        /// <summary>The quoted RAPID text.</summary>
        public override string ToString()
        {
            return RapidValue.Quote(_value);
        }

        /// <summary>The text itself, without quotes.</summary>
        public static explicit operator string(String value)
        {
            return value._value ?? string.Empty;
        }
    }

    /// <summary>RAPID <c>robtarget</c>: position, orientation, configuration, external axes.</summary>
    public struct RobTarget : IRapidData
    {
        private RapidValue _node;

        internal RobTarget(RapidValue node)
        {
            _node = node;
        }

        /// <summary>Sets the value from RAPID text <c>[[x,y,z],[q1,q2,q3,q4],[cf1,cf4,cf6,cfx],[ea..ef]]</c>.</summary>
        public void FillFromString(string value)
        {
            RapidValue parsed = RapidValue.Parse(value);
            if (parsed.Items == null || parsed.Items.Count != 4)
            {
                throw new GeneralException("Not a robtarget: " + value);
            }
            if (_node == null)
            {
                _node = parsed;
            }
            else
            {
                _node.Assign(parsed);
            }
        }

        /// <summary>RAPID text of the value.</summary>
        public override string ToString()
        {
            return _node == null ? RapidTypes.DefaultValue("robtarget", null).ToString() : _node.ToString();
        }
    }

    /// <summary>RAPID <c>loaddata</c>: mass, centre of gravity, axes of moment, inertia.</summary>
    public class LoadData : IRapidData
    {
        private readonly RapidValue _node;

        /// <summary>Creates the default load (mass 0.001 kg).</summary>
        public LoadData()
        {
            _node = RapidTypes.DefaultValue("loaddata", null);
        }

        internal LoadData(RapidValue node)
        {
            _node = node;
        }

        /// <summary>Sets the value from RAPID text <c>[mass,[x,y,z],[q1,q2,q3,q4],ix,iy,iz]</c>.</summary>
        public void FillFromString(string value)
        {
            RapidValue parsed = RapidValue.Parse(value);
            if (parsed.Items == null || parsed.Items.Count != 6)
            {
                throw new GeneralException("Not a loaddata: " + value);
            }
            _node.Assign(parsed);
        }

        /// <summary>RAPID text of the value.</summary>
        public override string ToString()
        {
            return _node.ToString();
        }
    }

    /// <summary>A value of a record type (or any other non-built-in type), with settable components.</summary>
    public class UserDefined : IRapidData, IDisposable
    {
        private readonly RapidValue _node;
        private readonly string _type;

        internal UserDefined(RapidValue node, string type)
        {
            _node = node;
            _type = type;
        }

        /// <summary>The components of the record, in declaration order (0-based).</summary>
        public RapidDataCollection Components
        {
            get { return new RapidDataCollection(_node, _type); }
        }

        /// <summary>Sets the whole value from RAPID text, e.g. <c>["a, b",True,3,[1,2]]</c>.</summary>
        public void FillFromString(string value)
        {
            _node.Assign(RapidValue.Parse(value));
        }

        /// <summary>RAPID text of the value.</summary>
        public override string ToString()
        {
            return _node.ToString();
        }

        /// <summary>Releases the value (nothing to release in the simulation).</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>The components of a record value.</summary>
    public class RapidDataCollection
    {
        private readonly RapidValue _node;
        private readonly string _type;

        internal RapidDataCollection(RapidValue node, string type)
        {
            if (node.Items == null)
            {
                throw new GeneralException("The value " + node + " has no components.");
            }
            _node = node;
            _type = type;
        }

        /// <summary>Number of components.</summary>
        public int Length
        {
            get { return _node.Items.Count; }
        }

        /// <summary>Component <paramref name="index"/> (0-based); setting it replaces the component in the record.</summary>
        public IRapidData this[int index]
        {
            get { return RapidTypes.Wrap(_node.Items[index], RapidTypes.ComponentType(_type, index)); }
            set { _node.Items[index].Assign(RapidValue.Parse(value.ToString())); }
        }
    }

    /// <summary>A RAPID array value; elements are addressed 1-based, one index per dimension.</summary>
    public class ArrayData : IRapidData
    {
        private readonly RapidValue _node;
        private readonly int[] _dims;
        private readonly string _elementType;

        internal ArrayData(RapidValue node, int[] dims, string elementType)
        {
            _node = node;
            _dims = dims;
            _elementType = elementType;
        }

        /// <summary>Number of dimensions.</summary>
        public int Rank
        {
            get { return _dims.Length; }
        }

        /// <summary>Total number of elements.</summary>
        public int Length
        {
            get
            {
                int n = 1;
                foreach (int d in _dims)
                {
                    n *= d;
                }
                return n;
            }
        }

        /// <summary>Size of dimension <paramref name="dimension"/> (0-based dimension number).</summary>
        public int GetLength(int dimension)
        {
            return _dims[dimension];
        }

        /// <summary>The element at the given 1-based indexes.</summary>
        public IRapidData this[params int[] indexes]
        {
            get
            {
                RapidValue node = Element(_node, indexes);
                return indexes.Length >= _dims.Length ? RapidTypes.Wrap(node, _elementType) : new ArrayData(node, Tail(_dims, indexes.Length), _elementType);
            }
        }

        /// <summary>Sets the whole array from RAPID text.</summary>
        public void FillFromString(string value)
        {
            _node.Assign(RapidTypes.Conform(RapidValue.Parse(value), _node, _elementType, _dims.Length));
        }

        /// <summary>RAPID text of the array.</summary>
        public override string ToString()
        {
            return _node.ToString();
        }

        /// <summary>The node of an element at 1-based indexes; throws when out of range.</summary>
        internal static RapidValue Element(RapidValue array, int[] indexes)
        {
            RapidValue node = array;
            foreach (int i in indexes)
            {
                if (node.Items == null || i < 1 || i > node.Items.Count)
                {
                    throw new GeneralException(string.Format(CultureInfo.InvariantCulture, "Array index {0} out of range.", i));
                }
                node = node.Items[i - 1];
            }
            return node;
        }

        internal static int[] Tail(int[] dims, int skip)
        {
            int[] rest = new int[dims.Length - skip];
            Array.Copy(dims, skip, rest, 0, rest.Length);
            return rest;
        }
    }
}

// Stand-in for the controller API's configuration database: the simulated controller's
// configuration domains, read from and written to SYSPAR/<DOMAIN>.cfg in the controller's cfg
// text format, addressed as [domain, type, instance, attribute].

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    /// <summary>The configuration database of the controller.</summary>
    public class ConfigurationDatabase : IDisposable
    {
        private readonly SimState _state;

        internal ConfigurationDatabase(SimState state)
        {
            _state = state;
        }

        /// <summary>
        /// Reads an attribute at [domain, type, instance, attribute]. A flag attribute reads
        /// <c>TRUE</c> when present and <c>FALSE</c> when absent; anything else missing throws
        /// GeneralException.
        /// </summary>
        public string Read(params string[] path)
        {
            lock (SimState.Sync)
            {
                CfgType type = Domain(path).FindType(path[1]);
                CfgInstance inst = type == null ? null : type.Find(path[2]);
                if (inst == null)
                {
                    throw new GeneralException("No configuration instance " + string.Join("/", path));
                }
                int i = inst.IndexOf(path[3]);
                if (i >= 0)
                {
                    return inst.Attributes[i].Value ?? "TRUE";
                }
                if (type.Flags.Contains(path[3]))
                {
                    return "FALSE";
                }
                throw new GeneralException("No configuration attribute " + string.Join("/", path));
            }
        }

        /// <summary>
        /// Writes an attribute at [domain, type, instance, attribute] (creating the type and
        /// instance when missing) and saves the domain to its SYSPAR file.
        /// </summary>
        public void Write(string value, params string[] path)
        {
            lock (SimState.Sync)
            {
                CfgDomain domain = Domain(path);
                CfgType type = domain.FindType(path[1]);
                if (type == null)
                {
                    type = new CfgType(path[1]);
                    domain.Types.Add(type);
                }
                CfgInstance inst = type.Find(path[2]);
                if (inst == null)
                {
                    inst = new CfgInstance();
                    inst.Set("Name", path[2]);
                    type.Instances.Add(inst);
                }
                if (type.Flags.Contains(path[3]) && (value == "TRUE" || value == "FALSE" || value == "True" || value == "False"))
                {
                    inst.SetFlag(path[3], value.Equals("TRUE", StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    inst.Set(path[3], value ?? string.Empty);
                }
                // This stub writes the whole domain back to its SYSPAR cfg file on every Write,
                // whereas a real controller keeps a written value in its configuration database
                // and writes no cfg file for it.
                domain.SaveAs(domain.FilePath);
            }
        }

        private CfgDomain Domain(string[] path)
        {
            if (path == null || path.Length != 4)
            {
                throw new GeneralException("A configuration path is [domain, type, instance, attribute].");
            }
            CfgDomain domain;
            if (!_state.Domains.TryGetValue(path[0], out domain))
            {
                throw new GeneralException("No configuration domain " + path[0]);
            }
            return domain;
        }

        /// <summary>The domain of that name (EIO, MOC, MMC, PROC, SIO, SYS).</summary>
        internal DomainAccess GetDomain(string name)
        {
            CfgDomain domain;
            if (!_state.Domains.TryGetValue(name, out domain))
            {
                throw new GeneralException("No configuration domain " + name);
            }
            return new DomainAccess(domain);
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A configuration domain as handed out by ConfigurationDatabase.GetDomain.</summary>
    internal sealed class DomainAccess
    {
        internal DomainAccess(CfgDomain domain)
        {
            CfgDomain = domain;
        }

        /// <summary>The domain's content.</summary>
        internal CfgDomain CfgDomain { get; private set; }
    }

    /// <summary>A configuration domain: header line and types in file order.</summary>
    internal sealed class CfgDomain
    {
        private SimState _state;
        internal string Name;
        internal string Header;
        internal string FilePath;
        internal readonly List<CfgType> Types = new List<CfgType>();

        internal CfgType FindType(string name)
        {
            return Types.Find(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Reads a cfg file: <c>DOMAIN:CFG_1.0:...</c>, <c>#</c> comments, <c>TYPE:</c> lines, instances with <c>\</c> continuations.</summary>
        internal static CfgDomain Load(string path, SimState state)
        {
            CfgDomain domain = new CfgDomain { _state = state, FilePath = path };
            CfgType type = null;
            StringBuilder pending = new StringBuilder();
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                if (domain.Header == null)
                {
                    if (trimmed.Length > 0)
                    {
                        domain.Header = trimmed;
                        domain.Name = trimmed.Split(':')[0];
                    }
                    continue;
                }
                if (trimmed.StartsWith("#", StringComparison.Ordinal) || trimmed.Length == 0)
                {
                    domain.Flush(type, pending);
                    continue;
                }
                if (!char.IsWhiteSpace(line[0]) && !trimmed.StartsWith("-", StringComparison.Ordinal) && trimmed.EndsWith(":", StringComparison.Ordinal))
                {
                    domain.Flush(type, pending);
                    type = new CfgType(trimmed.TrimEnd(':'));
                    domain.Types.Add(type);
                    continue;
                }
                if (trimmed.EndsWith("\\", StringComparison.Ordinal))
                {
                    pending.Append(trimmed, 0, trimmed.Length - 1).Append(' ');
                    continue;
                }
                pending.Append(trimmed);
                domain.Flush(type, pending);
            }
            domain.Flush(type, pending);
            if (domain.Name == null)
            {
                throw new GeneralException("Empty configuration file " + path);
            }
            return domain;
        }

        private void Flush(CfgType type, StringBuilder pending)
        {
            string text = pending.ToString().Trim();
            pending.Length = 0;
            if (text.Length == 0)
            {
                return;
            }
            if (type == null)
            {
                throw new GeneralException("Configuration instance outside a type in " + FilePath + ": " + text);
            }
            CfgInstance inst = new CfgInstance();
            int pos = 0;
            while (pos < text.Length)
            {
                if (char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                    continue;
                }
                if (text[pos] != '-')
                {
                    throw new GeneralException("Invalid configuration instance in " + FilePath + ": " + text);
                }
                int start = ++pos;
                while (pos < text.Length && !char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
                string name = text.Substring(start, pos - start);
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
                if (pos < text.Length && text[pos] == '"')
                {
                    int end = text.IndexOf('"', pos + 1);
                    if (end < 0)
                    {
                        throw new GeneralException("Unclosed quote in " + FilePath + ": " + text);
                    }
                    inst.Set(name, text.Substring(pos + 1, end - pos - 1));
                    pos = end + 1;
                }
                else if (pos < text.Length && !(text[pos] == '-' && pos + 1 < text.Length && char.IsLetter(text[pos + 1])))
                {
                    start = pos;
                    while (pos < text.Length && !char.IsWhiteSpace(text[pos]))
                    {
                        pos++;
                    }
                    inst.Set(name, text.Substring(start, pos - start));
                }
                else
                {
                    inst.SetFlag(name, true);
                    type.Flags.Add(name);
                }
            }
            type.Instances.Add(inst);
        }

        /// <summary>Writes the domain in the cfg format to a file (controller path).</summary>
        public void SaveAs(string path)
        {
            string target = _state.ResolvePath(path, null);
            StringBuilder sb = new StringBuilder(Header).Append("\r\n");
            lock (SimState.Sync)
            {
                foreach (CfgType type in Types)
                {
                    sb.Append("#\r\n").Append(type.Name).Append(":\r\n");
                    foreach (CfgInstance inst in type.Instances)
                    {
                        sb.Append("\r\n");
                        string line = "      ";
                        foreach (KeyValuePair<string, string> attr in inst.Attributes)
                        {
                            string token = attr.Value == null ? "-" + attr.Key : "-" + attr.Key + " \"" + attr.Value + "\"";
                            if (line.Length > 6 && line.Length + token.Length > 80)
                            {
                                sb.Append(line).Append("\\\r\n");
                                line = "      ";
                            }
                            line += token + " ";
                        }
                        sb.Append(line.TrimEnd()).Append("\r\n");
                    }
                    sb.Append("\r\n");
                }
            }
            File.WriteAllText(target, sb.ToString());
        }
    }

    /// <summary>A configuration type and its instances; remembers which attributes are flags.</summary>
    internal sealed class CfgType
    {
        internal readonly string Name;
        internal readonly List<CfgInstance> Instances = new List<CfgInstance>();
        internal readonly HashSet<string> Flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal CfgType(string name)
        {
            Name = name;
        }

        /// <summary>The instance whose Name is <paramref name="name"/>, or null.</summary>
        internal CfgInstance Find(string name)
        {
            return Instances.Find(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A configuration instance: attributes in order; a flag has a null value.</summary>
    internal sealed class CfgInstance
    {
        internal readonly List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();

        internal string Name
        {
            get { return Get("Name"); }
        }

        internal int IndexOf(string name)
        {
            return Attributes.FindIndex(a => a.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Value of an attribute (<c>TRUE</c> for a flag), or null.</summary>
        internal string Get(string name)
        {
            int i = IndexOf(name);
            return i < 0 ? null : Attributes[i].Value ?? "TRUE";
        }

        internal void Set(string name, string value)
        {
            int i = IndexOf(name);
            KeyValuePair<string, string> attr = new KeyValuePair<string, string>(i < 0 ? name : Attributes[i].Key, value);
            if (i < 0)
            {
                Attributes.Add(attr);
            }
            else
            {
                Attributes[i] = attr;
            }
        }

        internal void SetFlag(string name, bool on)
        {
            int i = IndexOf(name);
            if (!on)
            {
                if (i >= 0)
                {
                    Attributes.RemoveAt(i);
                }
            }
            else
            {
                Set(name, null);
            }
        }
    }
}

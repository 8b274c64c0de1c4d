// Replacement for IPWorks SNMP's Mibbrowser (namespace nsoftware.IPWorksSSNMP), which no registry
// here serves. Written from its one caller, SNMPAgent: it reads the OID assignments of SMI MIB
// modules and selects a node by numeric OID or by name. It has no licensing of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace nsoftware.IPWorksSSNMP
{
    public class Mibbrowser : IDisposable
    {
        private static readonly string[] Macros =
        {
            "OBJECT-TYPE", "MODULE-IDENTITY", "OBJECT-IDENTITY", "NOTIFICATION-TYPE",
            "OBJECT-GROUP", "NOTIFICATION-GROUP", "MODULE-COMPLIANCE",
        };

        // Strings and comments are matched so that they can be skipped.
        private static readonly Regex Token = new Regex("\"[^\"]*\"|--.*?(?:--|$)|::=|[{}(),;]|[^\\s{}(),;\"]+", RegexOptions.Multiline);

        // Each named node: the node it is assigned under and the numbers from there.
        private readonly Dictionary<string, KeyValuePair<string, string>> _nodes = new Dictionary<string, KeyValuePair<string, string>>();
        private Dictionary<string, string> _names;

        public Mibbrowser(string runtimeLicense)
        {
            RuntimeLicense = runtimeLicense;
        }

        public string RuntimeLicense { get; }

        public bool ExactMatch { get; set; }

        public string NodeOid { get; private set; }

        public string NodeFullLabel { get; private set; }

        public void LoadMib(string path)
        {
            var tokens = Token.Matches(File.ReadAllText(path)).Cast<Match>().Select(m => m.Value)
                .Where(t => !t.StartsWith("\"") && !t.StartsWith("--")).ToList();
            for (int i = 0; i + 3 < tokens.Count; i++)
            {
                bool objectIdentifier = tokens[i + 1] == "OBJECT" && tokens[i + 2] == "IDENTIFIER" && tokens[i + 3] == "::=";
                if (!char.IsLower(tokens[i][0]) || !(objectIdentifier || Macros.Contains(tokens[i + 1]))) continue;
                int start = tokens.IndexOf("::=", i) + 1;
                if (start == 0 || start >= tokens.Count || tokens[start] != "{") continue;
                int end = tokens.IndexOf("}", start);
                if (end < 0) break;
                Assign(tokens[i], tokens.GetRange(start + 1, end - start - 1));
                i = end;
            }
            _names = null;
        }

        // { parent name(n) ... n }: the first element is the parent, each later one a number below the one before.
        private void Assign(string name, List<string> value)
        {
            string parent = value[0], numbers = string.Empty;
            for (int j = 1; j < value.Count; j++)
            {
                if (value[j] == "(" || value[j] == ")") continue;
                if (j + 2 < value.Count && value[j + 1] == "(")
                {
                    numbers += "." + value[j + 2];
                    _nodes[value[j]] = new KeyValuePair<string, string>(parent, numbers);
                    j += 2;
                }
                else numbers += "." + value[j];
            }
            _nodes[name] = new KeyValuePair<string, string>(parent, numbers);
        }

        private string Oid(string name)
        {
            if (name == "iso") return "1";
            KeyValuePair<string, string> node;
            if (!_nodes.TryGetValue(name, out node)) return null;
            string parent = Oid(node.Key);
            return parent == null ? null : parent + node.Value;
        }

        // Selects a node by numeric OID or by name; throws when no loaded node is that OID or name.
        public void SelectNode(string node)
        {
            if (_names == null)
            {
                _names = new Dictionary<string, string> { { "1", "iso" } };
                foreach (var name in _nodes.Keys)
                {
                    string oid = Oid(name);
                    if (oid != null) _names[oid] = name;
                }
            }
            string selected = _names.ContainsKey(node) ? node
                : _names.Where(n => string.Equals(n.Value, node, ExactMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    .Select(n => n.Key).FirstOrDefault();
            if (selected == null) throw new ArgumentException("No loaded MIB node is " + node);
            string prefix = null, label = null;
            foreach (var number in selected.Split('.'))
            {
                prefix = prefix == null ? number : prefix + "." + number;
                string name;
                label = (label == null ? "" : label + ".") + (_names.TryGetValue(prefix, out name) ? name : number);
            }
            NodeOid = selected;
            NodeFullLabel = label;
        }

        public void Dispose()
        {
            _nodes.Clear();
            _names = null;
        }
    }
}

// Stand-in for the AutoMate AML engine's step parameters (namespace Aml.Engine). The host is not
// rebuilt: this holds one step's attributes by name, with the calls that the SNMP binders make.
using System;
using System.Collections.Generic;
using System.Reflection;
using AutoMate.Plugins;

namespace Aml.Engine
{
    // What the host hands a binder: the cipher for the passwords that a step stores.
    public interface IContext
    {
        string Encrypt(string text);

        string Decrypt(string text);
    }

    // The parameters of one step, by attribute name. An enum member is stored as its EnumMarkup Parameter.
    public class AmlParam : Dictionary<string, string>
    {
        public AmlParam() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public bool Has(string name) => ContainsKey(name);

        public string GetString(string name) => GetString(name, string.Empty);

        public string GetString(string name, string defaultValue)
        {
            string value;
            return TryGetValue(name, out value) ? value : defaultValue;
        }

        public bool GetBoolean(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(name), out value) ? value : defaultValue;
        }

        // A stored text that names no member gives the default, or throws when strict.
        public T GetEnum<T>(string name, T defaultValue, bool strict = false) where T : struct, Enum
        {
            string text;
            if (!TryGetValue(name, out text)) return defaultValue;
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Markup(field).Equals(text, StringComparison.OrdinalIgnoreCase)) return (T)field.GetValue(null);
            }
            if (strict) throw new FormatException(name + ": " + text);
            return defaultValue;
        }

        public void Set(string name, string value) => Set(name, value, false);

        // A null value, or an empty one unless keepEmpty, leaves the parameter out.
        public void Set(string name, string value, bool keepEmpty)
        {
            if (value == null || (value.Length == 0 && !keepEmpty)) Remove(name);
            else this[name] = value;
        }

        public void Set(string name, Enum value) => Set(name, Markup(value.GetType().GetField(value.ToString())));

        private static string Markup(FieldInfo field)
        {
            var markup = field.GetCustomAttribute<EnumMarkupAttribute>();
            return markup != null ? markup.Parameter : field.Name;
        }
    }
}

/* Stand-in for the loader (BepInEx.Configuration): ConfigFile, which reads and writes a plug-in's .cfg
   file in BepInEx's format, with ConfigEntry<T>, ConfigDefinition and ConfigDescription. */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly BepInPlugin owner;
        private bool loading;   // no saving while the file's values are being taken in

        public string ConfigFilePath { get; }
        /// <summary>
        /// Fixed at true in this stub, unlike BepInEx, where a plug-in can set SaveOnConfigSet to
        /// false and save by hand.
        /// </summary>
        public bool SaveOnConfigSet { get; } = true;
        // "Section/Key = value" lines the file holds that nothing has bound (yet).
        protected Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            owner = ownerMetadata;
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var definition = new ConfigDefinition(section, key);
            if (!TomlConverter.CanConvert(typeof(T))) throw new ArgumentException("Type " + typeof(T) + " can't be stored in a config file");
            if (entries.TryGetValue(definition, out ConfigEntryBase existing))
                return existing as ConfigEntry<T> ?? throw new InvalidOperationException("'" + definition + "' is already bound with type " + existing.SettingType);
            var entry = new ConfigEntry<T>(this, defaultValue, new ConfigDescription(description));
            entries[definition] = entry;
            if (OrphanedEntries.TryGetValue(definition, out string saved))
            {
                loading = true;
                try { entry.SetSerializedValue(saved); } finally { loading = false; }
                OrphanedEntries.Remove(definition);
            }
            if (SaveOnConfigSet) Save();
            return entry;
        }

        // Reads the file: "[Section]" headers and "Key = Value" lines; '#' lines are comments.
        public void Reload()
        {
            OrphanedEntries.Clear();
            string section = "";
            loading = true;
            try
            {
                foreach (string raw in File.ReadAllLines(ConfigFilePath)) ReadLine(raw.Trim(), ref section);
            }
            finally { loading = false; }
        }

        private void ReadLine(string line, ref string section)
        {
            if (line.Length == 0 || line.StartsWith("#")) return;
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = line.Substring(1, line.Length - 2).Trim();
                return;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0) return;
            ConfigDefinition def;
            try { def = new ConfigDefinition(section, line.Substring(0, eq).Trim()); }
            catch (ArgumentException) { return; }   // a name no entry could have
            string value = line.Substring(eq + 1).Trim();
            if (entries.TryGetValue(def, out ConfigEntryBase entry)) entry.SetSerializedValue(value);
            else OrphanedEntries[def] = value;
        }

        // Writes every bound entry (with its description, type and default) and every orphan, by section.
        public void Save()
        {
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var sb = new StringBuilder();
            if (owner != null)
            {
                sb.AppendLine("## Settings file was created by plugin " + owner.Name + " v" + owner.Version);
                sb.AppendLine("## Plugin GUID: " + owner.GUID);
                sb.AppendLine();
            }
            var all = entries.Select(e => (def: e.Key, entry: e.Value, value: (string)null))
                .Concat(OrphanedEntries.Select(o => (def: o.Key, entry: (ConfigEntryBase)null, value: o.Value)));
            foreach (var section in all.GroupBy(x => x.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.AppendLine("[" + section.Key + "]");
                sb.AppendLine();
                foreach (var x in section.OrderBy(x => x.def.Key, StringComparer.Ordinal))
                {
                    if (x.entry != null) x.entry.WriteDescription(sb);
                    sb.AppendLine(x.def.Key + " = " + (x.entry != null ? x.entry.GetSerializedValue() : x.value));
                    sb.AppendLine();
                }
            }
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        internal void OnSettingChanged()
        {
            if (SaveOnConfigSet && !loading) Save();
        }
    }

    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            if (section == null || key == null) throw new ArgumentNullException(section == null ? nameof(section) : nameof(key));
            foreach (string s in new[] { section, key })
                if (s != s.Trim() || s.IndexOfAny(new[] { '=', '\n', '[', ']' }) >= 0)
                    throw new ArgumentException("Invalid character or outer whitespace in config name '" + s + "'");
            Section = section;
            Key = key;
        }

        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => (Section, Key).GetHashCode();
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public ConfigDescription(string description) => Description = description ?? "";
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(ConfigFile file, Type type, object defaultValue, ConfigDescription description)
        {
            ConfigFile = file;
            SettingType = type;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        public string GetSerializedValue() => TomlConverter.Write(BoxedValue, SettingType);

        // A value the file holds that doesn't read as this type leaves the current one.
        public void SetSerializedValue(string value)
        {
            // A value that does not parse is ignored silently in this stub, unlike BepInEx, which
            // logs a warning naming the setting and the bad value.
            try { BoxedValue = TomlConverter.Read(value, SettingType); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) { }
        }

        internal void WriteDescription(StringBuilder sb)
        {
            if (Description.Description.Length > 0)
                foreach (string line in Description.Description.Replace("\r", "").Split('\n'))
                    sb.AppendLine("## " + line);
            sb.AppendLine("# Setting type: " + SettingType.Name);
            sb.AppendLine("# Default value: " + TomlConverter.Write(DefaultValue, SettingType));
            if (SettingType.IsEnum) sb.AppendLine("# Acceptable values: " + string.Join(", ", Enum.GetNames(SettingType)));
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, T defaultValue, ConfigDescription description)
            : base(file, typeof(T), defaultValue, description) => value = defaultValue;

        public T Value
        {
            get => value;
            set
            {
                // Setting a value here only compares it and may save the file, unlike BepInEx,
                // which also clamps it to any acceptable values and raises SettingChanged events
                // on the entry and the file.
                if (Equals(this.value, value)) return;
                this.value = value;
                ConfigFile.OnSettingChanged();
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    // The text form of a value in the file: enums by name, bools as true/false.
    internal static class TomlConverter
    {
        /// <summary>
        /// Only enum and bool settings can be bound in this stub, unlike BepInEx, whose converter
        /// also handles strings, numbers and several Unity types.
        /// </summary>
        internal static bool CanConvert(Type t) => t.IsEnum || t == typeof(bool);

        internal static string Write(object value, Type t)
        {
            if (t == typeof(bool)) return (bool)value ? "true" : "false";
            if (t == typeof(string)) return ((string)value ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Read(string text, Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, text, true);
            return bool.Parse(text);
        }
    }
}

/*
 * Reads and writes the one settings.ini in the program's folder. Init(name) names the program:
 * the section "" stands for that program's own section "General_<name>"; "General" is shared by
 * all programs.
 */
using System.IO;

namespace Shared.Settings
{
    public static class IniParser
    {
        /// <summary>
        /// Maps each section name to its keys and values; every change lives here until SaveIniFile
        /// writes the whole file.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _sections = new();
        private static string _name = "";

        public static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.ini");

        public static void Init(string name)
        {
            _name = name;
            // Clearing first means a second Init drops values that were set but not saved.
            _sections.Clear();
            if (!File.Exists(FilePath)) return;

            // Keys that come before any header belong to the program's own section, because ""
            // resolves to it.
            var section = "";
            foreach (var raw in File.ReadAllLines(FilePath))
            {
                var line = raw.Trim();
                // Only the first '=' splits a line, so "a=b=c" gives key "a" and value "b=c"; a
                // "[]" header also means the program's own section.
                if (line.StartsWith('[') && line.EndsWith(']'))
                    section = line[1..^1];
                else if (line.Contains('=') && !line.StartsWith(';'))
                    GetSection(section)[line[..line.IndexOf('=')].Trim()] = line[(line.IndexOf('=') + 1)..].Trim();
            }
        }

        private static Dictionary<string, string> GetSection(string section)
        {
            // "" is resolved on each call with the current name, so after Init("Updater") it reads
            // General_Updater.
            section = section == "" ? "General_" + _name : section;
            // Reading a section creates it, so a section that was only looked up is listed by
            // GetSections and written by SaveIniFile as an empty header.
            if (!_sections.ContainsKey(section)) _sections[section] = new Dictionary<string, string>();
            return _sections[section];
        }

        public static string GetString(string key, string defaultValue = "", string section = "")
        {
            return GetSection(section).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue, string section = "")
        {
            // A missing key yields "", which fails to parse and gives the default, as does text
            // that is not a number.
            return int.TryParse(GetString(key, "", section), out var value) ? value : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue, string section = "")
        {
            return bool.TryParse(GetString(key, "", section), out var value) ? value : defaultValue;
        }

        public static List<string> GetSections()
        {
            return _sections.Keys.ToList();
        }

        public static void SetValue(string key, object value, string section = "")
        {
            GetSection(section)[key] = value.ToString() ?? "";
        }

        public static void SaveIniFile()
        {
            // Each section is written as its header followed by key=value lines; comment lines and
            // blank lines from the read file are not written back.
            File.WriteAllLines(FilePath, _sections.SelectMany(s => s.Value.Select(v => $"{v.Key}={v.Value}").Prepend($"[{s.Key}]")));
        }
    }
}

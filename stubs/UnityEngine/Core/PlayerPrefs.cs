// Stand-in for Unity's PlayerPrefs (UnityEngine): values kept in memory, saved to FilePath by Save and at exit, read back at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        // Changed since the last Save or Load: only then does the exit save write the file.
        private static bool dirty;

        // One "type<TAB>key<TAB>value" line per key (i int, s string), tabs and newlines escaped.
        // Default: one file per program in the temp folder, so separate programs don't share values.
        public static string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), (Assembly.GetEntryAssembly()?.GetName().Name ?? "unity") + ".playerprefs.txt");

        static PlayerPrefs()
        {
            Load();
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                if (dirty)
                {
                    Save();
                }
            };
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            dirty = true;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            dirty = true;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
            dirty = true;
        }

        // Engine.Reset: forgets the values without touching the file.
        internal static void Forget()
        {
            values.Clear();
            dirty = false;
        }

        public static void Save()
        {
            try
            {
                var text = new StringBuilder();
                foreach (var pair in values)
                {
                    string type = pair.Value is int ? "i" : "s";
                    string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
                }
                string folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(folder);
                File.WriteAllText(FilePath, text.ToString());
                dirty = false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Replaces the values in memory with the ones in FilePath (none if there is no file).
        public static void Load()
        {
            Forget();
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                {
                    values[key] = i;
                }
                else if (parts[0] == "s")
                {
                    values[key] = value;
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }
    }
}

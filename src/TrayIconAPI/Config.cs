using System;
using System.Collections.Generic;
using System.IO;

namespace TrayIconAPI
{
    public static class Config
    {
        public const string ApplicationName = "Guard Tray";
        /// <summary>
        /// Service 0 is the guard, which listens on [Guard] GuardPort; the rest serve it.
        /// </summary>
        public static readonly string[] ServiceNames = { "GuardService", "GuardHelper" };
        public static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.ini");
        /// <summary>
        /// Null where the file, section or key is missing.
        /// </summary>
        public static string GetIniValue(string file, string section, string key)
        {
            try
            {
                string[] lines = File.ReadAllLines(file);
                int idx = FindKey(lines, section, key, out _);
                return idx < 0 ? null : lines[idx].Substring(lines[idx].IndexOf('=') + 1).Trim();
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Replaces the key's line, else adds it to its section, else appends the section.
        /// </summary>
        public static bool SetIniValue(string file, string section, string key, string value)
        {
            try
            {
                List<string> lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
                int end;
                int idx = FindKey(lines, section, key, out end);
                string line = key + "=" + value;
                if (idx >= 0) lines[idx] = line;
                else if (end >= 0) lines.Insert(end, line);
                else lines.AddRange(new[] { "[" + section + "]", line });
                File.WriteAllLines(file, lines);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The key's line, or -1; end is the line after the section's last, or -1 without the
        /// section. Names compare without case.
        /// </summary>
        private static int FindKey(IList<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inside = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("["))
                {
                    inside = text.Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase);
                    if (inside) end = i + 1;
                }
                else if (inside && text.Length > 0)
                {
                    end = i + 1;
                    int eq = text.IndexOf('=');
                    if (eq > 0 && text.Substring(0, eq).Trim().Equals(key, StringComparison.OrdinalIgnoreCase)) return i;
                }
            }
            return -1;
        }
    }
}

using System;
using System.IO;

namespace RaldeRio.MfgCommon
{
    /// <summary>
    /// čtení hodnot z INI souboru ve formátu Windows ([sekce], klíč=hodnota)
    /// </summary>
    public static class IniFile
    {
        /// <summary>
        /// vrátí hodnotu klíče v sekci; chybějící soubor, sekce nebo klíč vrací defaultní hodnotu
        /// </summary>
        public static string ReadIniValue(string iniFile, string section, string key, string defaultValue)
        {
            if (string.IsNullOrEmpty(iniFile) || !File.Exists(iniFile)) return defaultValue;

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(iniFile))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return defaultValue;
        }
    }
}

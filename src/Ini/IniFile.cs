using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ini
{
    /// <summary>
    /// Reads and writes values of a UTF-8 INI text file made of [Section] lines and key=value lines.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns the value of the key in the section, or "" when the file, the section or the key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);
            if (index < 0) return "";
            return lines[index].Substring(lines[index].IndexOf('=') + 1);
        }

        /// <summary>
        /// Sets the value of the key in the section, adding the key, the section or the file as needed.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                if (sectionEnd < 0)
                {
                    lines.Add("[" + section + "]");
                    sectionEnd = lines.Count;
                }
                lines.Insert(sectionEnd, key + "=" + value);
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(path)) return new List<string>();
            return new List<string>(File.ReadAllLines(path, Encoding.UTF8));
        }

        /// <summary>
        /// Returns the line index of the key in the section, or -1; sectionEnd is the index after the
        /// section's last entry, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = SameName(line.Substring(1, line.Length - 2), section);
                    if (inSection) sectionEnd = i + 1;
                }
                else if (inSection && line != "")
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && SameName(line.Substring(0, equals), key)) return i;
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }

        private static bool SameName(string name, string wanted)
        {
            return string.Equals(name.Trim(), wanted, StringComparison.OrdinalIgnoreCase);
        }
    }
}

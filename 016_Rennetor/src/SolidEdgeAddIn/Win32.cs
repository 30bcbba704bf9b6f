using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Rennetor.SolidEdgeAddIn
{
    /// <summary>
    /// The Windows profile calls on INI files (such as Parasolid's export options), done on the
    /// file itself so that they behave the same on every platform.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Copies the key's value in the section (or the default, when the file, section or key is
        /// missing) into lpReturnedString, at most nSize - 1 characters, and returns their number.
        /// </summary>
        internal static uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName)
        {
            List<string> lines = File.Exists(lpFileName) ? new List<string>(File.ReadAllLines(lpFileName)) : new List<string>();
            int sectionEnd;
            int keyLine = FindKey(lines, lpAppName, lpKeyName, out sectionEnd);

            string value = (keyLine >= 0) ? lines[keyLine].Substring(lines[keyLine].IndexOf('=') + 1).Trim() : lpDefault;
            if (value.Length > nSize - 1)
                value = value.Substring(0, (int)nSize - 1);

            lpReturnedString.Length = 0;
            lpReturnedString.Append(value);
            return (uint)value.Length;
        }

        /// <summary>
        /// Sets the key in the section to the value, adding the key or the section where missing.
        /// </summary>
        internal static bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName)
        {
            List<string> lines = File.Exists(lpFileName) ? new List<string>(File.ReadAllLines(lpFileName)) : new List<string>();
            int sectionEnd;
            int keyLine = FindKey(lines, lpAppName, lpKeyName, out sectionEnd);

            string line = lpKeyName + "=" + lpString;
            if (keyLine >= 0)
            {
                lines[keyLine] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + lpAppName + "]");
                lines.Add(line);
            }

            File.WriteAllLines(lpFileName, lines.ToArray());
            return true;
        }

        /// <summary>
        /// Returns the line of the key in the section, or -1. sectionEnd is the line after the
        /// section's last entry, or -1 when there is no such section. Names ignore case.
        /// </summary>
        static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line.Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                }
                else if (inSection)
                {
                    if (line.Length > 0)
                        sectionEnd = i + 1;

                    int equalsSign = line.IndexOf('=');
                    if (equalsSign > 0 && string.Equals(line.Substring(0, equalsSign).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            return -1;
        }
    }
}

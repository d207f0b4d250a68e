/*
 * Reads and writes key=value pairs grouped under bracketed section headers in a text file. Every
 * call reloads the whole file, and every write rewrites it in UTF-8. FindKey serves both
 * operations by locating a key's line and, when the key is absent, the line where it can be
 * inserted within its section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// [section] key=value 格式的配置文件读写
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// 读取值，节或键不存在时返回空字符串
        /// </summary>
        public string ReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key, out int sectionEnd);
            // Everything after the first '=' is the value, so values may themselves contain '='.
            // For example, "a = x=y" gives "x=y".
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入值，节或键不存在时添加
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key, out int sectionEnd);
            if (index >= 0)
            {
                // The line is rewritten as key=value with no spaces around '=', whatever spacing
                // it had before.
                lines[index] = key + "=" + value;
            }
            else if (sectionEnd >= 0)
            {
                // Inserted right after the section's last non-empty line, so blank lines before
                // the next header stay below the new key.
                lines.Insert(sectionEnd, key + "=" + value);
            }
            else
            {
                // A missing section is appended at the end of the file along with its first key.
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        private List<string> ReadLines()
        {
            // A missing file reads as no lines, so ReadValue returns "" and the first WriteValue
            // creates the file.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        /// <summary>
        /// 返回键所在行；sectionEnd 为节末尾的插入位置，节不存在时为 -1
        /// </summary>
        private int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // The next header after the wanted section ends the search, so only the first
                    // section with that name is searched.
                    if (inSection)
                    {
                        return -1;
                    }
                    inSection = line.Substring(1, line.Length - 2).Trim() == section;
                    if (inSection)
                    {
                        // For a section with no keys, the insertion point stays right after its
                        // header.
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection && line.Length > 0)
                {
                    int eq = line.IndexOf('=');
                    // Lines whose first character is '=' are ignored. Keys are compared
                    // case-sensitively after trimming the spaces around them.
                    if (eq > 0 && line.Substring(0, eq).Trim() == key)
                    {
                        return i;
                    }
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}

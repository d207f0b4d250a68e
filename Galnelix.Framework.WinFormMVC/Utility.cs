using System;
using System.Security;
using System.Collections.Generic;
using System.Text;

namespace Galnelix.Framework.WinFormMVC
{
    public class Utility
    {
        #region JsonData格式化（可使用JsonMapper替代）
        /// <summary>
        /// 将字典格式化为Json字符串
        /// </summary>
        /// <param name="dict">字典</param>
        public static string ToJsonData(Dictionary<string, string> dict)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string>.KeyCollection keys = dict.Keys;
            sb.Append("{");
            foreach (string k in keys)
            {
                sb.Append("\"");
                sb.Append(k.Replace("\"", "\\\""));
                sb.Append("\"");
                sb.Append(":");
                string ele = dict[k] == null ? "" : dict[k];
                sb.Append("\"");
                // Backslashes are doubled before quotes are escaped, so the backslash added for a
                // quote is not doubled again. For example, a"b\ becomes a\"b\\. Newlines, returns
                // and tabs are escaped too.
                sb.Append( ele.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"));
                sb.Append("\"");
                sb.Append(",");
            }
            // Trim removes only the comma after the last pair, since the text starts with a brace.
            return sb.ToString().Trim(',') + "}";
        }
        #endregion JsonData格式化（可使用JsonMapper替代）

    }
}

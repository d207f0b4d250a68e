/*
 * Static helpers that write a message into a shared error dictionary under the checked key and
 * overwrite any earlier message for that key. Callers read a failure as the key being present
 * afterwards.
 */
using System.Collections.Generic;

namespace Galnelix.Framework.WinFormMVC
{
    /// <summary>
    /// 验证函数（不足时继续添加）
    /// </summary>
    public class Validation
    {
         /// <summary>
        /// 判空验证函数（不足时继续添加）
        /// </summary>
        /// <param name="dict">字典</param>
        public static void Require(Dictionary<string, string> dict, string strName, Dictionary<string, string> ErrorMessageDictionary)
        {
            // Only null or "" fail here, so a value of spaces passes, unlike the trimmed check
            // that ModelInBase uses for attributes.
            if (!dict.ContainsKey(strName) || string.IsNullOrEmpty(dict[strName]))
            {
                ErrorMessageDictionary[strName] = "不能为空";
            }
        }


        /// <summary>
        /// 字符长度验证函数（不足时继续添加）
        /// </summary>
        /// <param name="dict">字典</param>
        /// <param name="length">参数长度</param>
        public static void Min(Dictionary<string, string> dict, string strName, int length, Dictionary<string, string> ErrorMessageDictionary)
        {
            // A missing key passes, and a key mapped to null makes the Length access throw
            // NullReferenceException.
            if (dict.ContainsKey(strName) && dict[strName].Length < length)
            {
                ErrorMessageDictionary[strName] = "最长不得少于" + length + "个字";
            }
        }

        /// <summary>
        /// 字符长度验证函数（不足时继续添加）
        /// </summary>
        /// <param name="dict">字典</param>
        /// <param name="length">参数长度</param>
        public static void Max(Dictionary<string, string> dict, string strName, int length, Dictionary<string, string> ErrorMessageDictionary)
        {
            // With length 20, a 21-character value stores "最长不得超过20个字". A missing key passes, and
            // a null value throws as in Min.
            if (dict.ContainsKey(strName) && dict[strName].Length > length)
            {
                ErrorMessageDictionary[strName] = "最长不得超过" + length + "个字";
            }
        }
    }
}

/*
 * Stateless helpers for Unix-second conversion, random digit strings, ordinal key sorting and
 * URL-style joining of string dictionaries, lowercase MD5 hex, and a per-user application data
 * path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class Utilitys
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Random random = new Random();

        /// <summary>
        /// 本地时间转为 Unix 时间戳（秒）
        /// </summary>
        public static uint ToUnixTimp(DateTime time)
        {
            // Fractional seconds are truncated by the cast: 1970-01-01 00:01:30.9 UTC gives 90.
            return (uint)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Unix 时间戳（秒）转为本地时间
        /// </summary>
        public static DateTime UnixToTime(uint time)
        {
            return UnixEpoch.AddSeconds(time).ToLocalTime();
        }

        /// <summary>
        /// 生成 count 个 min 到 max 之间的随机数，连成一个字符串
        /// </summary>
        public static string MakeRnd(int count, int min, int max)
        {
            StringBuilder sb = new StringBuilder();
            // Random is not thread-safe, so draws are serialised; max + 1 makes max itself
            // reachable because Next's upper bound is exclusive. With count 3, min 0 and max 9 a
            // result could be "507"; values of 10 or more make the length vary.
            lock (random)
            {
                for (int i = 0; i < count; i++)
                {
                    sb.Append(random.Next(min, max + 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 按键名（序数比较）排序
        /// </summary>
        public static Dictionary<string, string> SortDictionary(Dictionary<string, string> dict)
        {
            // Ordinal order compares UTF-16 code units, so "B" sorts before "a"; the result is a
            // new dictionary filled in that order.
            return dict.OrderBy(p => p.Key, StringComparer.Ordinal).ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// 字典转为 key=value&amp;... 的查询字符串，值经过 URL 编码
        /// </summary>
        public static string DictionaryToUrl(Dictionary<string, string> dict)
        {
            // Only values are escaped, and a null value becomes empty: a="x y" and b=null give
            // a=x%20y&b=.
            return string.Join("&", dict.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>
        /// UTF-8 字节的 MD5，小写十六进制
        /// </summary>
        public static string MD5(string str)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                // Each byte becomes two lowercase hex digits, so the result is always 32
                // characters.
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 用户应用数据目录下本客户端的文件路径，目录不存在时创建
        /// </summary>
        public static string GetUserApplicationPath(string fileName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Galnelix.Trade.TradeClient", fileName);
            // CreateDirectory does nothing when the folder exists, and it also creates any
            // subfolder named inside fileName.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }
    }
}

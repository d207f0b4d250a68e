/*
 * Stores bars for one period type per product as a JSON list in a file and merges bars received
 * from the server into that list. Subclasses set filePath and supply the period type. Bar times
 * are snapped to the start of their period, so received bars can be matched with stored ones by
 * time. Merge updates the caller's list, saves it, and returns the first index that changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galnelix.Trade.Server.Model;
using Newtonsoft.Json;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 功能: 周期K线数据文件操作基类，每个商品一个文件，位于 filePath 指定的目录
    /// </summary>
    public abstract class PeriodFile
    {
        /// <summary>
        /// 数据目录，如 "\\Week\\"
        /// </summary>
        protected string filePath;
        /// <summary>
        /// 周期数
        /// </summary>
        protected int periodCount;
        /// <summary>
        /// 单位周期秒数
        /// </summary>
        protected int periodSeconds;

        public PeriodFile(int periodCount, int periodSeconds)
        {
            this.periodCount = periodCount;
            this.periodSeconds = periodSeconds;
        }

        /// <summary>
        /// 周期类型，请求K线时的 Type
        /// </summary>
        public abstract int GetTypeIndex();

        /// <summary>
        /// 取得时间戳的标准值：所在周期的起点
        /// </summary>
        public virtual UInt32 GetStandTime(UInt32 time)
        {
            // Example: periodCount 5 and periodSeconds 60 give 300-second periods, so time 1000
            // maps to 900.
            uint length = (uint)(periodCount * periodSeconds);
            return time - time % length;
        }

        /// <summary>
        /// 商品数据文件的路径
        /// </summary>
        private string GetFileName(string code)
        {
            // Surrounding slashes are trimmed and backslashes become the platform separator, so
            // "\\Week\\" becomes "Week" before being joined with the file name.
            string folder = filePath.Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar);
            return Utilitys.GetUserApplicationPath(Path.Combine(folder, code + ".json"));
        }

        /// <summary>
        /// 读取商品已保存的K线
        /// </summary>
        public List<KlineModel> Read(string code)
        {
            string fileName = GetFileName(code);
            // A product without a file gets an empty list.
            return File.Exists(fileName) ? JsonConvert.DeserializeObject<List<KlineModel>>(File.ReadAllText(fileName)) : new List<KlineModel>();
        }

        /// <summary>
        /// 把服务器返回的K线合并进 bars 并保存：标准时间与已有K线相同的替换它，更晚的追加在后。
        /// 返回第一根变化的K线的序号，没有变化时为 bars.Count
        /// </summary>
        public int Merge(string code, List<KlineModel> bars, List<KlineModel> received)
        {
            int first = bars.Count;
            foreach (KlineModel bar in received)
            {
                // The received bar's time is overwritten in place, so the caller's objects are
                // changed as well.
                bar.time = GetStandTime(bar.time);
                // Linear search by snapped time. A matching stored bar is replaced by the received
                // object.
                int index = bars.FindIndex(k => k.time == bar.time);
                if (index >= 0)
                {
                    bars[index] = bar;
                }
                else if (bars.Count == 0 || bar.time > bars[bars.Count - 1].time)
                {
                    bars.Add(bar);
                    index = bars.Count - 1;
                }
                else
                {
                    continue;
                }
                // Tracks the lowest changed index. With stored 100 and 200 and received 200 and
                // 300, it returns 1.
                first = Math.Min(first, index);
            }
            File.WriteAllText(GetFileName(code), JsonConvert.SerializeObject(bars));
            return first;
        }
    }
}

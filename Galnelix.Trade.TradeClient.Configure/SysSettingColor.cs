/*
 * Holds one Color per drawn element of the active color scheme and builds that set from a scheme
 * dictionary whose keys are the property names; PriceCache is declared here with no members.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 系统配色：当前配色方案的 23 个颜色
    /// </summary>
    public class SysSettingColor
    {
        public Color BackgroudColor { get; set; }
        public Color CrossColor { get; set; }
        public Color CrossTipBgColor { get; set; }
        public Color CrossTipColor { get; set; }
        public Color DownKFillColor { get; set; }
        public Color DownKLineColor { get; set; }
        public Color GridColor { get; set; }
        public Color MinutLineColor { get; set; }
        public Color MinutMALineColor { get; set; }
        public Color MoveSectionBorder { get; set; }
        public Color ProductNameColor { get; set; }
        public Color SectionBorderColor { get; set; }
        public Color SelectedSectionBorderColor { get; set; }
        public Color TableBorder { get; set; }
        public Color TableCellDefault { get; set; }
        public Color TableFall { get; set; }
        public Color TableHead { get; set; }
        public Color TableItemName { get; set; }
        public Color TableRise { get; set; }
        public Color TableSelectBackground { get; set; }
        public Color TipColor { get; set; }
        public Color UpKFillColor { get; set; }
        public Color UpKlineColor { get; set; }

        /// <summary>
        /// 由配色方案（颜色代码 -> 颜色）生成
        /// </summary>
        public static SysSettingColor FromSolution(Dictionary<string, Color> solution)
        {
            SysSettingColor setting = new SysSettingColor();
            // Reflection visits every public property, so the scheme must contain a key spelled
            // exactly like each property name, including forms such as BackgroudColor and
            // MinutLineColor; a missing key makes the dictionary indexer throw
            // KeyNotFoundException, extra keys are ignored, and a new property here needs a
            // matching key in every scheme passed in.
            foreach (var p in typeof(SysSettingColor).GetProperties())
            {
                p.SetValue(setting, solution[p.Name], null);
            }
            return setting;
        }
    }

    /// <summary>
    /// 行情缓存
    /// </summary>
    public class PriceCache
    {
    }
}

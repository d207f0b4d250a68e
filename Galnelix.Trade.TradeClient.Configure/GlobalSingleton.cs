/*
 * Holds client-wide state in one lazily created instance: login data, the TCP connection, product
 * lookups, the current period and the colour settings. On the first CreateInstance call, the
 * constructor fills the colour item map and only then are colour schemes loaded, because
 * LoadColorSolutions and MakeSolution walk that map's keys. Each scheme maps every item code to a
 * Color. Values from the user's config file overwrite the built-in ones. SysSettingColor is then
 * built from the scheme at the current index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 客户端全局状态
    /// </summary>
    public class GlobalSingleton
    {
        private static GlobalSingleton _instance = null;
        private static readonly object lockObj = new object();

        private GlobalSingleton()
        {
            // 颜色代码与显示名称，顺序即颜色项目列表的顺序
            string[] maps = {
                "BackgroudColor", "背景", "CrossColor", "十字光标", "CrossTipBgColor", "十字光标提示背景", "CrossTipColor", "十字光标提示文字",
                "DownKFillColor", "阴线填充", "DownKLineColor", "阴线", "GridColor", "网格", "MinutLineColor", "分时线",
                "MinutMALineColor", "分时均线", "MoveSectionBorder", "移动分区边框", "ProductNameColor", "商品名称", "SectionBorderColor", "分区边框",
                "SelectedSectionBorderColor", "选中分区边框", "TableBorder", "表格边框", "TableCellDefault", "表格默认", "TableFall", "表格下跌",
                "TableHead", "表头", "TableItemName", "表格项目名称", "TableRise", "表格上涨", "TableSelectBackground", "表格选中背景",
                "TipColor", "提示", "UpKFillColor", "阳线填充", "UpKlineColor", "阳线" };
            // The array is read two entries at a time, code then display name, so it must have an
            // even length. It holds 23 pairs here.
            for (int i = 0; i < maps.Length; i += 2)
            {
                ColorItemCodeNameAndShowNameMaps[maps[i]] = maps[i + 1];
            }
        }

        public static GlobalSingleton CreateInstance()
        {
            // The lock ensures concurrent first calls build only one instance. LoadColorSolutions
            // runs inside the lock, so no caller gets the instance before its colours are loaded.
            lock (lockObj)
            {
                if (_instance == null)
                {
                    _instance = new GlobalSingleton();
                    _instance.LoadColorSolutions();
                }
                return _instance;
            }
        }

        #region 用户
        public int CustomerId { get; set; }
        public string UserName { get; set; }
        public string SignStr { get; set; }
        public string PasswordMD5 { get; set; }
        #endregion

        #region 连接
        public TCPSingleton TCPSingleton { get; set; }
        public DateTime LastHeartBeat { get; set; }
        #endregion

        #region 商品
        public Dictionary<int, List<ProductModel_out>> CategoryProductDictionary { get; set; } = new Dictionary<int, List<ProductModel_out>>();
        public Dictionary<string, List<ProductModel_out>> ProductCodeDictionary { get; set; } = new Dictionary<string, List<ProductModel_out>>();
        public Dictionary<int, ProductModel_out> ProductIDDictionary { get; set; } = new Dictionary<int, ProductModel_out>();
        public List<ProductModel_out> TradingProductCollection { get; set; } = new List<ProductModel_out>();
        public ListModel_out<ProductCategoryModel_out> ProductCategoryCollection { get; set; } = new ListModel_out<ProductCategoryModel_out>();
        #endregion

        /// <summary>
        /// 当前周期（PeriodFile.GetTypeIndex）
        /// </summary>
        public int CurrentPeriodType { get; set; }

        #region 配色
        /// <summary>
        /// 配置文件名，位于 Utilitys.GetUserApplicationPath
        /// </summary>
        public string ConfigeIni { get; set; } = "Config.ini";
        /// <summary>
        /// Maps each colour item code to its display name. The key order is also the order in which
        /// MakeSolution assigns its positional colours.
        /// </summary>
        public Dictionary<string, string> ColorItemCodeNameAndShowNameMaps { get; } = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, Color>> ColorSolutions { get; set; }
        public int CurrentColorSolutionIndex { get; set; }
        public SysSettingColor SysSettingColor { get; set; }

        /// <summary>
        /// 读取配色方案：内置方案，配置文件中各方案的 "R,G,B" 值及新增方案，当前方案序号
        /// </summary>
        public void LoadColorSolutions()
        {
            ColorSolutions = new Dictionary<string, Dictionary<string, Color>>();
            // Colours are positional: the 23 arguments follow the map's key order, from
            // BackgroudColor first to UpKlineColor last.
            ColorSolutions["经典黑"] = MakeSolution(Color.Black, Color.White, Color.Navy, Color.White, Color.FromArgb(0, 255, 255), Color.FromArgb(0, 255, 255),
                Color.FromArgb(64, 0, 0), Color.White, Color.Yellow, Color.Gray, Color.Yellow, Color.FromArgb(128, 0, 0),
                Color.Red, Color.Gray, Color.White, Color.Lime, Color.Gray, Color.Yellow,
                Color.Red, Color.FromArgb(40, 40, 80), Color.White, Color.Black, Color.Red);
            ColorSolutions["明亮白"] = MakeSolution(Color.White, Color.Black, Color.LightYellow, Color.Black, Color.Green, Color.Green,
                Color.Gainsboro, Color.Blue, Color.Orange, Color.DarkGray, Color.Blue, Color.Silver,
                Color.DodgerBlue, Color.Silver, Color.Black, Color.Green, Color.Gainsboro, Color.Black,
                Color.Red, Color.LightBlue, Color.Black, Color.White, Color.Red);

            IniFile ini = new IniFile(Utilitys.GetUserApplicationPath(ConfigeIni));
            // Extra scheme names are stored as one comma-separated value, and an empty read yields
            // no names. A new name starts as a copy of 经典黑, so every item has a colour even where
            // the file lacks one. Names matching a built-in scheme are left as they are.
            foreach (string name in ini.ReadValue("ColorSolution", "NewColorSolutionNames").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!ColorSolutions.ContainsKey(name))
                {
                    ColorSolutions[name] = new Dictionary<string, Color>(ColorSolutions["经典黑"]);
                }
            }
            // Only the inner dictionaries are changed while the outer one is enumerated, so
            // enumeration of ColorSolutions is not disturbed.
            foreach (var solution in ColorSolutions)
            {
                foreach (string code in ColorItemCodeNameAndShowNameMaps.Keys)
                {
                    // Values are stored as "R,G,B". A value without exactly three parts, including
                    // an empty read, keeps the existing colour. A non-integer part makes int.Parse
                    // throw, and a component outside 0 to 255 makes Color.FromArgb throw.
                    string[] rgb = ini.ReadValue(solution.Key, code).Split(',');
                    if (rgb.Length == 3)
                    {
                        solution.Value[code] = Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
                    }
                }
            }
            int index;
            // Falls back to 0 when the stored index is missing, not a number, or out of range.
            CurrentColorSolutionIndex = int.TryParse(ini.ReadValue("ColorSolution", "CurrentColorSolutionIndex"), out index) && index >= 0 && index < ColorSolutions.Count ? index : 0;
            // The index follows the outer dictionary's enumeration order: the two built-in schemes
            // first, then the added names in the order read.
            SysSettingColor = SysSettingColor.FromSolution(new List<Dictionary<string, Color>>(ColorSolutions.Values)[CurrentColorSolutionIndex]);
        }

        private Dictionary<string, Color> MakeSolution(params Color[] colors)
        {
            Dictionary<string, Color> solution = new Dictionary<string, Color>();
            int i = 0;
            foreach (string code in ColorItemCodeNameAndShowNameMaps.Keys)
            {
                // Assumes colors has at least one entry per item code; extra entries are ignored.
                solution[code] = colors[i++];
            }
            return solution;
        }
        #endregion
    }
}

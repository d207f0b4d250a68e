/*
 * Base for indicator charts. A subclass declares parameters and outputs, and its Compute fills
 * three parallel per-bar lists (values by output name, draw types and legend words), normally
 * through TrimFrom and AddComputeRow. Refresh starts computation from a given bar. Draw paints the
 * visible rows through cached drawer classes and records hit regions, which HitTest checks. The
 * three lists grow and shrink together, so row i of each belongs to bar i of the parent section.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 指标图表基类：参数、输出、逐K线的计算结果与绘图方式，在所属分区中绘制
    /// </summary>
    public abstract class ChartBase
    {
        /// <summary>
        /// Drawer instances keyed by class name are shared by every chart, so Draw sets each
        /// drawer's Chart before using it.
        /// </summary>
        private static Dictionary<string, DrawBase> drawers = new Dictionary<string, DrawBase>();
        /// <summary>
        /// Hit regions from the last Draw, cleared when the next Draw starts.
        /// </summary>
        private List<Region> regions = new List<Region>();

        protected ChartBase()
        {
            // Runs the subclass override before the subclass constructor body, so anything it uses
            // must come from field initializers, which have already run.
            InitParamterResult();
        }

        public string DisplayName { get; set; }
        /// <summary>
        /// 是否画在主图分区
        /// </summary>
        public bool IsMainSection { get; set; }
        public List<InputParameter> ParameterCollection { get; set; } = new List<InputParameter>();
        public List<OutResult> OutResultCollection { get; set; } = new List<OutResult>();
        /// <summary>
        /// 水平参考线的值
        /// </summary>
        public List<decimal> HLineCollection { get; set; } = new List<decimal>();
        /// <summary>
        /// 每根K线的计算结果：输出名 -> 值
        /// </summary>
        public List<Dictionary<string, decimal>> ComputeResult { get; } = new List<Dictionary<string, decimal>>();
        /// <summary>
        /// 每根K线的绘图方式
        /// </summary>
        public List<List<DrawTypeModel>> DrawTypeCollection { get; } = new List<List<DrawTypeModel>>();
        /// <summary>
        /// 每根K线的图例文字
        /// </summary>
        public List<List<DrawWordModel>> DrawWordCollection { get; } = new List<List<DrawWordModel>>();
        public Section ParentSection { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// 值 0 的 Y
        /// </summary>
        public float ZeroY { get; set; }

        /// <summary>
        /// 初始化参数与输出，图表生成时调用一次
        /// </summary>
        public virtual void InitParamterResult()
        {
        }

        /// <summary>
        /// 参数改变后更新输出
        /// </summary>
        public virtual void SetParamterResult()
        {
        }

        /// <summary>
        /// 从第 num 根K线起重新计算
        /// </summary>
        protected abstract void Compute(int num);

        /// <summary>
        /// 计算开始时截去第 num 根起的结果及各缓冲；num 超出已算结果时从 0 开始。返回实际的起点
        /// </summary>
        protected int TrimFrom(int num, params System.Collections.IList[] buffers)
        {
            // A start past the computed rows cannot resume, so computing restarts from 0. With 100
            // rows, num 120 becomes 0.
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            // Removes rows from num to the end in all three lists and keeps the earlier rows, so
            // subclasses can still read row num − 1.
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);
            // Each buffer is cut back to num entries from the end, so the next appended value
            // lands at index num, aligned with its result row.
            foreach (System.Collections.IList buffer in buffers)
            {
                while (buffer.Count > num)
                {
                    buffer.RemoveAt(buffer.Count - 1);
                }
            }
            return num;
        }

        /// <summary>
        /// 追加一根K线的结果：第 j 个输出的值为 values[j]，以 drawNames[j] 绘制
        /// </summary>
        protected void AddComputeRow(decimal[] values, params string[] drawNames)
        {
            List<DrawTypeModel> drawTypes = new List<DrawTypeModel>();
            Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
            List<DrawWordModel> drawWords = new List<DrawWordModel>();
            // values and drawNames need one entry per output, in OutResultCollection order. The
            // output's Name becomes the key, and its Color is used for both drawing and legend.
            for (int j = 0; j < OutResultCollection.Count; j++)
            {
                OutResult output = OutResultCollection[j];
                drawTypes.Add(new DrawTypeModel { Name = drawNames[j], DrawColor = output.Color, KeyCollection = new List<string> { output.Name } });
                keyValues[output.Name] = values[j];
                drawWords.Add(new DrawWordModel { Name = output.Name, DrawColor = output.Color, Value = values[j] });
            }
            // The three rows are appended together to keep the lists parallel.
            DrawTypeCollection.Add(drawTypes);
            ComputeResult.Add(keyValues);
            DrawWordCollection.Add(drawWords);
        }

        /// <summary>
        /// 分区K线变化后从第 num 根起重新计算；参数改变时先更新输出，再全部重算
        /// </summary>
        public void Refresh(int num, bool parameterChanged = false)
        {
            // A parameter change invalidates every row, so the outputs are updated first and the
            // whole series is recomputed from 0.
            if (parameterChanged)
            {
                SetParamterResult();
                num = 0;
            }
            Compute(num);
        }

        /// <summary>
        /// 点 (x, y) 是否落在上次绘制的图形上
        /// </summary>
        public bool HitTest(int x, int y)
        {
            // Uses the regions recorded by the last Draw; before any draw the list is empty and
            // the result is false.
            return regions.Exists(r => r.IsVisible(x, y));
        }

        public void Draw(Graphics g)
        {
            Section section = ParentSection;
            // ZeroY is refreshed here, before any drawer runs for this paint.
            regions.Clear();
            ZeroY = (float)section.ValueToY(0);
            // Only rows from the section's first visible bar are drawn. Each draw type of a row
            // goes to its drawer with this bar's values and the previous bar's values.
            for (int i = section.FirstVisibleIndex; i < ComputeResult.Count; i++)
            {
                float x = section.IndexToX(i);
                foreach (DrawTypeModel type in DrawTypeCollection[i])
                {
                    DrawBase drawer = GetDrawer(type.Name);
                    drawer.Chart = this;
                    Dictionary<string, DrawValueModel> value = ToDrawValues(i, type.KeyCollection, null);
                    // The first bar has no predecessor, so its own values serve as the previous
                    // ones. A key missing from the previous row takes this bar's value.
                    Dictionary<string, DrawValueModel> lastValue = i > 0 ? ToDrawValues(i - 1, type.KeyCollection, value) : value;
                    List<Region> region;
                    drawer.Draw(g, type.DrawColor, x, type.KeyCollection, value, lastValue, out region);
                    regions.AddRange(region);
                }
            }
            // Horizontal reference lines are dashed in the grid color across the full section
            // width.
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            using (Pen pen = new Pen(colors.GridColor) { DashStyle = DashStyle.Dash })
            {
                foreach (decimal h in HLineCollection)
                {
                    float y = (float)section.ValueToY(h);
                    g.DrawLine(pen, section.Left, y, section.Left + section.Width, y);
                }
            }
            using (Font font = new Font(FontFamily.GenericSansSerif, 9))
            {
                float legendX = section.Left + 2;
                // Each chart's legend sits on its own 14-unit line, set by the chart's position in
                // the section's chart list.
                float legendY = section.Top + 2 + 14 * section.ChartCollection.IndexOf(this);
                legendX = DrawLegend(g, font, DisplayName, colors.TipColor, legendX, legendY);
                // The legend shows the crosshair bar when it is in range and the last bar
                // otherwise. With no rows the index is −1 and only the name is drawn.
                int legendIndex = section.CrossIndex >= 0 && section.CrossIndex < DrawWordCollection.Count ? section.CrossIndex : DrawWordCollection.Count - 1;
                if (legendIndex >= 0)
                {
                    foreach (DrawWordModel word in DrawWordCollection[legendIndex])
                    {
                        // Values print with up to four decimals, so 12.345678 shows as 12.3457.
                        legendX = DrawLegend(g, font, word.Name + ":" + word.Value.ToString("0.####"), word.DrawColor, legendX, legendY);
                    }
                }
            }
        }

        private float DrawLegend(Graphics g, Font font, string text, Color color, float x, float y)
        {
            using (Brush brush = new SolidBrush(color))
            {
                g.DrawString(text, font, brush, x, y);
            }
            // Returns the x for the next item: this text's measured width plus a 4-unit gap.
            return x + g.MeasureString(text, font).Width + 4;
        }

        private Dictionary<string, DrawValueModel> ToDrawValues(int index, List<string> keys, Dictionary<string, DrawValueModel> fallback)
        {
            Dictionary<string, DrawValueModel> values = new Dictionary<string, DrawValueModel>();
            foreach (string key in keys)
            {
                decimal v;
                // A key missing from the row takes the fallback's entry.
                if (ComputeResult[index].TryGetValue(key, out v))
                {
                    values[key] = new DrawValueModel { Value = v, Y = ParentSection.ValueToY(v) };
                }
                else
                {
                    values[key] = fallback[key];
                }
            }
            return values;
        }

        /// <summary>
        /// 类名为 name 的绘图类
        /// </summary>
        private static DrawBase GetDrawer(string name)
        {
            DrawBase drawer;
            if (!drawers.TryGetValue(name, out drawer))
            {
                // The name is a class in DrawBase's namespace, for example "BrokenLine". An
                // unknown name throws because throwOnError is true, and each created instance is
                // cached for all later calls.
                drawer = (DrawBase)Activator.CreateInstance(Type.GetType(typeof(DrawBase).Namespace + "." + name, true));
                drawers[name] = drawer;
            }
            return drawer;
        }
    }

    /// <summary>
    /// 输出项
    /// </summary>
    public class OutResult
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Color Color { get; set; }
    }
}

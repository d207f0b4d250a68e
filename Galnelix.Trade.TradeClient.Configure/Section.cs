/*
 * Lays out one pane of a chart window, mapping bar indexes and times to x and values to y, and
 * shows the rightmost bars that fit in Width. Paint first recomputes the visible value range from
 * the charts' results. It then draws the background, grid, charts and drawn lines clipped to the
 * pane, and finally the product name and border. ValueToY and YToValue therefore use the range
 * from the last Paint. AddChart sets a chart's parent to this section and computes it right away.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure.Chart;
using Galnelix.Trade.TradeClient.Configure.DrawLine;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 图表窗口中的一个分区，坐标为窗口坐标。显示能放下的最后若干根K线
    /// </summary>
    public class Section
    {
        public List<KlineModel> KCollection { get; set; } = new List<KlineModel>();
        /// <summary>
        /// K线宽度
        /// </summary>
        public int KWidth { get; set; } = 6;
        /// <summary>
        /// K线间隔
        /// </summary>
        public int KSpace { get; set; } = 2;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsMainSection { get; set; }
        public bool IsSelected { get; set; }
        public bool ShowGrid { get; set; } = true;
        /// <summary>
        /// 主图显示的商品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 十字光标所在K线的序号，图例显示该K线的值；-1 时显示最后一根
        /// </summary>
        public int CrossIndex { get; set; } = -1;
        /// <summary>
        /// Charts are drawn in list order, so later charts paint over earlier ones.
        /// </summary>
        public List<ChartBase> ChartCollection { get; } = new List<ChartBase>();
        public List<DrawLineBase> DrawLineCollection { get; } = new List<DrawLineBase>();

        /// <summary>
        /// 可见K线的值域，Paint 时按分区内图表的计算结果更新
        /// </summary>
        public decimal MaxValue { get; private set; }
        public decimal MinValue { get; private set; }

        /// <summary>
        /// 第一根可见K线的序号
        /// </summary>
        public int FirstVisibleIndex
        {
            // Example: Width 400 with KWidth 6 and KSpace 2 fits 50 bars, so with 120 bars the
            // first visible index is 70.
            get { return Math.Max(0, KCollection.Count - Width / (KWidth + KSpace)); }
        }

        public void AddChart(ChartBase chart)
        {
            chart.ParentSection = this;
            ChartCollection.Add(chart);
            // The parent is set before Refresh because chart computation reads
            // ParentSection.KCollection.
            chart.Refresh(0);
        }

        /// <summary>
        /// K线时间对应的 X（该K线的中心）；没有该时间时取其后的第一根K线
        /// </summary>
        public int TimeToX(uint time)
        {
            // Assumes bars are in ascending time. A time after the last bar maps to one step past
            // it.
            int index = KCollection.FindIndex(k => k.time >= time);
            return IndexToX(index < 0 ? KCollection.Count : index);
        }

        public int IndexToX(int index)
        {
            // Example: Left 0, FirstVisibleIndex 70, index 72, step 8 and KWidth 6 give 16 + 3 =
            // 19. Indexes before the first visible bar give x left of Left.
            return Left + (index - FirstVisibleIndex) * (KWidth + KSpace) + KWidth / 2;
        }

        /// <summary>
        /// X 处的K线序号
        /// </summary>
        public int XToIndex(int x)
        {
            // Clamped to existing bars, so an x beyond either edge returns the first or last bar.
            // With no bars the result is 0, which XToTime guards against.
            return Math.Max(0, Math.Min(KCollection.Count - 1, FirstVisibleIndex + (x - Left) / (KWidth + KSpace)));
        }

        /// <summary>
        /// X 处的K线时间
        /// </summary>
        public uint XToTime(int x)
        {
            if (KCollection.Count == 0)
            {
                return 0;
            }
            return KCollection[XToIndex(x)].time;
        }

        public decimal ValueToY(decimal value)
        {
            if (MaxValue == MinValue)
            {
                // A flat range places every value mid-pane instead of dividing by zero.
                return Top + Height / 2;
            }
            // Example: Top 0, Height 200, range 100 to 110. Value 105 gives 0 + 5 × 200 / 10 =
            // 100.
            return Top + (MaxValue - value) * Height / (MaxValue - MinValue);
        }

        public decimal YToValue(int y)
        {
            if (MaxValue == MinValue)
            {
                return MaxValue;
            }
            // Inverse of ValueToY. A flat range returns that single value for any y.
            return MaxValue - (y - Top) * (MaxValue - MinValue) / Height;
        }

        /// <summary>
        /// 按可见K线上各图表的值更新值域
        /// </summary>
        public void ComputeValueRange()
        {
            decimal max = decimal.MinValue, min = decimal.MaxValue;
            foreach (ChartBase chart in ChartCollection)
            {
                // Starts at the first visible bar so off-screen values do not stretch the scale.
                // Every output series of every chart counts.
                for (int i = FirstVisibleIndex; i < chart.ComputeResult.Count; i++)
                {
                    foreach (decimal v in chart.ComputeResult[i].Values)
                    {
                        max = Math.Max(max, v);
                        min = Math.Min(min, v);
                    }
                }
            }
            // With no values, max stays below min, so both are set to 0.
            MaxValue = max < min ? 0 : max;
            MinValue = max < min ? 0 : min;
        }

        public void Paint(Graphics g)
        {
            ComputeValueRange();
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            Rectangle rect = new Rectangle(Left, Top, Width, Height);
            using (Brush back = new SolidBrush(colors.BackgroudColor))
            {
                g.FillRectangle(back, rect);
            }
            if (ShowGrid)
            {
                using (Pen grid = new Pen(colors.GridColor) { DashStyle = DashStyle.Dot })
                {
                    for (int i = 1; i < 4; i++)
                    {
                        g.DrawLine(grid, Left, Top + Height * i / 4, Left + Width, Top + Height * i / 4);
                    }
                    // Vertical grid lines fall every 120 pixels, regardless of bar times.
                    for (int x = Left + 120; x < Left + Width; x += 120)
                    {
                        g.DrawLine(grid, x, Top, x, Top + Height);
                    }
                }
            }
            // Clipping keeps charts and drawn lines inside the pane. The name and border are drawn
            // after the clip is reset.
            g.SetClip(rect);
            foreach (ChartBase chart in ChartCollection)
            {
                chart.Draw(g);
            }
            foreach (DrawLineBase line in DrawLineCollection)
            {
                line.Draw(g);
            }
            g.ResetClip();
            if (IsMainSection && ProductName != null)
            {
                using (Font font = new Font(FontFamily.GenericSansSerif, 10))
                using (Brush brush = new SolidBrush(colors.ProductNameColor))
                {
                    // Right-aligned 4 pixels in from the pane's right edge.
                    g.DrawString(ProductName, font, brush, Left + Width - g.MeasureString(ProductName, font).Width - 4, Top + 2);
                }
            }
            using (Pen border = new Pen(IsSelected ? colors.SelectedSectionBorderColor : colors.SectionBorderColor))
            {
                // Width − 1 and Height − 1 keep the border's right and bottom edges inside the
                // pane rectangle.
                g.DrawRectangle(border, Left, Top, Width - 1, Height - 1);
            }
        }
    }
}

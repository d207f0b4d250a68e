/*
 * Draws one bar's worth of a chart output at a given x and returns hit-test regions for it.
 * DrawBase holds the owning chart, which supplies bar width, spacing and selection state.
 * BrokenLine joins the previous bar's point to the current one for each key. DrawCandle and
 * DrawBamboo draw a candlestick and an open-high-low-close bar from the Open, High, Low and Close
 * entries. Each call creates new Region objects and hands them back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Galnelix.Trade.TradeClient.Configure.Chart;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 绘图方式基类，类名即 DrawTypeModel.Name
    /// </summary>
    public abstract class DrawBase
    {
        /// <summary>
        /// Draw reads this chart's ParentSection for KWidth and KSpace, so it must be set, with a
        /// section, before drawing.
        /// </summary>
        public ChartBase Chart { get; set; }

        /// <summary>
        /// 在 x 处绘制 keyCollection 中各值，value/lastValue 为本K线与上一根K线的值及其 Y，region 返回绘制的区域
        /// </summary>
        public abstract void Draw(Graphics g, Color color, float x, List<string> keyCollection, Dictionary<string, DrawValueModel> value, Dictionary<string, DrawValueModel> lastValue, out List<Region> region);
    }

    /// <summary>
    /// 绘制折线
    /// </summary>
    public class BrokenLine : DrawBase
    {
        public override void Draw(Graphics g, Color color, float x, List<string> keyCollection, Dictionary<string, DrawValueModel> value, Dictionary<string, DrawValueModel> lastValue, out List<Region> region)
        {
            region = new List<Region>();
            // The previous bar's centre is one bar step to the left. With KWidth 6 and KSpace 2, x
            // = 100 gives lastX = 92.
            float lastX = x - Chart.ParentSection.KWidth - Chart.ParentSection.KSpace;
            using (Pen pen = new Pen(color, Chart.IsSelected ? 2 : 1))
            {
                foreach (string key in keyCollection)
                {
                    // Both value and lastValue must contain every key in keyCollection; otherwise
                    // the dictionary indexer throws KeyNotFoundException.
                    PointF p1 = new PointF(lastX, (float)lastValue[key].Y);
                    PointF p2 = new PointF(x, (float)value[key].Y);
                    g.DrawLine(pen, p1, p2);
                    // 线段两侧各 3 像素的多边形作为命中区域
                    float dx = p2.X - p1.X, dy = p2.Y - p1.Y;
                    float length = (float)Math.Sqrt(dx * dx + dy * dy);
                    // Normal to the segment, scaled to 3 pixels. For a horizontal segment with dx
                    // = 8 and dy = 0, this gives nx = 0 and ny = 3.
                    float nx = -dy / length * 3, ny = dx / length * 3;
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddPolygon(new[] { new PointF(p1.X + nx, p1.Y + ny), new PointF(p2.X + nx, p2.Y + ny), new PointF(p2.X - nx, p2.Y - ny), new PointF(p1.X - nx, p1.Y - ny) });
                        // The Region is built from the path's shape, so the path can be disposed
                        // here while the region is kept.
                        region.Add(new Region(gp));
                    }
                }
            }
        }
    }

    /// <summary>
    /// 绘制蜡烛图：color 为边线色，阳线/阴线填充色取自 SysSettingColor
    /// </summary>
    public class DrawCandle : DrawBase
    {
        public override void Draw(Graphics g, Color color, float x, List<string> keyCollection, Dictionary<string, DrawValueModel> value, Dictionary<string, DrawValueModel> lastValue, out List<Region> region)
        {
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            // A bar whose close equals its open counts as up and takes the up fill colour.
            bool up = value["Close"].Value >= value["Open"].Value;
            float half = Chart.ParentSection.KWidth / 2;
            // Screen Y grows downward, so the smaller Y is the higher price. Top and bottom bound
            // the body whichever way the bar moved.
            float top = (float)Math.Min(value["Open"].Y, value["Close"].Y);
            float bottom = (float)Math.Max(value["Open"].Y, value["Close"].Y);
            using (Pen pen = new Pen(color))
            using (Brush fill = new SolidBrush(up ? colors.UpKFillColor : colors.DownKFillColor))
            {
                g.DrawLine(pen, x, (float)value["High"].Y, x, top);
                g.DrawLine(pen, x, bottom, x, (float)value["Low"].Y);
                // Height is at least 1 pixel, so a bar with equal open and close still shows a
                // body.
                g.FillRectangle(fill, x - half, top, half * 2, Math.Max(bottom - top, 1));
                g.DrawRectangle(pen, x - half, top, half * 2, Math.Max(bottom - top, 1));
            }
            // The hit region spans the whole wick from High to Low, one pixel wider and taller so
            // the outline edges are included.
            region = new List<Region> { new Region(new RectangleF(x - half, (float)value["High"].Y, half * 2 + 1, (float)(value["Low"].Y - value["High"].Y) + 1)) };
        }
    }

    /// <summary>
    /// 绘制美国线：最高到最低的竖线，左侧开盘、右侧收盘
    /// </summary>
    public class DrawBamboo : DrawBase
    {
        public override void Draw(Graphics g, Color color, float x, List<string> keyCollection, Dictionary<string, DrawValueModel> value, Dictionary<string, DrawValueModel> lastValue, out List<Region> region)
        {
            float half = Chart.ParentSection.KWidth / 2;
            using (Pen pen = new Pen(color))
            {
                g.DrawLine(pen, x, (float)value["High"].Y, x, (float)value["Low"].Y);
                // The open tick runs half a bar width to the left of the centre, and the close
                // tick runs to the right.
                g.DrawLine(pen, x - half, (float)value["Open"].Y, x, (float)value["Open"].Y);
                g.DrawLine(pen, x, (float)value["Close"].Y, x + half, (float)value["Close"].Y);
            }
            region = new List<Region> { new Region(new RectangleF(x - half, (float)value["High"].Y, half * 2 + 1, (float)(value["Low"].Y - value["High"].Y) + 1)) };
        }
    }
}

/*
 * Draws, at one X, a vertical bar from each keyed value to the chart's zero line. When the chart
 * is selected it also marks control points at evenly spaced bars. It returns one Region that
 * covers every bar, widened by an 8-pixel pen.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 绘制柱形
    /// </summary>
    public class DrawStrick : DrawBase
    {
        public override void  Draw(Graphics g, Color color, float x, List<string> keyCollection, Dictionary<string, DrawValueModel> value, Dictionary<string, DrawValueModel> lastValue, out List<Region> region)
        {
            region = new List<Region>();
            int glWidth = Chart.ParentSection.KWidth;//柱状线的宽度
            int glSpace = Chart.ParentSection.KSpace; //柱状线间的间隔

            //显示控制点位置
            int startX = Chart.ParentSection.Left;//图表起始X点
            int areaWidth = 60;//显示点的区域宽度，控制点显示在隔多少个点显示一次
            // With KWidth 5 and KSpace 3 the step is 8, so areaCount = 60 / 8 = 7 and interX = 56,
            // and a marker falls every 7th bar from startX + 2 + 56.
            int areaCount = areaWidth / (glWidth + glSpace) ;
            int interX = areaCount * (glWidth + glSpace);
            int controlPointX = glWidth / 2 + interX + startX;
            
            
            using (Pen linePen = new Pen(color, 8))
            using (Pen pen = new Pen(color))
            using (Brush brush = new SolidBrush(color))
            using (GraphicsPath gp = new GraphicsPath())
            {
                foreach (string key in keyCollection)
                {
                    // value[key] must exist for every key in keyCollection; Y is the bar's top in
                    // pixels.
                    PointF point = new PointF(x, (float)value[key].Y);
                    PointF Basepoint = new PointF(x, Chart.ZeroY);
                    // A bar of zero height is skipped: it is neither drawn nor added to the
                    // region.
                    if (point.Y == Basepoint.Y) continue;
                    g.DrawLine(pen, point, Basepoint);
                    gp.AddLine(point, Basepoint);
                    if (Chart.IsSelected)
                    {
                        // x is a float, so it must land exactly on the grid; when one bar step
                        // exceeds 60, interX is 0 and the remainder is NaN, so no marker is drawn.
                        if ((x - controlPointX) % interX == 0)
                        {
                            g.FillRectangle(brush, x -2, (float)value[key].Y -2 , 4, 4);
                        }
                    }
                }
                // The path is widened once, after all its bars are added.
                gp.Widen(linePen);
                region.Add(new Region(gp));
            }
        }
    }
}

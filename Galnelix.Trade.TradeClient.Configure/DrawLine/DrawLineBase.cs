/*
 * Base for user-drawn lines whose control points are stored as bar time and price, so they follow
 * the bars rather than the screen. Points become window coordinates through ParentSection.TimeToX
 * and ValueToY, which depend on the section's visible bars and its value range from the last
 * Paint. Subclasses provide hit testing and drawing and share the handle lookup and dashed-line
 * helpers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 画线基类：控制点按K线时间与价格保存，在所属分区中绘制
    /// </summary>
    public abstract class DrawLineBase
    {
        /// <summary>
        /// 需要的控制点个数
        /// </summary>
        public int AllPointCount { get; set; }
        /// <summary>
        /// Control points in time and price. Their order gives the handle index returned by
        /// GetHandle.
        /// </summary>
        public List<HandPoint> HandlePointCollection { get; set; } = new List<HandPoint>();
        public Section ParentSection { get; set; }
        public Color LineColor { get; set; } = Color.White;
        public bool IsSelected { get; set; }

        public abstract bool HitTest(int x, int y);
        public abstract void Draw(Graphics g);

        /// <summary>
        /// (x, y) 所在的控制点序号，不在控制点上时为 -1
        /// </summary>
        public int GetHandle(int x, int y)
        {
            // Returns the first matching point, so where handle boxes overlap the earlier point
            // wins.
            for (int i = 0; i < HandlePointCollection.Count; i++)
            {
                if (getHandleRectange(HandlePointCollection[i]).Contains(x, y))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 控制点周围的小方框
        /// </summary>
        public Rectangle getHandleRectange(HandPoint point)
        {
            // A 6 × 6 box whose Contains test covers from 3 pixels before the point to 2 pixels
            // after it on each axis.
            return new Rectangle(ParentSection.TimeToX(point.time) - 3, (int)ParentSection.ValueToY(point.Value) - 3, 6, 6);
        }

        public void DrawDashLine(Graphics g, Point start, Point end)
        {
            DrawDashLine(g, (PointF)start, (PointF)end);
        }

        public void DrawDashLine(Graphics g, PointF start, PointF end)
        {
            // A new dashed pen is created and disposed on each call, using the current LineColor.
            using (Pen pen = new Pen(LineColor) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(pen, start, end);
            }
        }
    }
}

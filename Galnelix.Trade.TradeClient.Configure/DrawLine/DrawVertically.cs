/*
 * Draws a one-point vertical time marker labelled with its date and time, and hit-tests it by X
 * alone.
 */
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 垂直线
    /// </summary>
    public class DrawVertically : DrawLineBase
    {
        public DrawVertically()
            : base()
        {
            AllPointCount = 1;
        }
        /// <summary>
        /// Only X matters: with the line at x = 100, any X from 97 to 103 inclusive is a hit,
        /// whatever the Y.
        /// </summary>
        public override bool HitTest(int X, int Y)
        {
            int m1 = ParentSection.TimeToX(HandlePointCollection[0].time);
            if (m1 - 3 <= X && (m1 + 3) >= X)
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        public override void Draw(Graphics g)
        {
            Pen p = new Pen(LineColor, 1);
            if (IsSelected)
            {
                p = new Pen(LineColor, 2);
            }
            int xstart = ParentSection.TimeToX(HandlePointCollection[0].time);
            // The line runs from y = 0 to the section bottom; when selected it is 2 pixels wide
            // instead of 1.
            g.DrawLine(p, new Point(xstart, 0), new Point(xstart, ParentSection.Height + ParentSection.Top));
            // The timestamp is written 3 pixels right of the line and 30 pixels above the section
            // bottom.
            g.DrawString(Utilitys.UnixToTime(HandlePointCollection[0].time).ToString("yyyy年MM月dd日 HH:mm:ss"), new Font("宋体", 10), new SolidBrush(LineColor), new PointF(xstart + 3, ParentSection.Height + ParentSection.Top - 30));

        }
    }
}

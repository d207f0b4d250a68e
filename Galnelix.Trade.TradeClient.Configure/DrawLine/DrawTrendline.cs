/*
 * Draws a two-point trend line on a chart section and tests whether a mouse position touches it.
 * Both methods turn the two stored handle points from time and price into pixels through
 * ParentSection on every call, so the line follows any change in the section's mapping.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 趋势线
    /// </summary>
    public class DrawTrendline : DrawLineBase
    {
        public DrawTrendline()
            : base()
        {
            // Both HitTest and Draw read HandlePointCollection[0] and [1], which matches this
            // count of two.
            AllPointCount = 2;
        }
        public override bool HitTest(int x, int y)
        {
            bool b = false;
            try
            {
                Point m1 = new Point(ParentSection.TimeToX(HandlePointCollection[0].time), (int)ParentSection.ValueToY(HandlePointCollection[0].Value));
                Point m2 = new Point(ParentSection.TimeToX(HandlePointCollection[1].time), (int)ParentSection.ValueToY(HandlePointCollection[1].Value));

                // Widening the segment with an 8-pixel pen gives a band about 4 pixels to each
                // side, so a click does not have to land on the one-pixel line itself.
                using (Pen p = new Pen(LineColor, 8))
                {
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLine(m1, m2);
                        gp.Widen(p);
                        using (Region areaToFill = new Region(gp))
                        {
                            // A position on any control handle also counts, because a GetHandle
                            // result above -1 is taken as a hit.
                            b = areaToFill.IsVisible(new Point(x, y)) | GetHandle(x, y) > -1;
                        }
                    }
                }
            }
            catch { }
            // Any exception, such as fewer than two handle points, leaves b false, so the position
            // is treated as a miss.
            return b;
        }

        public override void Draw(Graphics g)
        {
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                Point m1 = new Point(ParentSection.TimeToX(HandlePointCollection[0].time), (int)ParentSection.ValueToY(HandlePointCollection[0].Value));
                Point m2 = new Point(ParentSection.TimeToX(HandlePointCollection[1].time), (int)ParentSection.ValueToY(HandlePointCollection[1].Value));

                // The dash line is drawn first and the solid line goes over it; when the line is
                // selected, the solid line is 2 pixels wide and each handle gets a rectangle.
                DrawDashLine(g, m1, m2);
                if (IsSelected)
                {
                    foreach (HandPoint p in HandlePointCollection)
                    {
                        g.DrawRectangle(new Pen(LineColor), getHandleRectange(p));
                    }
                    g.DrawLine(new Pen(LineColor, 2), m1, m2);
                }
                else
                    g.DrawLine(new Pen(LineColor), m1, m2);
            }
            catch { }
        }
    }
}

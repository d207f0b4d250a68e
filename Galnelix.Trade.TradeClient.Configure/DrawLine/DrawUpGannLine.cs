/*
 * Draws a Gann fan from two handle points and hit-tests it. Both methods convert the handles to
 * pixels and then pick one of three shapes. When both handles share an X, the shape is a vertical
 * line up to y = 0. When the slope is zero or positive, it is a horizontal line to the section's
 * right edge. Otherwise it is nine rays from the first point, whose slopes are the base slope
 * times 1, 1/2, 1/3, 1/4, 1/8, 2, 3, 4 and 8. Either method overwrites the second handle's price
 * when the slope is positive.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 甘禁线(向上趋势线)
    /// </summary>
    public class DrawUpGannLine : DrawLineBase
    {
        public DrawUpGannLine()
            : base()
        {
            AllPointCount = 2;
        }
        /// <summary>
        /// Builds the same shape as Draw as one widened path and tests the position against it;
        /// unlike Draw, it cuts off any ray that would leave through the section top.
        /// </summary>
        public override bool HitTest(int X, int Y)
        {
            bool b = false;
            Point m1 = new Point(ParentSection.TimeToX(HandlePointCollection[0].time), (int)ParentSection.ValueToY(HandlePointCollection[0].Value));
            Point m2 = new Point(ParentSection.TimeToX(HandlePointCollection[1].time), (int)ParentSection.ValueToY(HandlePointCollection[1].Value));
            // xend is the section's right edge in pixels, where the horizontal line and the fan
            // rays end.
            int xend = ParentSection.Width + ParentSection.Left;
            // Equal X would give an infinite slope, so a shared column is handled as a vertical
            // line from the first point up to y = 0.
            if (m1.X == m2.X)
            {
                using (Pen p = new Pen(LineColor, 8))
                {
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLine(new Point(m1.X, m1.Y), new Point(m1.X, 0));
                        gp.Widen(p);
                        using (Region areaToFill = new Region(gp))
                        {
                            b = areaToFill.IsVisible(new Point(X, Y)) | GetHandle(X, Y) > -1;
                        }
                    }
                }
            }
            else
            {
                // Screen Y grows downward, so a line rising to the right has a negative tan: for
                // m1 = (100, 200) and m2 = (150, 100), tan = 100 / -50 = -2.
                double tan = (double)(m1.Y - m2.Y) / (m1.X - m2.X);
                // A positive slope is flattened to zero and the second handle's price is set to
                // the first's, so the horizontal branch runs and the stored handle stays level
                // afterwards.
                if (tan > 0)
                {
                    tan = 0;
                    HandlePointCollection[1].Value = HandlePointCollection[0].Value;
                }
                if (tan != 0)
                {
                    // With tan = -2 these multipliers give ray slopes of -2, -1, about -0.67,
                    // -0.5, -0.25, -4, -6, -8 and -16.
                    double[] ratioarray = { 1, 0.5, 1 / 3.0, 0.25, 0.125, 2, 3, 4, 8 };
                    using (Pen p = new Pen(LineColor, 8))
                    {
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            for (int j = 0; j < ratioarray.Length; j++)
                            {
                                double tan1 = tan * ratioarray[j];
                                // c1 is the intercept that makes each ray pass through m1, and the
                                // endpoint evaluates that ray at xend, or where it leaves the section
                                // through its top, since only clicks inside the section are tested.
                                double c1 = m1.Y - tan1 * m1.X;

                                PointF endpoint = new PointF(xend, (float)(tan1 * xend + c1));
                                // For m1 = (100, 200), tan1 = -2 and xend = 500: c1 = 400 and y at
                                // xend is -600, so with Top = 0 the ray is cut at x = (0 - 400) /
                                // -2 = 200.
                                if (endpoint.Y < ParentSection.Top)
                                {
                                    endpoint = new PointF((float)((ParentSection.Top - c1) / tan1), ParentSection.Top);
                                }
                                gp.AddLine(new PointF(m1.X, m1.Y), endpoint);
                            }
                            // All nine rays share one path, so a single widen and one region cover
                            // the whole fan.
                            gp.Widen(p);
                            using (Region areaToFill = new Region(gp))
                            {
                                b = areaToFill.IsVisible(new Point(X, Y)) | GetHandle(X, Y) > -1;
                            }
                        }
                    }
                }
                else
                {
                    // A zero slope draws no fan, only a horizontal line from the first point to
                    // the right edge.
                    using (Pen p = new Pen(LineColor, 8))
                    {
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            gp.AddLine(new Point(m1.X, m1.Y), new Point(xend, m1.Y));
                            gp.Widen(p);
                            using (Region areaToFill = new Region(gp))
                            {
                                b = areaToFill.IsVisible(new Point(X, Y)) | GetHandle(X, Y) > -1;
                            }
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Uses the same three-way choice as HitTest, but rays run all the way to xend and are not
        /// cut at the section top.
        /// </summary>
        public override void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            double[] ratioarray = { 1, 0.5, 1 / 3.0, 0.25, 0.125, 2, 3, 4, 8 };
            Point m1 = new Point(ParentSection.TimeToX(HandlePointCollection[0].time), (int)ParentSection.ValueToY(HandlePointCollection[0].Value));
            Point m2 = new Point(ParentSection.TimeToX(HandlePointCollection[1].time), (int)ParentSection.ValueToY(HandlePointCollection[1].Value));
            int xend = ParentSection.Width + ParentSection.Left;
            if (m1.X == m2.X)
            {
                // In the vertical and horizontal cases, a solid line and a dash line are drawn
                // over the same segment.
                g.DrawLine(new Pen(LineColor), new Point(m1.X, m1.Y), new Point(m1.X, 0));
                DrawDashLine(g, new Point(m1.X, m1.Y), new Point(m1.X, 0));
            }
            else
            {
                double tan = (double)(m1.Y - m2.Y) / (m1.X - m2.X);
                if (tan > 0)
                {
                    tan = 0;
                    HandlePointCollection[1].Value = HandlePointCollection[0].Value;
                }
                if (tan != 0)
                {
                    
                    // c is the base line's intercept, so the dash line extends it back from x = 0
                    // to the first point; for m1 = (100, 200) and tan = -2, c = 400 and the dash
                    // starts at (0, 400).
                    double c = m1.Y - tan * m1.X;

                    DrawDashLine(g, new PointF(0, (float)c), new PointF(m1.X, m1.Y));
                    for (int j = 0; j < ratioarray.Length; j++)
                    {
                        double tan1 = tan * ratioarray[j];
                        double c1 = m1.Y - tan1 * m1.X;

                        PointF endpoint = new PointF(xend, (float)(tan1 * xend + c1));

                        g.DrawLine(new Pen(LineColor), new PointF(m1.X, m1.Y), endpoint);
                    }
                }
                else
                {
                    g.DrawLine(new Pen(LineColor), new Point(m1.X, m1.Y), new Point(xend, m1.Y));
                    DrawDashLine(g, new Point(m1.X, m1.Y), new Point(xend, m1.Y));
                }
            }

            // Handle rectangles are drawn over whichever shape was chosen, only while the line is
            // selected.
            if (IsSelected)
            {
                foreach (HandPoint p in HandlePointCollection)
                {
                    g.DrawRectangle(new Pen(LineColor), getHandleRectange(p));
                }
            }
            
        }
    }
}

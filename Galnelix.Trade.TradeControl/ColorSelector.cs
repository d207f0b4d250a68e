/*
 * A palette picker. One static table of 88 colors is built once and shared by every instance.
 * OnPaint draws the table as a grid of 20-pixel cells, and OnMouseClick maps the pointer back onto
 * the same grid. A click on a cell makes that color SelectedColor, colors paintControl's
 * background if one is set, raises ColorSelected and hides the control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galnelix.Trade.TradeControl
{
    /// <summary>
    /// 选中颜色
    /// </summary>
    public delegate void ColorSelectedHandler(Color selectedColor);

    /// <summary>
    /// 调色板：8 列 11 行的色块，点击色块即选中该颜色
    /// </summary>
    public class ColorSelector : UserControl
    {
        private const int Columns = 8;
        private const int Rows = 11;
        private const int CellSize = 20;
        /// <summary>
        /// Laid out row by row: the color at row r, column c sits at index r * Columns + c, the
        /// same formula the click handler uses.
        /// </summary>
        private static readonly Color[] palette = BuildPalette();

        /// <summary>
        /// 选中后显示所选颜色的控件
        /// </summary>
        public Control paintControl;

        public Color DefaultColor { get; set; }
        public Color SelectedColor { get; set; }

        public event ColorSelectedHandler ColorSelected;

        public ColorSelector()
        {
            this.DoubleBuffered = true;
            // 162 by 220 pixels: eight 20-pixel columns plus the 2 extra pixels for the 1-pixel
            // left offset the cells use, and eleven 20-pixel rows.
            this.Size = new Size(Columns * CellSize + 2, Rows * CellSize);
        }

        /// <summary>
        /// 第 0 行为黑到白的灰度，其余各列为一种色相，由暗到纯色再到淡色
        /// </summary>
        private static Color[] BuildPalette()
        {
            Color[] hues = { Color.Red, Color.Orange, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.FromArgb(128, 0, 255), Color.Magenta };
            Color[] colors = new Color[Columns * Rows];
            for (int c = 0; c < Columns; c++)
            {
                // Row 0 steps from black to white in sevenths; column 1, for instance, gets 255 /
                // 7 ≈ 36.4, truncated to 36 in each channel.
                colors[c] = Mix(Color.Black, Color.White, c / (double)(Columns - 1));
                for (int r = 1; r < Rows; r++)
                {
                    // Rows 1 to 5 run from black toward the hue and reach it exactly at row 5;
                    // rows 6 to 10 move toward white in sixths, so row 10 is 5/6 of the way there
                    // and never pure white.
                    colors[r * Columns + c] = r <= 5 ? Mix(Color.Black, hues[c], r / 5.0) : Mix(hues[c], Color.White, (r - 5) / 6.0);
                }
            }
            return colors;
        }

        private static Color Mix(Color from, Color to, double t)
        {
            // Linear blend per channel, with the result truncated by the int cast; the
            // three-argument FromArgb makes every palette color fully opaque.
            return Color.FromArgb((int)(from.R + (to.R - from.R) * t), (int)(from.G + (to.G - from.G) * t), (int)(from.B + (to.B - from.B) * t));
        }

        private Rectangle CellRectangle(int index)
        {
            // Index 9, for example, is column 1, row 1: x = 21, y = 20, 18 by 18 pixels, which
            // leaves a 2-pixel gap before the next cell.
            return new Rectangle(1 + index % Columns * CellSize, index / Columns * CellSize, CellSize - 2, CellSize - 2);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < palette.Length; i++)
            {
                using (Brush brush = new SolidBrush(palette[i]))
                {
                    e.Graphics.FillRectangle(brush, CellRectangle(i));
                }
                // Compares ARGB values rather than Color instances, because Color equality also
                // looks at whether a color is named; a SelectedColor set from a named color still
                // gets its cell framed in red.
                e.Graphics.DrawRectangle(palette[i].ToArgb() == SelectedColor.ToArgb() ? Pens.Red : Pens.Gray, CellRectangle(i));
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Integer division truncates toward zero, so x = 0 would also give column 0; the e.X
            // >= 1 test keeps the 1-pixel margin out. A click in a gap between cells picks the
            // cell to its left or above it.
            int column = (e.X - 1) / CellSize, row = e.Y / CellSize;
            if (e.X >= 1 && column < Columns && row >= 0 && row < Rows)
            {
                Color color = palette[row * Columns + column];
                this.SelectedColor = color;
                if (this.paintControl != null)
                {
                    this.paintControl.BackColor = color;
                }
                ColorSelected?.Invoke(color);
                this.Visible = false;
            }
        }
    }
}

/*
 * Panel that draws a stack of chart sections, the main one first and up to three below it, all
 * sharing one bar list. It reacts to the global product, period, indicator, drawing, line-type,
 * grid and crosshair events. A product or period change reads the bars already saved for that pair
 * and redraws, then asks the server for bars from the last saved one and merges the answer on the
 * UI thread. Mouse input places points for a new drawn line, selects items, drags line handles and
 * drives the crosshair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Trade.TradeClient.Configure.Chart;
using Galnelix.Trade.TradeClient.Configure.DrawLine;

namespace Galnelix.Trade.TradeClient
{
    /// <summary>
    /// K线图：主图分区（KChart 与主图指标）和其下的副图分区。
    /// 商品或周期改变时读出该周期文件中的K线，向服务器请求最后一根起的K线，合并保存后重算并重画
    /// </summary>
    public class ChartPanel : Panel
    {
        /// <summary>
        /// AddChart refuses a new sub-section with Enough once this many exist.
        /// </summary>
        private const int MaxSubSectionCount = 3;
        /// <summary>
        /// Only the weekly period is registered; a PeriodChange to any other type index leaves
        /// periodFile null, so LoadBars returns and the previous bars stay on screen.
        /// </summary>
        private PeriodFile[] periodFiles = { new WeekPeriodFile() };
        private PeriodFile periodFile;
        private ProductModel_out product;
        /// <summary>
        /// Replaced on each DrawLineRequire; IsNew means the next click creates the line, and
        /// IsDrawing stays true until the line has all its points.
        /// </summary>
        private DrawLineStatus drawLineStatus = new DrawLineStatus();
        private DrawLineBase drawingLine;
        private DrawLineBase draggedLine;
        /// <summary>
        /// Index into draggedLine's handle points; both are set on a mouse down over a handle, and
        /// draggedLine is cleared on mouse up.
        /// </summary>
        private int draggedHandle;
        private bool showCross;
        /// <summary>
        /// Last cursor position, used by the crosshair when painting and by UpdateCrossIndex.
        /// </summary>
        private Point mouse;

        public Section MainSection { get; } = new Section { IsMainSection = true };
        public List<Section> SubSections { get; } = new List<Section>();

        /// <summary>
        /// 提示信息
        /// </summary>
        public event NoticeHandler Notice;

        public ChartPanel()
        {
            this.DoubleBuffered = true;
            MainSection.AddChart(ChartFactory.ProduceChart("KChart"));
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            events.ProductChange += Events_ProductChange;
            events.PeriodChange += Events_PeriodChange;
            events.AddChart += Events_AddChart;
            events.DrawLineRequire += Events_DrawLineRequire;
            events.LineTypeChange += Events_LineTypeChange;
            events.GridStatusChange += Events_GridStatusChange;
            events.CrossStatusChange += Events_CrossStatusChange;
        }

        /// <summary>
        /// Main section first, then sub-sections in order, which is both the top-to-bottom layout
        /// order and the paint order.
        /// </summary>
        private IEnumerable<Section> Sections
        {
            get { return new[] { MainSection }.Concat(SubSections); }
        }

        private void Events_ProductChange(int productId, int index)
        {
            // The dictionary indexer throws for an id that is not loaded.
            product = GlobalSingleton.CreateInstance().ProductIDDictionary[productId];
            LoadBars();
        }

        private void Events_PeriodChange(int periodType)
        {
            periodFile = periodFiles.FirstOrDefault(p => p.GetTypeIndex() == periodType);
            LoadBars();
        }

        private void Events_AddChart(string name)
        {
            AddChartResult result = AddChart(name);
            if (result != AddChartResult.Success)
            {
                Notice?.Invoke(result == AddChartResult.AlreadyExist ? "已经存在这个指标" : "副图已经达到上限");
            }
        }

        private void Events_DrawLineRequire(string name)
        {
            // A new status also abandons any line still being placed, since the next click creates
            // a fresh one.
            drawLineStatus = new DrawLineStatus { Name = name, IsNew = true, IsDrawing = true };
        }

        private void Events_LineTypeChange(KLineType type)
        {
            // The line type is not kept here; the panel only repaints.
            Invalidate();
        }

        private void Events_GridStatusChange(bool isGrid)
        {
            foreach (Section section in Sections)
            {
                section.ShowGrid = isGrid;
            }
            Invalidate();
        }

        private void Events_CrossStatusChange(bool isCross)
        {
            showCross = isCross;
            UpdateCrossIndex();
        }

        /// <summary>
        /// 十字光标打开时各分区的图例取鼠标处的K线，关闭时取最后一根
        /// </summary>
        private void UpdateCrossIndex()
        {
            foreach (Section section in Sections)
            {
                // XToIndex maps the cursor's X to a bar index in each section's own scale; -1
                // selects the last bar.
                section.CrossIndex = showCross ? section.XToIndex(mouse.X) : -1;
            }
            Invalidate();
        }

        /// <summary>
        /// 主图指标加入主图，其余各占一个副图
        /// </summary>
        public AddChartResult AddChart(string name)
        {
            ChartBase chart = ChartFactory.ProduceChart(name);
            // Duplicates are detected by runtime type across every section, so an indicator
            // already shown cannot be added again, even with other parameters.
            if (Sections.Any(s => s.ChartCollection.Any(c => c.GetType() == chart.GetType())))
            {
                return AddChartResult.AlreadyExist;
            }
            if (chart.IsMainSection)
            {
                MainSection.AddChart(chart);
            }
            else
            {
                if (SubSections.Count >= MaxSubSectionCount)
                {
                    return AddChartResult.Enough;
                }
                // The sub-section shares the main section's bar list reference and copies its grid
                // flag; only this branch changes the layout.
                Section section = new Section { KCollection = MainSection.KCollection, ShowGrid = MainSection.ShowGrid };
                SubSections.Add(section);
                section.AddChart(chart);
                LayoutSections();
            }
            Invalidate();
            return AddChartResult.Success;
        }

        /// <summary>
        /// 读出当前商品当前周期已保存的K线，再向服务器请求最后一根起的K线
        /// </summary>
        private void LoadBars()
        {
            // LoadBars runs on both events, so whichever of product and period arrives second
            // triggers the first load.
            if (product == null || periodFile == null)
            {
                return;
            }
            string code = product.DataCode;
            // Locals capture the product code and period file, so the reply is merged into the
            // file it was requested for.
            PeriodFile file = periodFile;
            List<KlineModel> bars = file.Read(code);
            foreach (Section section in Sections)
            {
                // Every section gets the same list, and drawn lines are cleared because their
                // points belong to the previous product or period.
                section.KCollection = bars;
                section.DrawLineCollection.Clear();
            }
            MainSection.ProductName = product.Name;
            RefreshCharts(0);

            FuncCall<KlineRequestModel_in, ListModel_out<KlineModel>> funcCall = new FuncCall<KlineRequestModel_in, ListModel_out<KlineModel>>();
            // FuncResult is marshalled to the UI thread with BeginInvoke; Merge's return value is
            // passed to RefreshCharts as the first bar to recalculate.
            funcCall.FuncResult += result => BeginInvoke((Action)(() =>
            {
                // 期间换了商品或周期时丢弃
                if (bars == MainSection.KCollection)
                {
                    RefreshCharts(file.Merge(code, bars, result.ItemCollection));
                }
            }));
            funcCall.FuncError += error => Notice?.Invoke(error.ErrorMsg);
            // The request starts at the last saved bar's time, so that bar is fetched again; with
            // no saved bars it starts from 0.
            KlineRequestModel_in request = new KlineRequestModel_in { Code = code, Type = file.GetTypeIndex(), StartTime = bars.Count > 0 ? bars[bars.Count - 1].time : 0 };
            Dictionary<string, string> errors;
            funcCall.Call("KlineLoader", request, out errors);
        }

        /// <summary>
        /// 各分区的图表从第 num 根K线起重算并重画
        /// </summary>
        public void RefreshCharts(int num)
        {
            foreach (Section section in Sections)
            {
                foreach (ChartBase chart in section.ChartCollection)
                {
                    chart.Refresh(num);
                }
            }
            Invalidate();
        }

        private void LayoutSections()
        {
            // With sub-sections, the main one takes 3/5 of the height and the rest is split
            // evenly: a height of 501 with two sub-sections gives 300, 100 and 100, leaving one
            // row unused at the bottom.
            int mainHeight = SubSections.Count == 0 ? ClientSize.Height : ClientSize.Height * 3 / 5;
            int subHeight = SubSections.Count == 0 ? 0 : (ClientSize.Height - mainHeight) / SubSections.Count;
            int top = 0;
            foreach (Section section in Sections)
            {
                section.Left = 0;
                section.Top = top;
                section.Width = ClientSize.Width;
                section.Height = section == MainSection ? mainHeight : subHeight;
                top += section.Height;
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            LayoutSections();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            e.Graphics.Clear(colors.BackgroudColor);
            foreach (Section section in Sections)
            {
                section.Paint(e.Graphics);
            }
            // The crosshair is drawn last, over the sections, and only while the cursor is inside
            // some section's height.
            Section current = SectionAt(mouse);
            if (showCross && current != null)
            {
                using (Pen pen = new Pen(colors.CrossColor))
                {
                    e.Graphics.DrawLine(pen, 0, mouse.Y, ClientSize.Width, mouse.Y);
                    e.Graphics.DrawLine(pen, mouse.X, 0, mouse.X, ClientSize.Height);
                }
                // The value label sits at the right edge, centred on the cursor row, and the time
                // label sits at the bottom, centred on the cursor column; XToTime yields Unix
                // seconds for UnixToTime.
                string value = current.YToValue(mouse.Y).ToString("0.####");
                SizeF size = e.Graphics.MeasureString(value, Font);
                DrawCrossTip(e.Graphics, value, size, ClientSize.Width - size.Width - 2, mouse.Y - size.Height / 2);
                string time = Utilitys.UnixToTime(current.XToTime(mouse.X)).ToString("yyyy-MM-dd HH:mm");
                size = e.Graphics.MeasureString(time, Font);
                DrawCrossTip(e.Graphics, time, size, mouse.X - size.Width / 2, ClientSize.Height - size.Height);
            }
        }

        private void DrawCrossTip(Graphics g, string text, SizeF size, float x, float y)
        {
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            using (Brush tipBack = new SolidBrush(colors.CrossTipBgColor))
            using (Brush tip = new SolidBrush(colors.CrossTipColor))
            {
                // The background box is 2 pixels wider than the text, which is inset by 1.
                g.FillRectangle(tipBack, x, y, size.Width + 2, size.Height);
                g.DrawString(text, Font, tip, x + 1, y);
            }
        }

        private Section SectionAt(Point point)
        {
            // The bottom edge is exclusive, so a boundary row belongs to the lower section;
            // outside every section the result is null.
            return Sections.FirstOrDefault(s => point.Y >= s.Top && point.Y < s.Top + s.Height);
        }

        /// <summary>
        /// 画线时依次放下控制点；否则选中点中的分区、图表和画线，点中画线的控制点时开始拖动它
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Section section = SectionAt(e.Location);
            if (section == null)
            {
                return;
            }
            if (drawLineStatus.IsDrawing)
            {
                if (drawLineStatus.IsNew)
                {
                    // The line class is found by name in DrawLineBase's namespace and assembly;
                    // throwOnError makes an unknown name throw instead of returning null.
                    drawingLine = (DrawLineBase)Activator.CreateInstance(typeof(DrawLineBase).Assembly.GetType(typeof(DrawLineBase).Namespace + "." + drawLineStatus.Name, true));
                    drawingLine.ParentSection = drawLineStatus.ParentSection = section;
                    drawingLine.LineColor = GlobalSingleton.CreateInstance().SysSettingColor.TipColor;
                    drawLineStatus.IsNew = false;
                }
                // Each click adds a point in the scale of the section that got the first click,
                // even when the click lands elsewhere; a line with an AllPointCount of 2 is
                // finished by the second click and then added to that section.
                drawingLine.HandlePointCollection.Add(new HandPoint { time = drawingLine.ParentSection.XToTime(e.X), Value = drawingLine.ParentSection.YToValue(e.Y) });
                if (drawingLine.HandlePointCollection.Count == drawingLine.AllPointCount)
                {
                    drawLineStatus.ParentSection.DrawLineCollection.Add(drawingLine);
                    drawLineStatus.IsDrawing = false;
                }
            }
            else
            {
                // Selection is reset everywhere: only the clicked section, the charts hit in it
                // and its lines hit on the line or on a handle stay selected. With several handles
                // under the cursor, the last line checked is the one dragged.
                foreach (Section s in Sections)
                {
                    s.IsSelected = s == section;
                    s.ChartCollection.ForEach(c => c.IsSelected = s == section && c.HitTest(e.X, e.Y));
                    foreach (DrawLineBase line in s.DrawLineCollection)
                    {
                        int handle = s == section ? line.GetHandle(e.X, e.Y) : -1;
                        line.IsSelected = s == section && (handle > -1 || line.HitTest(e.X, e.Y));
                        if (handle > -1)
                        {
                            draggedLine = line;
                            draggedHandle = handle;
                        }
                    }
                }
            }
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mouse = e.Location;
            // Dragging needs the left button held, and it moves the grabbed handle to the time and
            // value under the cursor in the line's own section.
            if (draggedLine != null && e.Button == MouseButtons.Left)
            {
                HandPoint point = draggedLine.HandlePointCollection[draggedHandle];
                point.time = draggedLine.ParentSection.XToTime(e.X);
                point.Value = draggedLine.ParentSection.YToValue(e.Y);
                Invalidate();
            }
            if (showCross)
            {
                UpdateCrossIndex();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends a drag.
            draggedLine = null;
        }

        /// <summary>
        /// 双击选中的图表时打开其参数对话框
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // The first selected chart in section order is edited; charts without parameters open
            // nothing.
            ChartBase chart = Sections.SelectMany(s => s.ChartCollection).FirstOrDefault(c => c.IsSelected);
            if (chart == null || chart.ParameterCollection.Count == 0)
            {
                return;
            }
            using (ChartParameterForm form = new ChartParameterForm(chart))
            {
                form.ShowDialog(this);
            }
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // The global event source outlives the panel, so the handlers are removed to stop it
            // calling into a disposed control and keeping it reachable.
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            events.ProductChange -= Events_ProductChange;
            events.PeriodChange -= Events_PeriodChange;
            events.AddChart -= Events_AddChart;
            events.DrawLineRequire -= Events_DrawLineRequire;
            events.LineTypeChange -= Events_LineTypeChange;
            events.GridStatusChange -= Events_GridStatusChange;
            events.CrossStatusChange -= Events_CrossStatusChange;
            base.Dispose(disposing);
        }
    }
}

/*
 * Integration tests that run the client against the server executable started as a separate
 * process. StandInServer starts that process on a free port and waits until it accepts
 * connections; one instance serves every test in ClientTests. Each test's constructor connects a
 * new TCPSingleton on the shared GlobalSingleton. Replies arrive while WinForms depends on its
 * message loop, so tests wait with PumpUntil, drive modal dialogs through WithDialog's timer, and
 * feed mouse input by calling Control's protected handlers through reflection. The assembly
 * attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient;
using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Trade.TradeClient.Configure.Chart;
using Galnelix.Trade.TradeClient.Configure.DrawLine;
using Galnelix.Trade.TradeControl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galnelix.Trade.Tests
{
    /// <summary>
    /// The trade server stand-in (stubs/TradeServerStandIn) started as its own process on a free port.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private Process process;
        /// <summary>
        /// Set by the property initializer, which runs before the constructor body, so the port is
        /// known when the process starts.
        /// </summary>
        public int Port { get; } = CommunicationTests.FreePort();

        public StandInServer()
        {
            // Runs TradeServerStandIn.exe with the port as its argument; standard output is
            // redirected so the next line can wait on it.
            process = Process.Start(new ProcessStartInfo("mono", "TradeServerStandIn.exe " + Port) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server prints its first line; that line is written before Listen is
            // called, so the connect loop below still has to wait for the socket.
            process.StandardOutput.ReadLine();
            // Up to 50 tries 100 ms apart, about 5 seconds; if none connects, the constructor
            // returns anyway and the first Connect assertion fails.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Makes a second Dispose harmless: the heartbeat test disposes its own server early,
            // and the using block disposes it again.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }

    public class ClientTests : IClassFixture<StandInServer>
    {
        private StandInServer server;
        private GlobalSingleton global = GlobalSingleton.CreateInstance();

        public ClientTests(StandInServer server)
        {
            this.server = server;
            // xUnit creates ClientTests anew for each test, so every test starts with a fresh
            // connection to the shared server, even after a test that replaced TCPSingleton or set
            // it to null.
            global.TCPSingleton = new TCPSingleton("127.0.0.1", server.Port);
            Assert.True(global.TCPSingleton.Connect());
        }

        /// <summary>
        /// Processes pending window messages between checks, so timers, invoked callbacks and
        /// painting run while a test waits on the UI thread. The condition is checked once more at
        /// the end, so one that turns true at the deadline still counts.
        /// </summary>
        internal static bool PumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        internal static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs show and hands the T dialog that it opens to act; a failure in act closes the dialog and fails the test.
        /// </summary>
        internal static void WithDialog<T>(Action show, Action<T> act) where T : Form
        {
            // The WinForms timer ticks on the UI thread inside the message loop that show runs,
            // for example a modal ShowDialog. It stops on the first open T form, so act runs once.
            // act must end the dialog itself, or a modal show keeps blocking; a throw in act is
            // kept and the dialog closed so that show returns.
            Exception failure = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null)
                {
                    return;
                }
                timer.Stop();
                try
                {
                    act(dialog);
                }
                catch (Exception ex)
                {
                    failure = ex;
                    dialog.Close();
                }
            };
            timer.Start();
            show();
            timer.Dispose();
            // Reports the exception from act as the failure; if show never opened a T form, act
            // never ran and nothing fails here.
            Assert.Null(failure);
        }

        [Fact]
        public void FuncCall_GetsResultOrErrorAndValidatesFirst()
        {
            var call = new FuncCall<KlineRequestModel_in, ListModel_out<KlineModel>>();
            var results = new List<ListModel_out<KlineModel>>();
            var errors = new List<ErrorModel_out>();
            call.FuncResult += r => { lock (results) results.Add(r); };
            call.FuncError += e => { lock (errors) errors.Add(e); };
            Dictionary<string, string> invalid;

            // Call returns the request's timestamp, which the reply must echo; an empty invalid
            // dictionary means validation passed.
            string timestamp = call.Call("KlineLoader", new KlineRequestModel_in { Code = "XAU", Type = 6, StartTime = 1795392000 }, out invalid);
            Assert.Empty(invalid);
            Assert.True(PumpUntil(() => { lock (results) return results.Count == 1; }, 5000));
            Assert.Equal(timestamp, results[0].Timestamp);
            // Only bars at or after StartTime come back; the server skips earlier lines of the
            // data file.
            Assert.Equal(new uint[] { 1795392000, 1795996800 }, results[0].ItemCollection.Select(k => k.time));

            timestamp = call.Call("KlineLoader", new KlineRequestModel_in { Code = "NONE", Type = 6 }, out invalid);
            Assert.True(PumpUntil(() => { lock (errors) return errors.Count == 1; }, 5000));
            Assert.Equal("2", errors[0].ErrorCode);
            Assert.Equal(timestamp, errors[0].Timestamp);

            call.Call("KlineLoader", new KlineRequestModel_in { Type = 6 }, out invalid);
            // With Code missing, validation fails in the client: invalid maps the field to its
            // message, and the half-second wait confirms that no reply event was raised.
            Assert.Equal("不能为空", invalid["Code"]);
            Thread.Sleep(500);
            Assert.Single(results);
            Assert.Single(errors);

            global.TCPSingleton = null;
            // Without a TCPSingleton, the error event fires before Call returns, which is why
            // errors is checked without pumping; the error still carries the returned timestamp.
            timestamp = call.Call("KlineLoader", new KlineRequestModel_in { Code = "XAU", Type = 6 }, out invalid);
            Assert.Equal(2, errors.Count);
            Assert.Equal(timestamp, errors[1].Timestamp);
        }

        [Fact]
        public void ProductLoader_FillsCollectionsWithTradingProducts()
        {
            var loader = new ProductLoader();
            var raised = new List<string>();
            loader.LoadCategorySucc += msg => { lock (raised) raised.Add("category " + msg); };
            loader.LoadProductSucc += msg => { lock (raised) raised.Add("product " + msg); };
            loader.LoadErr += msg => { lock (raised) raised.Add("error " + msg); };
            loader.Load();
            Assert.True(PumpUntil(() => { lock (raised) return raised.Count == 2; }, 5000));
            Assert.Equal(new[] { "category OK", "product OK" }, raised.OrderBy(r => r));

            Assert.Equal(new[] { "贵金属", "能源", "有色金属" }, global.ProductCategoryCollection.ItemCollection.Select(c => c.Name));
            // Only three products end up in TradingProductCollection, while ProductIDDictionary
            // below holds five entries.
            Assert.Equal(new[] { "XAU", "XAG", "OIL" }, global.TradingProductCollection.Select(p => p.DataCode));
            Assert.Equal(5, global.ProductIDDictionary.Count);
            Assert.Equal(new[] { 1, 2, 5 }, global.CategoryProductDictionary[1].Select(p => p.Id));
            Assert.Equal("铜", global.ProductCodeDictionary["CU"].Single().Name);
        }

        [Fact]
        public void HeartBeat_UpdatesLastHeartBeatUntilTheServerStops()
        {
            // A separate server, so killing it leaves the shared one untouched; the next test's
            // constructor reconnects TCPSingleton anyway.
            using (StandInServer own = new StandInServer())
            {
                global.TCPSingleton = new TCPSingleton("127.0.0.1", own.Port);
                Assert.True(global.TCPSingleton.Connect());
                HeartBeat heartBeat = new HeartBeat(1);
                DateTime started = global.LastHeartBeat;
                var stopped = new ManualResetEvent(false);
                heartBeat.HeartStop += () => stopped.Set();
                // A background thread cannot keep the test process alive; the finally block clears
                // IsBeating.
                new Thread(heartBeat.Beat) { IsBackground = true }.Start();
                try
                {
                    Assert.True(PumpUntil(() => global.LastHeartBeat > started, 5000));
                    Assert.False(stopped.WaitOne(0));
                    // HeartStop must not have fired before the server is killed, and must fire
                    // within 10 seconds after.
                    own.Dispose();
                    Assert.True(stopped.WaitOne(10000));
                }
                finally
                {
                    heartBeat.IsBeating = false;
                }
            }
        }

        [Fact]
        public void MainForm_ListsProductsAndLoadsTheChosenOnesWeeklyBars()
        {
            // With the saved XAU file deleted, the bars have to come from the server; the last
            // check shows that the 300 fetched bars were written back to that file.
            string weekFile = Path.Combine(Path.GetDirectoryName(Utilitys.GetUserApplicationPath("x")), "Week", "XAU.json");
            File.Delete(weekFile);
            using (MainForm form = new MainForm("127.0.0.1", server.Port))
            {
                form.Show();
                ListBox products = (ListBox)Find(form, "productList");
                Assert.True(PumpUntil(() => products.Items.Count == 3 && products.Items[0].ToString() == "贵金属 现货黄金"));

                products.SelectedIndex = 0;
                Assert.True(PumpUntil(() => form.Chart.MainSection.KCollection.Count == 300));
                Assert.Equal("现货黄金", form.Chart.MainSection.ProductName);
                Assert.Equal(300, form.Chart.MainSection.ChartCollection[0].ComputeResult.Count);
                Assert.Equal(300, new WeekPeriodFile().Read("XAU").Count);
                form.Close();
            }
        }

        /// <summary>
        /// The main window shown with the first product's 300 weekly bars loaded and painted.
        /// </summary>
        private MainForm OpenWithBars()
        {
            // The caller owns the returned form and disposes it; Refresh runs only after both the
            // bars and the first chart's 300 results are present.
            MainForm form = new MainForm("127.0.0.1", server.Port);
            form.Show();
            ListBox products = (ListBox)Find(form, "productList");
            Assert.True(PumpUntil(() => products.Items.Count == 3));
            products.SelectedIndex = 0;
            Assert.True(PumpUntil(() => form.Chart.MainSection.KCollection.Count == 300 && form.Chart.MainSection.ChartCollection[0].ComputeResult.Count == 300));
            form.Chart.Refresh();
            return form;
        }

        private static void Mouse(Control control, string action, Point point, MouseButtons button = MouseButtons.Left)
        {
            // Calls Control's protected OnMouseDown, OnMouseMove, OnMouseUp or OnMouseDoubleClick
            // by name. Reflection dispatches to the override, so the chart handles the event
            // synchronously, with one click and no wheel delta.
            typeof(Control).GetMethod("OnMouse" + action, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(button, 1, point.X, point.Y, 0) });
        }

        [Fact]
        public void AddChart_PutsIndicatorsInTheirSectionsUpToTheLimit()
        {
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            using (MainForm form = OpenWithBars())
            {
                var notices = new List<string>();
                form.Chart.Notice += notices.Add;
                // RSI gets a new sub-section of its own, while MA below joins the main section as
                // its second chart.
                events.SetAddChart("RSI");
                Assert.Equal("RSI", form.Chart.SubSections.Single().ChartCollection.Single().DisplayName);
                Assert.Equal(300, form.Chart.SubSections[0].ChartCollection[0].ComputeResult.Count);
                events.SetAddChart("MA");
                Assert.Equal(300, form.Chart.MainSection.ChartCollection[1].ComputeResult.Count);
                // The second RSI is refused as a duplicate, CCI and KDJ take the second and third
                // sub-sections, and WPR is refused because three sub-sections is the limit.
                events.SetAddChart("RSI");
                events.SetAddChart("CCI");
                events.SetAddChart("KDJ");
                events.SetAddChart("WPR");
                Assert.Equal(new[] { "已经存在这个指标", "副图已经达到上限" }, notices);
                Assert.Equal(3, form.Chart.SubSections.Count);
                Assert.True(form.Chart.SubSections.All(s => s.Top >= form.Chart.MainSection.Height && s.ChartCollection.Count == 1));
                form.Close();
            }
        }

        [Fact]
        public void DoubleClickOnASelectedChart_SetsItsParametersAndRecomputes()
        {
            using (MainForm form = OpenWithBars())
            {
                GlobalEventSingleton.CreateInstance().SetAddChart("RSI");
                form.Chart.Refresh();
                Section section = form.Chart.SubSections[0];
                ChartBase rsi = section.ChartCollection[0];
                string key = rsi.OutResultCollection[0].Name;
                // A point on the RSI line: 4 pixels left of the last bar, at the mean y of the
                // last two values, so it lies next to the segment joining them.
                Point onLine = new Point(section.IndexToX(299) - 4, (int)((section.ValueToY(rsi.ComputeResult[298][key]) + section.ValueToY(rsi.ComputeResult[299][key])) / 2));
                Mouse(form.Chart, "Down", onLine);
                Assert.True(rsi.IsSelected);

                decimal restored = 0;
                // In the dialog, 30 is entered, Defaults brings back the default period (kept in
                // restored and expected to be 14), and then 7 is applied with OK.
                WithDialog<ChartParameterForm>(() => Mouse(form.Chart, "DoubleClick", onLine), dialog =>
                {
                    NumericUpDown period = (NumericUpDown)Find(dialog, "parameter0");
                    period.Value = 30;
                    ((Button)Find(dialog, "defaults")).PerformClick();
                    restored = period.Value;
                    period.Value = 7;
                    ((Button)Find(dialog, "ok")).PerformClick();
                });

                Assert.Equal(14, restored);
                ChartBase expected = ChartFactory.ProduceChart("RSI");
                expected.ParameterCollection[0].Value = 7;
                expected.ParentSection = section;
                // A fresh RSI with period 7 on the same section is refreshed with the flag true,
                // and rsi must end up with the same results.
                expected.Refresh(0, true);
                Assert.Equal(7, rsi.ParameterCollection[0].Value);
                Assert.Equal(expected.ComputeResult, rsi.ComputeResult);
                form.Close();
            }
        }

        [Fact]
        public void TrendLine_IsPlacedByTwoClicksAndMovedByItsHandle()
        {
            using (MainForm form = OpenWithBars())
            {
                // Trend-line mode: the first mouse-down only starts the line, and the second
                // completes it.
                GlobalEventSingleton.CreateInstance().SetDrawLineRequire("DrawTrendline");
                Section main = form.Chart.MainSection;
                int first = main.FirstVisibleIndex;
                Point start = new Point(main.IndexToX(first + 10), main.Top + 50);
                Point end = new Point(main.IndexToX(first + 40), main.Top + 150);
                Mouse(form.Chart, "Down", start);
                Assert.Empty(main.DrawLineCollection);
                Mouse(form.Chart, "Down", end);
                DrawLineBase line = main.DrawLineCollection.Single();
                Assert.IsType<DrawTrendline>(line);
                // Each handle stores the time of the bar under its click and the value for its y.
                Assert.Equal(new[] { main.KCollection[first + 10].time, main.KCollection[first + 40].time }, line.HandlePointCollection.Select(p => p.time));
                Assert.Equal(new[] { main.YToValue(start.Y), main.YToValue(end.Y) }, line.HandlePointCollection.Select(p => p.Value));

                Point moved = new Point(main.IndexToX(first + 60), main.Top + 100);
                Mouse(form.Chart, "Down", end);
                Assert.True(line.IsSelected);
                // Dragging the second handle moves it to bar first + 60 at the new y. After Up, a
                // move back to start, still reported with the left button, leaves both handles
                // where they are.
                Mouse(form.Chart, "Move", moved);
                Mouse(form.Chart, "Up", moved);
                Mouse(form.Chart, "Move", start);
                Assert.Equal(main.KCollection[first + 10].time, line.HandlePointCollection[0].time);
                Assert.Equal(main.KCollection[first + 60].time, line.HandlePointCollection[1].time);
                Assert.Equal(main.YToValue(moved.Y), line.HandlePointCollection[1].Value);

                Mouse(form.Chart, "Down", new Point(main.IndexToX(first + 80), main.Top + 10));
                Assert.False(line.IsSelected);
                form.Close();
            }
        }

        [Fact]
        public void SteepGannFan_ClickAboveItsOriginInTheSectionSelectsOnlyByItsHandle()
        {
            using (MainForm form = OpenWithBars())
            {
                GlobalEventSingleton.CreateInstance().SetDrawLineRequire("DrawUpGannLine");
                Section main = form.Chart.MainSection;
                int first = main.FirstVisibleIndex;
                Point origin = new Point(main.IndexToX(first + 20), main.Top + main.Height - 40);
                Point second = new Point(main.IndexToX(first + 30), main.Top + 20);
                Mouse(form.Chart, "Down", origin);
                Mouse(form.Chart, "Down", second);
                DrawLineBase fan = main.DrawLineCollection.Single();
                form.Chart.Refresh();

                // Between the ×1 and ×2 rays, inside the fan's bounds; the ×8 ray runs far above the section's top.
                Mouse(form.Chart, "Down", new Point(origin.X + (second.X - origin.X) / 4, origin.Y - 3 * (origin.Y - second.Y) / 8));
                // Measured from the origin, the click sits at a quarter of the run and three
                // eighths of the rise to the second point, 1.5 times the slope of the ×1 ray; this
                // must not select the fan, while the click on its second handle does.
                Assert.False(fan.IsSelected);
                Mouse(form.Chart, "Down", second);
                Assert.True(fan.IsSelected);
                form.Close();
            }
        }

        [Fact]
        public void LineTypeGridAndCross_Switch()
        {
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            using (MainForm form = OpenWithBars())
            {
                Section main = form.Chart.MainSection;
                ChartBase kChart = main.ChartCollection[0];
                // The line type is a global setting, so finally restores candles even when an
                // assertion fails.
                try
                {
                    events.SetLineType(KLineType.Bamboo);
                    Assert.Equal("DrawBamboo", kChart.DrawTypeCollection[299][0].Name);
                    events.SetLineType(KLineType.Line);
                    Assert.Equal(new[] { "Close" }, kChart.DrawTypeCollection[299][0].KeyCollection);
                }
                finally
                {
                    events.SetLineType(KLineType.KType);
                }
                Assert.Equal("DrawCandle", kChart.DrawTypeCollection[0][0].Name);

                events.SetAddChart("RSI");
                events.SetGrid(false);
                Assert.False(main.ShowGrid || form.Chart.SubSections[0].ShowGrid);
                events.SetGrid(true);

                int index = main.FirstVisibleIndex + 20;
                // Moves use MouseButtons.None, so nothing is dragged; with the cross off,
                // CrossIndex stays -1.
                Mouse(form.Chart, "Move", new Point(main.IndexToX(index), main.Top + 30), MouseButtons.None);
                Assert.Equal(-1, main.CrossIndex);
                // Turning the cross on takes at once the index under the last mouse position, in
                // the sub-section too, and later moves update it.
                events.SetCross(true);
                Assert.Equal(index, main.CrossIndex);
                Assert.Equal(index, form.Chart.SubSections[0].CrossIndex);
                Mouse(form.Chart, "Move", new Point(main.IndexToX(index + 1), main.Top + 30), MouseButtons.None);
                Assert.Equal(index + 1, main.CrossIndex);
                events.SetCross(false);
                Assert.Equal(-1, main.CrossIndex);
                form.Close();
            }
        }
    }
}

/*
 * Tests client configuration pieces one by one. GlobalEventSingleton raises its events and records
 * the period in GlobalSingleton. WeekPeriodFile snaps bar times to the week's Monday and merges
 * bars into a per-code JSON file. TCPSingleton matches replies to requests by timestamp and tracks
 * heartbeats against a TCPServer, and Section maps between bar times, values and pixels. SectionOf
 * builds the 12-bar section whose pixel positions the Section and drawing-tool tests assert; the
 * drawing tests render trendline, Gann and vertical tools onto a black bitmap and probe pixels,
 * handles and hit tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Galnelix.Framework.Communication;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Trade.TradeClient.Configure.DrawLine;
using Xunit;

namespace Galnelix.Trade.Tests
{
    public class ConfigureTests
    {
        [Fact]
        public void GlobalEventSingleton_RaisesEventsAndRecordsPeriod()
        {
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            // CreateInstance returns the same object on each call, so handlers added here would
            // stay on it for later tests unless removed in the finally block.
            Assert.Same(events, GlobalEventSingleton.CreateInstance());
            var seen = new List<string>();
            ProductChangeHandler product = (id, index) => seen.Add("product " + id + " " + index);
            PeriodChangeHandler period = type => seen.Add("period " + type);
            LineTypeChangeHandler lineType = type => seen.Add("line " + type);
            AddChartHandler addChart = name => seen.Add("chart " + name);
            events.ProductChange += product;
            events.PeriodChange += period;
            events.LineTypeChange += lineType;
            events.AddChart += addChart;
            try
            {
                // ChangeProduct(7) raises ProductChange with id 7 and index 0, and the expected
                // list shows the four events fire in call order.
                events.ChangeProduct(7);
                events.SetPeriod(6);
                events.SetLineType(KLineType.Bamboo);
                events.SetAddChart("RSI");
            }
            finally
            {
                events.ProductChange -= product;
                events.PeriodChange -= period;
                events.LineTypeChange -= lineType;
                events.AddChart -= addChart;
            }
            Assert.Equal(new[] { "product 7 0", "period 6", "line Bamboo", "chart RSI" }, seen);
            Assert.Equal(6, GlobalSingleton.CreateInstance().CurrentPeriodType);
        }

        [Fact]
        public void WeekPeriodFile_StandardisesToMondayAndMergesIntoItsFile()
        {
            WeekPeriodFile file = new WeekPeriodFile();
            // The base date is a Monday. A Wednesday morning and the Sunday evening of the same
            // week both standardise to its midnight, and UnixToTime gives the date back.
            uint monday = Utilitys.ToUnixTimp(new DateTime(2024, 1, 1));
            Assert.Equal(monday, file.GetStandTime(Utilitys.ToUnixTimp(new DateTime(2024, 1, 3, 10, 30, 0))));
            Assert.Equal(monday, file.GetStandTime(Utilitys.ToUnixTimp(new DateTime(2024, 1, 7, 23, 0, 0))));
            Assert.Equal(new DateTime(2024, 1, 1), Utilitys.UnixToTime(monday));

            string code = "TEST" + Guid.NewGuid().ToString("N");
            // 604800 is 7 × 24 × 3600, the seconds in a week.
            uint week = 604800;
            List<KlineModel> bars = file.Read(code);
            Assert.Empty(bars);
            // Merging into the empty list snaps the bar at Monday plus an hour to Monday, and the
            // call returns 0.
            Assert.Equal(0, file.Merge(code, bars, new List<KlineModel> { new KlineModel { time = monday + 3600, Close = 1 }, new KlineModel { time = monday + week, Close = 2 } }));
            // In this merge the bar a week before the stored range is not kept, the bar two hours
            // into week two replaces that week's close 2 with 3, and week three is appended; the
            // call returns 1.
            Assert.Equal(1, file.Merge(code, bars, new List<KlineModel> { new KlineModel { time = monday - week, Close = 9 }, new KlineModel { time = monday + week + 7200, Close = 3 }, new KlineModel { time = monday + 2 * week, Close = 4 } }));

            List<KlineModel> stored = new WeekPeriodFile().Read(code);
            Assert.Equal(new[] { monday, monday + week, monday + 2 * week }, stored.ConvertAll(k => k.time));
            Assert.Equal(new[] { 1m, 3m, 4m }, stored.ConvertAll(k => k.Close));
            // The file sits in a Week folder beside the user application path and is deleted so
            // repeated runs start empty.
            string path = Path.Combine(Path.GetDirectoryName(Utilitys.GetUserApplicationPath("x")), "Week", code + ".json");
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void TCPSingleton_HandsRepliesByTimestampAndBeats()
        {
            int port = CommunicationTests.FreePort();
            TCPServer server = CommunicationTests.StartServer(port, TCPSingleton.Version);
            Socket accepted = null;
            server.Accept += skt => accepted = skt;
            // Each request gets two replies: the first with a non-matching timestamp, the second
            // echoing the request body. Other message types are answered with an empty heartbeat.
            server.ReceiveData += (skt, data, speed) =>
            {
                if (data.Type == TCPSingleton.FuncType)
                {
                    server.Send(skt, TCPSingleton.FuncType, "{\"Timestamp\":\"other\",\"Value\":1}");
                    server.Send(skt, TCPSingleton.FuncType, "{\"Timestamp\":\"" + data.Data + "\",\"Value\":2}");
                }
                else
                {
                    server.Send(skt, TCPSingleton.HeartBeatType, "");
                }
            };

            TCPSingleton tcp = new TCPSingleton("127.0.0.1", port);
            Assert.True(tcp.Connect());
            var replies = new List<string>();
            var got = new ManualResetEvent(false);
            tcp.FuncSend("t1", "t1", data => { lock (replies) replies.Add(data.Data); got.Set(); });
            Assert.True(got.WaitOne(5000));
            // The pause leaves time for a wrongly routed reply to arrive, yet the list must hold
            // only the matching one.
            Thread.Sleep(300);
            Assert.Equal(new[] { "{\"Timestamp\":\"t1\",\"Value\":2}" }, replies);

            var beat = new ManualResetEvent(false);
            var stopped = new ManualResetEvent(false);
            tcp.HeartBeatRecv += () => beat.Set();
            tcp.HeartStop += () => stopped.Set();
            tcp.HeartBeat();
            Assert.True(beat.WaitOne(5000));

            server.ShutDown(accepted);
            // After the server drops the connection, HeartBeat is retried every 100 ms for up to
            // 50 rounds, about 5 seconds, until HeartStop is raised.
            for (int i = 0; i < 50 && !stopped.WaitOne(100); i++)
            {
                tcp.HeartBeat();
            }
            Assert.True(stopped.WaitOne(0));
        }

        [Fact]
        public void TCPSingleton_RaisesHeartStopWhenRepliesAreTooOld()
        {
            int port = CommunicationTests.FreePort();
            CommunicationTests.StartServer(port, TCPSingleton.Version);
            TCPSingleton tcp = new TCPSingleton("127.0.0.1", port) { HeartTimeout = TimeSpan.FromMilliseconds(200) };
            Assert.True(tcp.Connect());
            bool stopped = false;
            tcp.HeartStop += () => stopped = true;
            tcp.HeartBeat();
            // Right after connecting, HeartBeat does not stop. After 300 ms with no reply, more
            // than the 200 ms timeout, the next call raises HeartStop before it returns.
            Assert.False(stopped);
            Thread.Sleep(300);
            tcp.HeartBeat();
            Assert.True(stopped);
        }

        internal static Section SectionOf(int count)
        {
            var ohlc = new List<decimal[]>();
            for (int i = 0; i < count; i++)
            {
                ohlc.Add(new decimal[] { 10 + i, 11 + i, 9 + i, 10 + i });
            }
            // Bar i has values 10+i, 11+i, 9+i, 10+i, so bar 2 holds 11 and bar 11 holds 22, the
            // asserted min and max of the visible bars. ComputeValueRange runs after the bars and
            // KChart are in place.
            Section section = new Section { KCollection = ChartTests.Bars(ohlc.ToArray()), Left = 10, Top = 20, Width = 80, Height = 100 };
            section.AddChart(Galnelix.Trade.TradeClient.Configure.Chart.ChartFactory.ProduceChart("KChart"));
            section.ComputeValueRange();
            return section;
        }

        [Fact]
        public void Section_MapsTimesAndValuesOfTheVisibleBars()
        {
            // 12 bars of width 6 and space 2 in 80 pixels: the last 10 show, bars 2..11.
            Section section = SectionOf(12);
            Assert.Equal(2, section.FirstVisibleIndex);
            Assert.Equal(11m, section.MinValue);
            Assert.Equal(22m, section.MaxValue);
            // The first visible bar's centre is Left 10 plus half its width, 13, and each bar
            // steps 8 pixels, so bar 11 is at 13 + 9 × 8 = 85. XToTime(10), on the left edge,
            // still resolves to bar 2.
            Assert.Equal(13, section.TimeToX(section.KCollection[2].time));
            Assert.Equal(85, section.TimeToX(section.KCollection[11].time));
            Assert.Equal(section.KCollection[11].time, section.XToTime(85));
            Assert.Equal(section.KCollection[2].time, section.XToTime(10));
            // Values map linearly from MaxValue at Top 20 to MinValue at Top + Height 120, so
            // 16.5, halfway between, lands at y 70, and y 70 maps back.
            Assert.Equal(20m, section.ValueToY(22));
            Assert.Equal(120m, section.ValueToY(11));
            Assert.Equal(70m, section.ValueToY(16.5m));
            Assert.Equal(16.5m, section.YToValue(70));
        }

        /// <summary>
        /// Anti-aliased lines blend into the black background.
        /// </summary>
        private static bool Yellowish(Color color)
        {
            return color.R > 100 && color.G > 100 && color.B < 100;
        }

        private static Bitmap Draw(DrawLineBase line)
        {
            Bitmap bitmap = new Bitmap(120, 140);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Black);
                line.Draw(g);
            }
            return bitmap;
        }

        [Fact]
        public void DrawLines_DrawOnABitmapAndFindTheirHandles()
        {
            Section section = SectionOf(12);
            List<KlineModel> k = section.KCollection;
            // The trendline runs from bar 2 at 22, pixel (13, 20), to bar 11 at 11, pixel (85,
            // 120), so its midpoint is (49, 70).
            var trend = new DrawTrendline { ParentSection = section, LineColor = Color.Yellow };
            trend.HandlePointCollection.Add(new HandPoint { time = k[2].time, Value = 22 });
            trend.HandlePointCollection.Add(new HandPoint { time = k[11].time, Value = 11 });
            using (Bitmap bitmap = Draw(trend))
            {
                Assert.True(Yellowish(bitmap.GetPixel(49, 70)));
            }
            // A point within a pixel or so of a handle returns that handle's index, while a point
            // on the line away from both ends returns -1. The handle rectangle is 6 × 6 and
            // centred on (13, 20), giving (10, 17).
            Assert.Equal(0, trend.GetHandle(14, 21));
            Assert.Equal(1, trend.GetHandle(85, 120));
            Assert.Equal(-1, trend.GetHandle(49, 70));
            Assert.True(trend.HitTest(85, 119));
            Assert.Equal(new Rectangle(10, 17, 6, 6), trend.getHandleRectange(trend.HandlePointCollection[0]));

            var gann = new DrawUpGannLine { ParentSection = section, LineColor = Color.Yellow };
            gann.HandlePointCollection.Add(new HandPoint { time = k[2].time, Value = 11 });
            // Bar 6 is at 13 + 4 × 8 = 45 and value 22 is at y 20, so the second handle is (45,
            // 20).
            gann.HandlePointCollection.Add(new HandPoint { time = k[6].time, Value = 22 });
            using (Bitmap bitmap = Draw(gann))
            {
                // The 1x ray from (13,120) through (45,20) passes (29,70).
                Assert.True(Yellowish(bitmap.GetPixel(29, 70)));
            }
            Assert.Equal(1, gann.GetHandle(45, 20));
            Assert.True(gann.HitTest(13, 120));

            var vertical = new DrawVertically { ParentSection = section, LineColor = Color.Yellow };
            // Bar 5 is at x 37. Hits count within 3 pixels on either side, at 34 and 40, even at y
            // 5 and 130 outside the section's 20 to 120, but not at 41.
            vertical.HandlePointCollection.Add(new HandPoint { time = k[5].time });
            using (Bitmap bitmap = Draw(vertical))
            {
                Assert.True(Yellowish(bitmap.GetPixel(37, 60)));
            }
            Assert.True(vertical.HitTest(34, 5));
            Assert.True(vertical.HitTest(40, 130));
            Assert.False(vertical.HitTest(41, 60));
        }
    }
}

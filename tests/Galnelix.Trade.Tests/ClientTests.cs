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
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient;
using Galnelix.Trade.TradeClient.Configure;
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
        public int Port { get; } = CommunicationTests.FreePort();

        public StandInServer()
        {
            process = Process.Start(new ProcessStartInfo("mono", "TradeServerStandIn.exe " + Port) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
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
            global.TCPSingleton = new TCPSingleton("127.0.0.1", server.Port);
            Assert.True(global.TCPSingleton.Connect());
        }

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

        [Fact]
        public void FuncCall_GetsResultOrErrorAndValidatesFirst()
        {
            var call = new FuncCall<KlineRequestModel_in, ListModel_out<KlineModel>>();
            var results = new List<ListModel_out<KlineModel>>();
            var errors = new List<ErrorModel_out>();
            call.FuncResult += r => { lock (results) results.Add(r); };
            call.FuncError += e => { lock (errors) errors.Add(e); };
            Dictionary<string, string> invalid;

            string timestamp = call.Call("KlineLoader", new KlineRequestModel_in { Code = "XAU", Type = 6, StartTime = 1795392000 }, out invalid);
            Assert.Empty(invalid);
            Assert.True(PumpUntil(() => results.Count == 1, 5000));
            Assert.Equal(timestamp, results[0].Timestamp);
            Assert.Equal(new uint[] { 1795392000, 1795996800 }, results[0].ItemCollection.Select(k => k.time));

            timestamp = call.Call("KlineLoader", new KlineRequestModel_in { Code = "NONE", Type = 6 }, out invalid);
            Assert.True(PumpUntil(() => errors.Count == 1, 5000));
            Assert.Equal("2", errors[0].ErrorCode);
            Assert.Equal(timestamp, errors[0].Timestamp);

            call.Call("KlineLoader", new KlineRequestModel_in { Type = 6 }, out invalid);
            Assert.Equal("不能为空", invalid["Code"]);
            Thread.Sleep(500);
            Assert.Single(results);
            Assert.Single(errors);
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
            Assert.True(PumpUntil(() => raised.Count == 2, 5000));
            Assert.Equal(new[] { "category OK", "product OK" }, raised.OrderBy(r => r));

            Assert.Equal(new[] { "贵金属", "能源", "有色金属" }, global.ProductCategoryCollection.ItemCollection.Select(c => c.Name));
            Assert.Equal(new[] { "XAU", "XAG", "OIL" }, global.TradingProductCollection.Select(p => p.DataCode));
            Assert.Equal(5, global.ProductIDDictionary.Count);
            Assert.Equal(new[] { 1, 2, 5 }, global.CategoryProductDictionary[1].Select(p => p.Id));
            Assert.Equal("铜", global.ProductCodeDictionary["CU"].Single().Name);
        }

        [Fact]
        public void HeartBeat_UpdatesLastHeartBeatUntilTheServerStops()
        {
            using (StandInServer own = new StandInServer())
            {
                global.TCPSingleton = new TCPSingleton("127.0.0.1", own.Port);
                Assert.True(global.TCPSingleton.Connect());
                HeartBeat heartBeat = new HeartBeat(1);
                DateTime started = global.LastHeartBeat;
                var stopped = new ManualResetEvent(false);
                heartBeat.HeartStop += () => stopped.Set();
                new Thread(heartBeat.Beat) { IsBackground = true }.Start();
                try
                {
                    Assert.True(PumpUntil(() => global.LastHeartBeat > started, 5000));
                    Assert.False(stopped.WaitOne(0));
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
    }
}

/*
 * Main window that builds the system, indicator, drawing and view menus, each raising a global
 * event that ChartPanel handles, plus a product list whose selection raises ChangeProduct. On load
 * it stores a new TCPSingleton in GlobalSingleton and connects, starts the heartbeat on a
 * background thread, selects the weekly period and loads products, refilling the list on the UI
 * thread. A boss key registered through user32 toggles the window's visibility, and the chosen key
 * is kept in a per-user ini file.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;

namespace Galnelix.Trade.TradeClient
{
    /// <summary>
    /// 主窗口：商品列表、菜单和K线图。加载时连接服务器、开始心跳、设周期为周线并加载商品
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// This id is shared by RegisterHotKey and UnregisterHotKey, so the same registration is
        /// the one removed.
        /// </summary>
        private const int BossKeyId = 1;
        /// <summary>
        /// Each name is sent unchanged as the AddChart event text, and ChartPanel passes it to
        /// ChartFactory.ProduceChart.
        /// </summary>
        private static readonly string[] chartNames = { "MA", "Bands", "Env", "SAR", "Alligator", "ADX", "StdDev", "ASI", "MassIndex", "W_AD", "ATR", "CHV", "Dem", "DPO", "Bars", "Bulls", "Momentum", "MACD", "OsMA", "ROC", "RSI", "RVI", "Stoch", "WPR", "CCI", "AC", "Awesome", "KDJ" };

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, int vk);
        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private string host;
        private int port;
        private HeartBeat heartBeat;
        private ListBox productList = new ListBox { Name = "productList", Dock = DockStyle.Left, Width = 160 };
        private ToolStripStatusLabel noticeLabel = new ToolStripStatusLabel();
        private ToolStripMenuItem bossKeyMenu = new ToolStripMenuItem("老板键");
        /// <summary>
        /// Field initialisers run before the constructor body, so the ini file is ready when
        /// LoadBossKey reads it.
        /// </summary>
        private IniFile iniFile = new IniFile(Utilitys.GetUserApplicationPath(GlobalSingleton.CreateInstance().ConfigeIni));

        public ChartPanel Chart { get; } = new ChartPanel { Dock = DockStyle.Fill };

        public MainForm(string host, int port)
        {
            this.host = host;
            this.port = port;
            this.Text = "Galnelix 交易客户端";
            this.ClientSize = new System.Drawing.Size(1000, 640);

            MenuStrip menu = new MenuStrip();
            GlobalEventSingleton events = GlobalEventSingleton.CreateInstance();
            ToolStripMenuItem system = new ToolStripMenuItem("系统");
            system.DropDownItems.Add("配色方案...", null, (s, e) => OpenColorDialog());
            system.DropDownItems.Add(bossKeyMenu);
            foreach (string key in HotKey.keys)
            {
                // The key name is read from the clicked item's text, so that text must be a Keys
                // member name for Enum.Parse in SetBossKey.
                bossKeyMenu.DropDownItems.Add(key, null, (s, e) => SetBossKey(((ToolStripItem)s).Text));
            }
            // This item is not in HotKey.keys, which is how CheckBossKeyMenu recognises it as the
            // off entry.
            bossKeyMenu.DropDownItems.Add("不使用", null, (s, e) => SetBossKey(null));
            ToolStripMenuItem charts = new ToolStripMenuItem("指标");
            foreach (string name in chartNames)
            {
                charts.DropDownItems.Add(name, null, (s, e) => events.SetAddChart(((ToolStripItem)s).Text));
            }
            ToolStripMenuItem lines = new ToolStripMenuItem("画线");
            lines.DropDownItems.Add("趋势线", null, (s, e) => events.SetDrawLineRequire("DrawTrendline"));
            lines.DropDownItems.Add("甘氏线", null, (s, e) => events.SetDrawLineRequire("DrawUpGannLine"));
            lines.DropDownItems.Add("垂直线", null, (s, e) => events.SetDrawLineRequire("DrawVertically"));
            ToolStripMenuItem view = new ToolStripMenuItem("显示");
            view.DropDownItems.Add("K线", null, (s, e) => events.SetLineType(KLineType.KType));
            view.DropDownItems.Add("美国线", null, (s, e) => events.SetLineType(KLineType.Bamboo));
            view.DropDownItems.Add("收盘线", null, (s, e) => events.SetLineType(KLineType.Line));
            // The grid starts checked; CheckedChanged fires only on later changes, so this initial
            // state raises no event.
            ToolStripMenuItem grid = new ToolStripMenuItem("网格") { Checked = true, CheckOnClick = true };
            grid.CheckedChanged += (s, e) => events.SetGrid(grid.Checked);
            ToolStripMenuItem cross = new ToolStripMenuItem("十字光标") { CheckOnClick = true };
            cross.CheckedChanged += (s, e) => events.SetCross(cross.Checked);
            view.DropDownItems.Add(grid);
            view.DropDownItems.Add(cross);
            menu.Items.AddRange(new ToolStripItem[] { system, charts, lines, view });

            StatusStrip status = new StatusStrip();
            status.Items.Add(noticeLabel);
            // The Fill-docked chart is added first, so it is docked last and takes the space left
            // by the list, menu and status strip.
            this.Controls.Add(Chart);
            this.Controls.Add(productList);
            this.Controls.Add(menu);
            this.Controls.Add(status);
            this.MainMenuStrip = menu;

            productList.SelectedIndexChanged += (s, e) =>
            {
                // SelectedItem is null while the list is cleared or nothing is selected, so no
                // event is raised then.
                ProductItem item = productList.SelectedItem as ProductItem;
                if (item != null)
                {
                    events.ChangeProduct(item.Product.Id, productList.SelectedIndex);
                }
            };
            Chart.Notice += ShowNotice;
            // This only reads the setting; registration waits for WM_CREATE, since RegisterBossKey
            // needs a window handle.
            LoadBossKey();
        }

        /// <summary>
        /// 连接服务器，开始心跳，设为周线周期并加载商品
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GlobalSingleton global = GlobalSingleton.CreateInstance();
            global.TCPSingleton = new TCPSingleton(host, port);
            // A failed connection only shows a notice; the form keeps running and the heartbeat
            // still starts.
            if (!global.TCPSingleton.Connect())
            {
                ShowNotice("无法连接服务器 " + host + ":" + port);
            }
            heartBeat = new HeartBeat(10);
            heartBeat.HeartStop += () => ShowNotice("与服务器的连接已中断");
            // A background thread does not keep the process alive once the window closes;
            // OnFormClosed also sets IsBeating to false.
            new Thread(heartBeat.Beat) { IsBackground = true }.Start();

            // The period is set before products arrive, so the first product selection loads
            // weekly bars.
            GlobalEventSingleton.CreateInstance().SetPeriod(new WeekPeriodFile().GetTypeIndex());
            ProductLoader loader = new ProductLoader();
            loader.LoadErr += ShowNotice;
            // Both loader events rebuild the whole list on the UI thread, so whichever finishes
            // last leaves names with their categories.
            loader.LoadCategorySucc += msg => BeginInvoke((Action)FillProducts);
            loader.LoadProductSucc += msg => BeginInvoke((Action)FillProducts);
            loader.Load();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (heartBeat != null)
            {
                heartBeat.IsBeating = false;
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 可交易商品，以类别名加商品名列出
        /// </summary>
        private void FillProducts()
        {
            GlobalSingleton global = GlobalSingleton.CreateInstance();
            productList.BeginUpdate();
            productList.Items.Clear();
            foreach (ProductModel_out product in global.TradingProductCollection)
            {
                // A product whose category is not found is listed by its name alone.
                ProductCategoryModel_out category = global.ProductCategoryCollection.ItemCollection.Find(c => c.Id == product.CategoryId);
                productList.Items.Add(new ProductItem { Product = product, Text = (category == null ? "" : category.Name + " ") + product.Name });
            }
            productList.EndUpdate();
        }

        private void ShowNotice(string msg)
        {
            // Any call made off the UI thread is re-posted to it before the label is touched.
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => ShowNotice(msg)));
                return;
            }
            noticeLabel.Text = msg;
        }

        private void OpenColorDialog()
        {
            using (SystemOptionConfigForm form = new SystemOptionConfigForm())
            {
                form.ShowDialog(this);
            }
            // K线颜色在计算时取自 SysSettingColor
            Chart.RefreshCharts(0);
        }

        #region 老板键
        private void LoadBossKey()
        {
            string key = iniFile.ReadValue("BossKey", "Key");
            // A missing or unknown ini value falls back to the last entry of HotKey.keys; the name
            // then has to parse as a Keys member.
            HotKey._hotKeyName = HotKey.keys.Contains(key) ? key : HotKey.keys[HotKey.keys.Count - 1];
            HotKey._hotKey = (int)Enum.Parse(typeof(Keys), HotKey._hotKeyName);
            // Anything but exactly "false", including a missing value, leaves the boss key
            // enabled.
            HotKey.useBossKey = iniFile.ReadValue("BossKey", "UseBossKey") != "false";
            CheckBossKeyMenu();
        }

        /// <summary>
        /// 选用老板键 key（F1-F12），为 null 时不使用；保存在配置文件中
        /// </summary>
        private void SetBossKey(string key)
        {
            // The old key is released before any change; choosing none keeps the stored key name,
            // so the ini still remembers it while the boss key is disabled.
            UnregisterBossKey();
            HotKey.useBossKey = key != null;
            if (key != null)
            {
                HotKey._hotKeyName = key;
                HotKey._hotKey = (int)Enum.Parse(typeof(Keys), key);
                iniFile.WriteValue("BossKey", "Key", key);
            }
            iniFile.WriteValue("BossKey", "UseBossKey", HotKey.useBossKey ? "true" : "false");
            RegisterBossKey();
            CheckBossKeyMenu();
        }

        private void CheckBossKeyMenu()
        {
            foreach (ToolStripMenuItem item in bossKeyMenu.DropDownItems)
            {
                // When enabled, only the item named after the current key is checked; when
                // disabled, only items outside HotKey.keys, the off entry, are checked.
                item.Checked = HotKey.useBossKey ? item.Text == HotKey._hotKeyName : !HotKey.keys.Contains(item.Text);
            }
        }

        private void RegisterBossKey()
        {
            // Without a window handle nothing is registered; WM_CREATE repeats the call once the
            // handle exists.
            if (!HotKey.useBossKey || !IsHandleCreated)
            {
                return;
            }
            try
            {
                // Modifiers 0 means the key alone triggers WM_HOTKEY; the DLL exceptions are
                // caught, so an unavailable user32 only shows a notice.
                RegisterHotKey(Handle, BossKeyId, 0, HotKey._hotKey);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                ShowNotice("老板键不可用");
            }
        }

        private void UnregisterBossKey()
        {
            try
            {
                UnregisterHotKey(Handle, BossKeyId);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case HotKey.WM_CREATE:
                    // The base handler runs first so the handle is usable for registration, and
                    // the early return keeps it from running twice.
                    base.WndProc(ref m);
                    RegisterBossKey();
                    return;
                case HotKey.WM_DESTROY:
                    // Released while the handle is still valid, before the base handler processes
                    // WM_DESTROY.
                    UnregisterBossKey();
                    break;
                case HotKey.WM_HOTKEY:
                    // Each hotkey press flips the window between hidden and shown.
                    HotKey.isHidden = !HotKey.isHidden;
                    this.Visible = !HotKey.isHidden;
                    break;
            }
            base.WndProc(ref m);
        }
        #endregion

        /// <summary>
        /// ListBox shows items through ToString, so Text is the listed name, while Product is kept
        /// for the selection handler.
        /// </summary>
        private class ProductItem
        {
            public ProductModel_out Product;
            public string Text;

            public override string ToString()
            {
                return Text;
            }
        }
    }
}

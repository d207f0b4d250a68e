/*
 * Drives the system options form through its colour page the way a user would: selecting a colour
 * item, clicking a swatch in the colour selector, and pressing OK, Cancel or the add-scheme
 * button. Each test then checks what ends up in the ini file, in SysSettingColor and in
 * ColorSolutions after a reload. The constructor points GlobalSingleton at a fresh ini file name
 * and reloads the schemes. Dispose deletes that file, switches back to Config.ini and reloads
 * again, so each test starts from and leaves the normal configuration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galnelix.Trade.TradeClient;
using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Trade.TradeControl;
using Xunit;

namespace Galnelix.Trade.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor and Dispose wrap each test
    /// separately.
    /// </summary>
    public sealed class ColorDialogTests : IDisposable
    {
        private GlobalSingleton global = GlobalSingleton.CreateInstance();
        private string iniPath;

        public ColorDialogTests()
        {
            // The 32-hex-digit GUID makes the ini name unique, so no test reads values saved by
            // another. LoadColorSolutions follows the switch so that schemes loaded from the
            // previous file do not stay in memory.
            global.ConfigeIni = "test-" + Guid.NewGuid().ToString("N") + ".ini";
            iniPath = Utilitys.GetUserApplicationPath(global.ConfigeIni);
            global.LoadColorSolutions();
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing, as it can be after a cancelled
            // dialog.
            File.Delete(iniPath);
            global.ConfigeIni = "Config.ini";
            global.LoadColorSolutions();
        }

        /// <summary>
        /// Chooses the colour item at itemIndex, opens the selector and clicks the swatch at (column, row).
        /// </summary>
        private static Color PickColor(SystemOptionConfigForm form, int itemIndex, int column, int row)
        {
            ((ListBox)ClientTests.Find(form, "listBoxColorItems")).SelectedIndex = itemIndex;
            ColorSelector selector = (ColorSelector)ClientTests.Find(form, "colorSelector1");
            selector.Visible = true;
            // OnMouseClick is protected, so it is called through reflection. The swatches are
            // taken as 20-pixel cells with x shifted by 1, and +5 lands inside a cell; for
            // example, column 3, row 2 clicks (66, 45).
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(selector, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1 + column * 20 + 5, row * 20 + 5, 0) });
            Assert.False(selector.Visible);
            Assert.Equal(selector.SelectedColor, ClientTests.Find(form, "colorPanel").BackColor);
            return selector.SelectedColor;
        }

        private static void Press(Control parent, string button)
        {
            ((Button)ClientTests.Find(parent, button)).PerformClick();
        }

        [Fact]
        public void PickedColour_IsSavedShownAndReadBack()
        {
            Color picked;
            using (SystemOptionConfigForm form = new SystemOptionConfigForm())
            {
                form.Show();
                // Item 2 is the CrossTipBgColor entry, as the assertions below show, and swatch
                // (3, 2) is 0,102,0.
                picked = PickColor(form, 2, 3, 2);
                Assert.Equal(Color.FromArgb(0, 102, 0).ToArgb(), picked.ToArgb());
                Press(form, "ok");
            }
            // OK writes the colour as decimal R,G,B without alpha, and the live setting changes at
            // once, before any reload.
            Assert.Equal("0,102,0", new IniFile(iniPath).ReadValue("经典黑", "CrossTipBgColor"));
            Assert.Equal(picked.ToArgb(), global.SysSettingColor.CrossTipBgColor.ToArgb());
            global.LoadColorSolutions();
            Assert.Equal(picked.ToArgb(), global.ColorSolutions["经典黑"]["CrossTipBgColor"].ToArgb());
            Assert.Equal(picked.ToArgb(), global.SysSettingColor.CrossTipBgColor.ToArgb());
        }

        [Fact]
        public void Cancel_ChangesNothing()
        {
            Color before = global.SysSettingColor.CrossTipBgColor;
            using (SystemOptionConfigForm form = new SystemOptionConfigForm())
            {
                form.Show();
                PickColor(form, 2, 3, 2);
                Press(form, "cancel");
            }
            // A cancelled dialog may leave the ini absent or empty, but never with content.
            Assert.False(File.Exists(iniPath) && File.ReadAllText(iniPath).Length > 0);
            Assert.Equal(before, global.SysSettingColor.CrossTipBgColor);
            Assert.Equal(before, global.ColorSolutions["经典黑"]["CrossTipBgColor"]);
        }

        [Fact]
        public void AddedScheme_IsSavedWithAllColoursAndComesBack()
        {
            var messages = new List<string>();
            Color picked;
            using (SystemOptionConfigForm form = new SystemOptionConfigForm())
            {
                form.Show();
                picked = PickColor(form, 0, 5, 4);
                ClientTests.WithDialog<AddColorSolutionForm>(() => Press(form, "buttonAddColorSulotion"), add =>
                {
                    // All three names go through one dialog. The whitespace-only name and 明亮白 are
                    // each rejected with a different message in labelMessage while the dialog
                    // stays visible, and 我的方案 closes it.
                    foreach (string name in new[] { " ", "明亮白", "我的方案" })
                    {
                        ClientTests.Find(add, "textBoxName").Text = name;
                        Press(add, "ok");
                        messages.Add(add.Visible ? ClientTests.Find(add, "labelMessage").Text : "closed");
                    }
                });
                Assert.Equal(new[] { "请输入方案名称", "方案名称已存在", "closed" }, messages);
                Assert.Equal("我的方案", ((ComboBox)ClientTests.Find(form, "comboBoxColorSolutions")).SelectedItem);
                Assert.Equal(picked, ClientTests.Find(form, "colorPanel").BackColor);
                Press(form, "ok");
            }
            IniFile ini = new IniFile(iniPath);
            Assert.Equal("我的方案", ini.ReadValue("ColorSolution", "NewColorSolutionNames"));
            Assert.Equal("2", ini.ReadValue("ColorSolution", "CurrentColorSolutionIndex"));

            global.LoadColorSolutions();
            Dictionary<string, Color> added = global.ColorSolutions["我的方案"];
            Dictionary<string, Color> copied = global.ColorSolutions["经典黑"];
            // The new scheme carries the full set of 23 colours, and each one equals the same key
            // in 经典黑.
            Assert.Equal(23, added.Count);
            Assert.Equal(2, global.CurrentColorSolutionIndex);
            Assert.Equal(picked.ToArgb(), global.SysSettingColor.BackgroudColor.ToArgb());
            // The pending edit was saved for the scheme it was made on too.
            Assert.Equal(picked.ToArgb(), copied["BackgroudColor"].ToArgb());
            foreach (string code in copied.Keys)
            {
                Assert.Equal(copied[code].ToArgb(), added[code].ToArgb());
            }
        }
    }
}

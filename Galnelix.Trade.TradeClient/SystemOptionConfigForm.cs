/*
 * Edits color schemes for named color items. Each scheme maps code names to colors, and the list
 * box shows display names from GlobalSingleton. Picks from the color selector are staged in
 * tempColorSolutions under the combo's scheme and the list's item, and the panel previews them. OK
 * merges the staged colors into the singleton and writes them and the current index to the user
 * ini file. It then rebuilds SysSettingColor from the chosen scheme. Cancel closes the form, so
 * staged picks are lost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galnelix.Trade.TradeClient.Configure;

namespace Galnelix.Trade.TradeClient
{
    public partial class SystemOptionConfigForm : Galnelix.Trade.TradeControl.FormBase
    {
        /// <summary>
        /// The initial 1 is replaced in the constructor before SetSelected first triggers a repaint
        /// that reads it.
        /// </summary>
        private int tempCurrentColorSolutionIndex = 1;
        /// <summary>
        /// Staged picks, keyed by scheme name and then by item code name. An inner dictionary holds
        /// only the items picked for that scheme, not a full scheme.
        /// </summary>
        public Dictionary<string, Dictionary<string,Color>> tempColorSolutions = new Dictionary<string,Dictionary<string,Color>>();
        public SystemOptionConfigForm()
        {
            InitializeComponent();
            this.colorSelector1.paintControl = this.colorPanel;
            GlobalSingleton SingletonInstance = GlobalSingleton.CreateInstance();
            string[] itemsColorCodeNames = new string[SingletonInstance.ColorItemCodeNameAndShowNameMaps.Values.Count];
            SingletonInstance.ColorItemCodeNameAndShowNameMaps.Values.CopyTo(itemsColorCodeNames, 0);
            this.listBoxColorItems.Items.AddRange(itemsColorCodeNames);
            // This index must be set before SetSelected(0) below, because that call raises
            // SelectedValueChanged, which paints the panel from this index. At that point the
            // combo box is still empty.
            this.tempCurrentColorSolutionIndex = SingletonInstance.CurrentColorSolutionIndex;
            // The list must hold at least one item, since SetSelected(0, ...) throws on an empty
            // list.
            this.listBoxColorItems.SetSelected(0, true);
            string[] itemsSolutionCodeNames = new string[SingletonInstance.ColorSolutions.Keys.Count];
            SingletonInstance.ColorSolutions.Keys.CopyTo(itemsSolutionCodeNames, 0);
            // The combo box takes the singleton's keys in their enumeration order.
            // SetColorPanelColor and ok_Click map an index to a scheme through that same order.
            this.comboBoxColorSolutions.Items.AddRange(itemsSolutionCodeNames);
            this.comboBoxColorSolutions.SelectedIndex = SingletonInstance.CurrentColorSolutionIndex;
        }

        /// <summary>
        /// Reverse lookup from display name to code name by a linear scan. If two code names share
        /// a display name, the first one enumerated wins. An unmatched name gives null.
        /// </summary>
        private string GetColorCodeNameByShowName(string currentColorItemName)
        {
            GlobalSingleton SingletonInstance = GlobalSingleton.CreateInstance();
            foreach (string keyCodeName in SingletonInstance.ColorItemCodeNameAndShowNameMaps.Keys)
            {
                if (SingletonInstance.ColorItemCodeNameAndShowNameMaps[keyCodeName].Equals(currentColorItemName))
                {
                    return keyCodeName;
                }
            }
            return null;
        }

        private void colorPanel_MouseClick(object sender, MouseEventArgs e)
        {
            this.colorSelector1.Visible = true;
        }
        
        private void SystemOptionConfigForm_Click(object sender, EventArgs e)
        {
            // Only the form's own Click is wired here. The hash-code comparison against the panel
            // decides whether the selector is hidden.
            if(sender.GetHashCode()!=this.colorPanel.GetHashCode())
            {
                this.colorSelector1.Visible = false;
            }
        }

        private void colorSelector1_ColorSelected(Color selectedColor)
        {
            // Example: picking red with item "X" and scheme "A" selected stores
            // tempColorSolutions["A"][code of "X"] = Red. The inner dictionary is created on first
            // use for "A".
            string currentColorItemName = (string)this.listBoxColorItems.SelectedItem;
            string currentColorSolutionName = (string)this.comboBoxColorSolutions.SelectedItem;
            if(!tempColorSolutions.ContainsKey(currentColorSolutionName))
            {
                tempColorSolutions[currentColorSolutionName] = new Dictionary<string, Color>();
            }
            tempColorSolutions[currentColorSolutionName][GetColorCodeNameByShowName(currentColorItemName)] = selectedColor;
            this.colorPanel.BackColor = selectedColor;
        }

        private void listBoxColorItems_SelectedValueChanged(object sender, EventArgs e)
        {
            SetColorPanelColor(tempCurrentColorSolutionIndex);
        }

        /// <summary>
        /// The index counts positions in the singleton's scheme keys. An index at or past that
        /// count means a scheme the singleton does not hold yet. For example, with 2 stored
        /// schemes, index 2 takes the first branch, which reads only the staged colors by the
        /// combo's selected name.
        /// </summary>
        private void SetColorPanelColor(int currentColorSolutionIndex)
        {
            GlobalSingleton SingletonInstance = GlobalSingleton.CreateInstance();
            List<string> solutionNameList = new List<string>(SingletonInstance.ColorSolutions.Keys);
            string currentColorItemName = (string)listBoxColorItems.SelectedItem;
            if (currentColorSolutionIndex >= solutionNameList.Count)
            {
                string name = (string)comboBoxColorSolutions.SelectedItem;
                Dictionary<string, Color> currentColors = tempColorSolutions[name];
                this.colorPanel.BackColor = currentColors[GetColorCodeNameByShowName(currentColorItemName)];
            }
            else
            {
                string currentColorSolutionName = solutionNameList[currentColorSolutionIndex];
                string colorCodeName = GetColorCodeNameByShowName(currentColorItemName);
                Dictionary<string, Color> colorSolution = null;
                // A staged color for this scheme and item wins over the stored one. Without it,
                // the stored scheme supplies the color.
                if (tempColorSolutions.ContainsKey(currentColorSolutionName) && tempColorSolutions[currentColorSolutionName].ContainsKey(colorCodeName))
                {
                    colorSolution = tempColorSolutions[currentColorSolutionName];
                }
                else
                {
                    colorSolution = SingletonInstance.ColorSolutions[currentColorSolutionName];
                }
                this.colorPanel.BackColor = colorSolution[colorCodeName];
            }
        }

        private void comboBoxColorSolutions_SelectedValueChanged(object sender, EventArgs e)
        {
            // Stored so that later changes in the list box repaint against the scheme now chosen
            // in the combo box.
            tempCurrentColorSolutionIndex = comboBoxColorSolutions.SelectedIndex;
            SetColorPanelColor(comboBoxColorSolutions.SelectedIndex);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            GlobalSingleton singletonInstance = GlobalSingleton.CreateInstance();
            foreach (KeyValuePair<string, Dictionary<string, Color>> colorSolutionItem in tempColorSolutions)
            {
                string key = colorSolutionItem.Key;
                Dictionary<string, Color> colorSolution = colorSolutionItem.Value;
                // A scheme unknown to the singleton is added as the staged dictionary object
                // itself. For a known scheme, only the staged items are overwritten, and its other
                // colors remain.
                if (!singletonInstance.ColorSolutions.ContainsKey(key))
                {
                    singletonInstance.ColorSolutions[key] = colorSolution;
                }
                else
                {
                    foreach (var colorItem in colorSolution)
                    {
                        singletonInstance.ColorSolutions[key][colorItem.Key] = colorItem.Value;
                    }
                }
            }
            // The stored index follows the combo order, which is also the key order used below.
            singletonInstance.CurrentColorSolutionIndex = this.comboBoxColorSolutions.SelectedIndex;
            // Every staged scheme is written, including ones the singleton already held.
            SaveTempColorSolutionToConfig(tempColorSolutions);
            SaveCurrentIndexToConfig(singletonInstance.CurrentColorSolutionIndex);
            this.Close();
            List<string> currentColorSolutionKeyList =new List<string>(singletonInstance.ColorSolutions.Keys);
            // The scheme is found by its position in the key list, matching the stored index.
            Dictionary<string, Color> currentColorSolution = singletonInstance.ColorSolutions[currentColorSolutionKeyList[singletonInstance.CurrentColorSolutionIndex]];
            singletonInstance.SysSettingColor =new SysSettingColor
                {
                    BackgroudColor = currentColorSolution["BackgroudColor"],
                    CrossColor = currentColorSolution["CrossColor"],
                    CrossTipBgColor = currentColorSolution["CrossTipBgColor"],
                    CrossTipColor = currentColorSolution["CrossTipColor"],
                    DownKFillColor = currentColorSolution["DownKFillColor"],
                    DownKLineColor = currentColorSolution["DownKLineColor"],
                    GridColor = currentColorSolution["GridColor"],
                    MinutLineColor = currentColorSolution["MinutLineColor"],
                    MinutMALineColor = currentColorSolution["MinutMALineColor"],
                    MoveSectionBorder = currentColorSolution["MoveSectionBorder"],
                    ProductNameColor = currentColorSolution["ProductNameColor"],
                    SectionBorderColor = currentColorSolution["SectionBorderColor"],
                    SelectedSectionBorderColor = currentColorSolution["SelectedSectionBorderColor"],
                    TableBorder = currentColorSolution["TableBorder"],
                    TableCellDefault = currentColorSolution["TableCellDefault"],
                    TableFall = currentColorSolution["TableFall"],
                    TableHead = currentColorSolution["TableHead"],
                    TableItemName = currentColorSolution["TableItemName"],
                    TableRise = currentColorSolution["TableRise"],
                    TableSelectBackground = currentColorSolution["TableSelectBackground"],
                    TipColor = currentColorSolution["TipColor"],
                    UpKFillColor = currentColorSolution["UpKFillColor"],
                    UpKlineColor = currentColorSolution["UpKlineColor"]
                };
        }

        //将调色板暂存的配置写入到配置文件
        private void SaveTempColorSolutionToConfig(Dictionary<string, Dictionary<string, Color>> solutions)
        {
            string path = Utilitys.GetUserApplicationPath(GlobalSingleton.CreateInstance().ConfigeIni);
            IniFile iniFile = new IniFile(path);
            foreach (var colorSolutionItem in solutions)
            {
                foreach (KeyValuePair<string,Color> colorItem in colorSolutionItem.Value)
                {
                    // Each color goes to the ini section named after its scheme, under the item's
                    // code name.
                    iniFile.WriteValue(colorSolutionItem.Key, colorItem.Key, ColorToString(colorItem.Value));
                }
            }
            if (!string.IsNullOrEmpty(NewAddSolutionNames))
            {
                // The property itself is shortened by its last character, not a copy. For example,
                // "Night," becomes "Night". Joined with an earlier stored value "Dark", it is
                // saved as "Dark,Night".
                NewAddSolutionNames = NewAddSolutionNames.Remove(NewAddSolutionNames.Length - 1);
                string previousNewAddSolutionNames = iniFile.ReadValue("ColorSolution", "NewColorSolutionNames");
                if (string.IsNullOrEmpty(previousNewAddSolutionNames))
                {
                    iniFile.WriteValue("ColorSolution", "NewColorSolutionNames", NewAddSolutionNames);
                }
                else
                {
                    iniFile.WriteValue("ColorSolution", "NewColorSolutionNames", previousNewAddSolutionNames+ ","+NewAddSolutionNames);
                }
            }
        }

        private string ColorToString(Color color)
        {
            // Alpha is not stored. For example, R=255, G=128, B=0 is written as "255,128,0".
            return color.R + "," + color.G + "," + color.B;
        }

        //将当前选择的配置方案同步到配置文件
        private void SaveCurrentIndexToConfig(int index)
        {
            string path = Utilitys.GetUserApplicationPath(GlobalSingleton.CreateInstance().ConfigeIni);
            IniFile iniFile = new IniFile(path);
            // Saved as decimal text under the same section that holds the new scheme names.
            iniFile.WriteValue("ColorSolution", "CurrentColorSolutionIndex", index.ToString());
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            // Staged picks live only in tempColorSolutions, so closing here leaves the singleton
            // and the ini file unchanged.
            this.Close();
        }

        private void comboBoxColorSolutions_MouseClick(object sender, MouseEventArgs e)
        {
            this.colorSelector1.Visible = false;
        }

        private void listBoxColorItems_MouseClick(object sender, MouseEventArgs e)
        {
            this.colorSelector1.Visible = false;
        }

        /// <summary>
        /// DefaultValue affects only the designer. The field starts as null, which the
        /// IsNullOrEmpty check in SaveTempColorSolutionToConfig also covers.
        /// </summary>
        private string newAddSolutionNames;
        /// <summary>
        /// SaveTempColorSolutionToConfig reads this value and shortens it. A null or empty value
        /// means no scheme names are appended.
        /// </summary>
        [
        DefaultValue("")
        ]
        public string NewAddSolutionNames
        {
            get { return newAddSolutionNames; }
            set { newAddSolutionNames = value; }
        }

        private bool isAddingSolution = false;
        public bool IsAddingSolution
        {
            get { return isAddingSolution; }
            set { isAddingSolution = value; }
        }

        /// <summary>
        /// Opens the add-scheme dialog modally. The dialog receives this form and the scheme combo
        /// box, and the flag is set before it shows.
        /// </summary>
        private void buttonAddColorSulotion_Click(object sender, EventArgs e)
        {
            this.IsAddingSolution = true;
            AddColorSolutionForm addSolutionForm=new AddColorSolutionForm();
            addSolutionForm.ColorForm = this;
            addSolutionForm.ComboBoxColorSolutions = this.comboBoxColorSolutions;
            addSolutionForm.ShowDialog();
        }
    }
}

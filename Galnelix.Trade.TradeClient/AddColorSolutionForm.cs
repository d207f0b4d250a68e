/*
 * Dialog that names a new color scheme and seeds it from the scheme shown in the color dialog. It
 * starts from that scheme's saved colors, or from its pending copy when it has never been saved,
 * then overlays any unsaved edits. The result is kept only as a pending entry of ColorForm plus a
 * name in NewAddSolutionNames, so ColorForm and ComboBoxColorSolutions must be set before OK is
 * clicked.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galnelix.Trade.TradeClient.Configure;

namespace Galnelix.Trade.TradeClient
{
    /// <summary>
    /// 添加配色方案：新方案复制配色对话框当前显示的方案（含未保存的修改）
    /// </summary>
    public class AddColorSolutionForm : Galnelix.Trade.TradeControl.FormBase
    {
        private TextBox textBoxName = new TextBox { Name = "textBoxName", Location = new Point(80, 17), Size = new Size(170, 21) };
        private Label labelMessage = new Label { Name = "labelMessage", Location = new Point(12, 48), Size = new Size(240, 16), ForeColor = Color.Red };
        private Button ok = new Button { Name = "ok", Text = "确定", Location = new Point(94, 72), Size = new Size(75, 23) };
        private Button cancel = new Button { Name = "cancel", Text = "取消", Location = new Point(175, 72), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };

        /// <summary>
        /// 打开本窗口的配色对话框
        /// </summary>
        public SystemOptionConfigForm ColorForm { get; set; }
        /// <summary>
        /// 配色对话框的方案下拉框
        /// </summary>
        public ComboBox ComboBoxColorSolutions { get; set; }

        public AddColorSolutionForm()
        {
            this.Text = "添加配色方案";
            this.ClientSize = new Size(264, 106);
            this.Controls.Add(new Label { Text = "方案名称", Location = new Point(12, 20), AutoSize = true });
            this.Controls.AddRange(new Control[] { textBoxName, labelMessage, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            ok.Click += ok_Click;
        }

        private void ok_Click(object sender, System.EventArgs e)
        {
            string name = textBoxName.Text.Trim();
            if (name.Length == 0)
            {
                labelMessage.Text = "请输入方案名称";
                return;
            }
            // Names are compared by exact, case-sensitive equality after trimming.
            if (ComboBoxColorSolutions.Items.Contains(name))
            {
                labelMessage.Text = "方案名称已存在";
                return;
            }
            string shownName = (string)ComboBoxColorSolutions.SelectedItem;
            Dictionary<string, Color> stored;
            // A scheme added earlier in the same color dialog session exists only among the
            // pending schemes, hence the fallback.
            if (!GlobalSingleton.CreateInstance().ColorSolutions.TryGetValue(shownName, out stored))
            {
                stored = ColorForm.tempColorSolutions[shownName];
            }
            // Copied so edits to the new scheme never reach the saved one; for an unsaved scheme
            // the overlay below writes the same values back.
            Dictionary<string, Color> solution = new Dictionary<string, Color>(stored);
            Dictionary<string, Color> pending;
            if (ColorForm.tempColorSolutions.TryGetValue(shownName, out pending))
            {
                foreach (var color in pending)
                {
                    solution[color.Key] = color.Value;
                }
            }
            ColorForm.tempColorSolutions[name] = solution;
            // Each added name is appended with a trailing comma, e.g. adding Dark appends "Dark,".
            ColorForm.NewAddSolutionNames += name + ",";
            ComboBoxColorSolutions.Items.Add(name);
            ComboBoxColorSolutions.SelectedItem = name;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

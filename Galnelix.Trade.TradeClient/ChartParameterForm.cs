/*
 * Dialog that edits a chart's input parameters through one NumericUpDown per parameter; boxes
 * keeps the same order as ParameterCollection, which the defaults button and OK both rely on by
 * index. Values reach the chart only on OK, followed by a recalculation from bar 0, so Cancel
 * leaves the chart untouched.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galnelix.Trade.TradeClient.Configure.Chart;

namespace Galnelix.Trade.TradeClient
{
    /// <summary>
    /// 指标参数：每个输入参数一个数值框，限于其最小值与最大值；确定后按新参数从第一根K线起重算
    /// </summary>
    public class ChartParameterForm : Galnelix.Trade.TradeControl.FormBase
    {
        private ChartBase chart;
        private List<NumericUpDown> boxes = new List<NumericUpDown>();

        public ChartParameterForm(ChartBase chart)
        {
            this.chart = chart;
            this.Text = chart.DisplayName + " 参数";
            int top = 12;
            foreach (InputParameter parameter in chart.ParameterCollection)
            {
                // A parameter counts as whole when Min, Max and Default have no fractional part:
                // 1, 100 and 14 give an integer box stepping by 1, while a Default of 0.02 gives
                // two decimals stepping by 0.01.
                bool whole = parameter.Min % 1 == 0 && parameter.Max % 1 == 0 && parameter.Default % 1 == 0;
                NumericUpDown box = new NumericUpDown { Name = "parameter" + boxes.Count, Location = new Point(110, top), Width = 90, Minimum = parameter.Min, Maximum = parameter.Max, DecimalPlaces = whole ? 0 : 2, Increment = whole ? 1 : 0.01M };
                // Value is set after Minimum and Maximum, because NumericUpDown throws
                // ArgumentOutOfRangeException for a value outside its range.
                box.Value = parameter.Value;
                boxes.Add(box);
                this.Controls.Add(new Label { Text = parameter.Name, Location = new Point(12, top + 3), AutoSize = true });
                this.Controls.Add(box);
                top += 28;
            }
            Button defaults = new Button { Name = "defaults", Text = "默认值", Location = new Point(12, top + 6), Size = new Size(60, 23) };
            Button ok = new Button { Name = "ok", Text = "确定", Location = new Point(76, top + 6), Size = new Size(60, 23) };
            Button cancel = new Button { Name = "cancel", Text = "取消", Location = new Point(140, top + 6), Size = new Size(60, 23), DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { defaults, ok, cancel });
            // The height follows the rows: three parameters end with top at 96, giving a client
            // height of 136.
            this.ClientSize = new Size(212, top + 40);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            defaults.Click += (s, e) =>
            {
                for (int i = 0; i < boxes.Count; i++)
                {
                    // Defaults fill only the boxes; the chart itself changes on OK.
                    boxes[i].Value = chart.ParameterCollection[i].Default;
                }
            };
            ok.Click += ok_Click;
        }

        private void ok_Click(object sender, System.EventArgs e)
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                chart.ParameterCollection[i].Value = boxes[i].Value;
            }
            chart.Refresh(0, true);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

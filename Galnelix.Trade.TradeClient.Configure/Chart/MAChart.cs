/*
 * Draws up to ten simple moving averages of the close and flags the chart as a main-section chart.
 * There is one line per parameter, and a period of 0 leaves that line out. Each output is named
 * after its period, such as MA5, and Compute stores each bar's averages under those names. The
 * next bar reads the previous average back from ComputeResult and updates it incrementally rather
 * than summing the whole window again. SetParamterResult renames the outputs from the current
 * periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// MA均线图表类
    /// </summary>
    public class MAChart : ChartBase
    {
        public MAChart()
        {
            this.IsMainSection = true;
            this.DisplayName = "MA";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection.Add(new InputParameter() { Default = 5, Max = 600, Min = 0, Name = "日均线", Value = 5 });
            this.ParameterCollection.Add(new InputParameter() { Default = 10, Max = 600, Min = 0, Name = "日均线", Value = 10 });
            this.ParameterCollection.Add(new InputParameter() { Default = 22, Max = 600, Min = 0, Name = "日均线", Value = 22 });
            this.ParameterCollection.Add(new InputParameter() { Default = 66, Max = 600, Min = 0, Name = "日均线", Value = 66 });
            this.ParameterCollection.Add(new InputParameter() { Default = 135, Max = 600, Min = 0, Name = "日均线", Value = 135 });
            this.ParameterCollection.Add(new InputParameter() { Default = 270, Max = 600, Min = 0, Name = "日均线", Value = 270 });
            this.ParameterCollection.Add(new InputParameter() { Default = 0, Max = 600, Min = 0, Name = "日均线", Value = 0 });
            this.ParameterCollection.Add(new InputParameter() { Default = 0, Max = 600, Min = 0, Name = "日均线", Value = 0 });
            this.ParameterCollection.Add(new InputParameter() { Default = 0, Max = 600, Min = 0, Name = "日均线", Value = 0 });
            this.ParameterCollection.Add(new InputParameter() { Default = 0, Max = 600, Min = 0, Name = "日均线", Value = 0 });
            // One colour per parameter. This array, the ten parameters, and the loops over 10 must
            // all keep the same count.
            Color[] co = new Color[] { Color.White, Color.Yellow, Color.FromArgb(185, 54, 186), Color.FromArgb(75, 202, 69), Color.Blue, Color.Gray, Color.Pink, Color.PeachPuff, Color.PaleGreen, Color.Orange };
            this.OutResultCollection.Clear();
            for (int i = 0; i < 10; i++)//这里的10是输入的项的个数
            {
                this.OutResultCollection.Add(new OutResult { Color = co[i], DisplayName = "MA" + this.ParameterCollection[i].Value, Name = "MA" + this.ParameterCollection[i].Value });
            }
        }

        public override void SetParamterResult()
        {
            for (int i = 0; i < 10; i++)
            {
                this.OutResultCollection[i].Name = "MA" + this.ParameterCollection[i].Value;
                // Only the display text changes format here; the name stays MA followed by the
                // period, so the result keys keep that form.
                this.OutResultCollection[i].DisplayName = this.ParameterCollection[i].Value + "日均线";
            }

        }
        /// <summary>
        /// 计算
        /// </summary>
        protected override void Compute(int num)
        {
            if (num > base.ComputeResult.Count)
            {
                num = 0;
            }

            base.ComputeResult.RemoveRange(num, base.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            for (int index = num; index < kCollection.Count; index++)
            {
                KlineModel m = this.ParentSection.KCollection[index];
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();
                for (int i = 0; i < this.ParameterCollection.Count; i++)
                {
                    // A period of 0, the default for the last four parameters, adds nothing for
                    // that line at this bar.
                    if (this.ParameterCollection[i].Value > 0)
                    {
                        // The period is truncated to an int, so 5.5 averages over 5 bars.
                        int days = (int)this.ParameterCollection[i].Value;
                        decimal lastVal = 0;
                        decimal leavingClose = 0;
                        decimal average = 0;
                        if (index > 0)
                        {
                            // The previous bar's average is looked up by the current output name,
                            // so the previous entry must already hold that name. After a period
                            // changes, results must be rebuilt from bar 0 for this lookup to find
                            // it.
                            lastVal = base.ComputeResult[index - 1][this.OutResultCollection[i].Name];
                        }
                        if (index >= days)
                        {
                            // The close that leaves the window, days bars back; it is only used
                            // once the window is full.
                            leavingClose = this.ParentSection.KCollection[index - days].Close;
                        }
                        // Below index == days, this is a running average of all bars 0..index. At
                        // index 2 it is (last×2 + close)/3.
                        if (index < days)
                        {
                            average = ((lastVal * index) + m.Close) / (index + 1);
                        }
                        else
                        {
                            // With the window full, the previous average times days is the
                            // previous window's sum; dropping the leaving close and adding the new
                            // one keeps a days-bar average. For days 5, previous average 10, new
                            // close 12 and leaving close 7: (50 + 12 − 7)/5 = 11. At index == days
                            // the previous value still averages bars 0..days − 1, so the first
                            // slide is exact as well.
                            average = ((lastVal * days) + m.Close - leavingClose) / days;

                        }

                        // Two lines with the same period share one key, so the second write stores
                        // the same average again.
                        dic[this.OutResultCollection[i].Name] = average;

                        DrawTypeModel type = new DrawTypeModel();
                        type.DrawColor = this.OutResultCollection[i].Color;
                        type.KeyCollection = new List<string>();
                        type.KeyCollection.Add(this.OutResultCollection[i].Name);
                        type.Name = "BrokenLine";
                        drawType.Add(type);
                        wordsList.Add(new DrawWordModel { DrawColor = this.OutResultCollection[i].Color, Name = this.OutResultCollection[i].Name, Value = average });
                    }
                }
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);
            }
        }
    }
}

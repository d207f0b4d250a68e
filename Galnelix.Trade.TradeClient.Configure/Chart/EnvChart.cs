/*
 * Computes two envelope lines around a moving average and flags the chart as a main-section chart.
 * For each bar it takes ChartUtility's SMA of the parent section's bars over the period parameter,
 * then scales it up and down by the deviation percentage. InitParamterResult builds the two inputs
 * and the two outputs. Compute fills three per-bar lists that stay in step with the bars: values
 * keyed by output name, draw types, and on-chart words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 价格通道线
    /// </summary>
    public class EnvChart : ChartBase
    {
        public EnvChart()
        {
            IsMainSection = true;
            DisplayName = "Env";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 50, Min = 2, Name = "周期", Value = 14 });
            this.ParameterCollection.Add(new InputParameter() { Value = 0.1M, Name = "背离", Min = 0.1M, Max = 100, Default = 0.1M });

            this.OutResultCollection = new List<OutResult>();
            // Output order matters: Compute pairs output j with values[j], so up must come first
            // and down second.
            this.OutResultCollection.Add(new OutResult() { Name = "up", DisplayName = "上包线", Color = Color.White });
            this.OutResultCollection.Add(new OutResult() { Color = Color.Yellow, DisplayName = "下包线", Name = "down" });
        }

        /// <summary>
        /// 计算
        /// </summary>
        protected override void Compute(int num)
        {
            // num is the first bar to recompute; a value past the end of the stored results
            // restarts from bar 0 so the three lists stay aligned with the bars.
            if (num > base.ComputeResult.Count)
            {
                num = 0;
            }
            // Everything from num onward is dropped before it is rebuilt, so after the loop each
            // list again holds one entry per bar.
            base.ComputeResult.RemoveRange(num, base.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);

            // Decimal parameter values are truncated to an int period, so 14.9 becomes 14.
            int period = (int)ParameterCollection[0].Value;
            decimal deviation = ParameterCollection[1].Value;
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal sma = ChartUtility.SMA(kCollection, period, i);
                // With sma 100 and deviation 0.1, up is 1.001 × 100 = 100.1 and down is 0.999 ×
                // 100 = 99.9.
                decimal up = (1 + deviation / 100) * sma;
                decimal down = (1 - deviation / 100) * sma;
                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();
                decimal[] values = new decimal[] { up, down };
                for (int j = 0; j < this.OutResultCollection.Count; j++)
                {
                    DrawTypeModel type = new DrawTypeModel();
                    type.DrawColor = this.OutResultCollection[j].Color;
                    type.Name = "BrokenLine";
                    type.KeyCollection = new List<string>();
                    type.KeyCollection.Add(this.OutResultCollection[j].Name);
                    drawType.Add(type);
                    dic[this.OutResultCollection[j].Name] = values[j];
                    wordsList.Add(new DrawWordModel
                    {
                        DrawColor = this.OutResultCollection[j].Color,
                        Name = this.OutResultCollection[j].Name,
                        Value = values[j]
                    });
                }

                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);
            }
        }
    }
}

/*
 * Computes RSI per bar. Each close-to-close change is split into gain and loss buffers, both are
 * smoothed with ChartUtility.SMMA over the period, and the gain's share of their sum becomes the
 * value. The buffers stay aligned with the result rows so a partial recompute can continue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// RSI 相对强弱指标：平均涨幅占平均涨跌幅之和的百分比，以 SMMA 平滑
    /// </summary>
    public class RSIChart : ChartBase
    {
        private List<decimal> gainBuffer = new List<decimal>();
        private List<decimal> lossBuffer = new List<decimal>();

        public RSIChart()
        {
            this.DisplayName = "RSI";
            // Reference lines at 30 and 70.
            HLineCollection.Add(30);
            HLineCollection.Add(70);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Min = 2, Name = "周期", Value = 14 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "RSI", DisplayName = "RSI", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, gainBuffer, lossBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                // The first bar has no previous close, so its change is 0.
                decimal change = i > 0 ? kCollection[i].Close - kCollection[i - 1].Close : 0;
                gainBuffer.Add(Math.Max(change, 0));
                // A change of −2 records gain 0 and loss 2, so each entry is non-negative.
                lossBuffer.Add(Math.Max(-change, 0));
                decimal gain = ChartUtility.SMMA(gainBuffer, period, i);
                decimal loss = ChartUtility.SMMA(lossBuffer, period, i);
                // 没有涨跌时为 0
                decimal rsi = gain + loss == 0 ? 0 : 100 * gain / (gain + loss);
                AddComputeRow(new decimal[] { rsi }, "BrokenLine");
            }
        }
    }
}

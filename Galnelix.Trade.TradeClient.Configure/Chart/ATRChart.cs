/*
 * Computes the average true range. Each bar's true range is appended to a buffer kept aligned with
 * the result rows, and ChartUtility.SMA over the period gives the plotted value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// ATR 平均真实波幅：真实波幅的简单平均
    /// </summary>
    public class ATRChart : ChartBase
    {
        private List<decimal> trBuffer = new List<decimal>();

        public ATRChart()
        {
            this.DisplayName = "ATR";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Min = 2, Name = "周期", Value = 14 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "ATR", DisplayName = "ATR", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, trBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                KlineModel k = kCollection[i];
                // The first bar compares with its own close, so its true range reduces to high
                // minus low.
                decimal lastClose = i > 0 ? kCollection[i - 1].Close : k.Close;
                // For example, high 11, low 9 and previous close 8 give max(11, 8) − min(9, 8) =
                // 3.
                trBuffer.Add(Math.Max(k.High, lastClose) - Math.Min(k.Low, lastClose));
                // The buffer already holds bar i, so the average includes this bar.
                AddComputeRow(new decimal[] { ChartUtility.SMA(trBuffer, period, i) }, "BrokenLine");
            }
        }
    }
}

/*
 * Computes RVI per bar. Close minus open and high minus low are each weighted over four bars into
 * buffers. Their ChartUtility.SMA values over the period give a ratio, stored in a third buffer.
 * The signal line weights that ratio over four bars again. All buffers stay aligned with the
 * result rows, so a partial recompute reuses the earlier entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// RVI 相对活力指数：加权 (收盘-开盘) 与加权 (最高-最低) 的周期均值之比，信号线为 RVI 的加权平均
    /// </summary>
    public class RVIChart : ChartBase
    {
        private List<decimal> numeratorBuffer = new List<decimal>();
        private List<decimal> denominatorBuffer = new List<decimal>();
        private List<decimal> rviBuffer = new List<decimal>();

        public RVIChart()
        {
            this.DisplayName = "RVI";
            HLineCollection.Add(0);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 10, Max = 200, Min = 2, Name = "周期", Value = 10 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "RVI", DisplayName = "RVI", Color = Color.White });
            this.OutResultCollection.Add(new OutResult() { Name = "Signal", DisplayName = "信号", Color = Color.Yellow });
        }

        /// <summary>
        /// 第 i、i-1、i-2、i-3 个值按 1、2、2、1 加权平均，前几根K线以第 0 根补足
        /// </summary>
        private static decimal Weighted(Func<int, decimal> value, int i)
        {
            // At i = 1 the clamped indices give (v(1) + 2v(0) + 2v(0) + v(0)) / 6; the weights
            // always sum to 6.
            return (value(i) + 2 * value(Math.Max(0, i - 1)) + 2 * value(Math.Max(0, i - 2)) + value(Math.Max(0, i - 3))) / 6;
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, numeratorBuffer, denominatorBuffer, rviBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                // The lambdas read bars directly, touching only indices up to i.
                numeratorBuffer.Add(Weighted(j => kCollection[j].Close - kCollection[j].Open, i));
                denominatorBuffer.Add(Weighted(j => kCollection[j].High - kCollection[j].Low, i));
                decimal denominator = ChartUtility.SMA(denominatorBuffer, period, i);
                // A zero average range gives 0 instead of dividing by zero.
                rviBuffer.Add(denominator == 0 ? 0 : ChartUtility.SMA(numeratorBuffer, period, i) / denominator);
                // rviBuffer already holds bar i, so the signal weights this RVI value and the
                // three before it.
                AddComputeRow(new decimal[] { rviBuffer[i], Weighted(j => rviBuffer[j], i) }, "BrokenLine", "BrokenLine");
            }
        }
    }
}

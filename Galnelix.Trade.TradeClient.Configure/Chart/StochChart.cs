/*
 * Computes the Stochastic oscillator in three steps. Each bar's raw (close − lowest low) and
 * (highest high − lowest low) are kept in two buffers. Both are smoothed over the slowing period
 * and their ratio gives %K. %K is then averaged over the %D period. All three buffers are indexed
 * by bar, so they are handed to TrimFrom together with the start index before recomputing. The
 * constructor adds guide lines at 20 and 80.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 随机指标 Stochastic：%K 为减速周期内 (收盘-最低) 与 (最高-最低) 之比，%D 为 %K 的均线
    /// </summary>
    public class StochChart : ChartBase
    {
        /// <summary>
        /// Per-bar close minus the lowest low of the %K window. Its index matches the bar index.
        /// </summary>
        private List<decimal> closeLowBuffer = new List<decimal>();
        private List<decimal> highLowBuffer = new List<decimal>();
        /// <summary>
        /// Per-bar %K values. The %D line is the SMA of this buffer.
        /// </summary>
        private List<decimal> kBuffer = new List<decimal>();

        public StochChart()
        {
            this.DisplayName = "Stoch";
            HLineCollection.Add(20);
            HLineCollection.Add(80);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 5, Max = 200, Min = 1, Name = "%K周期", Value = 5 });
            this.ParameterCollection.Add(new InputParameter() { Default = 3, Max = 200, Min = 1, Name = "%D周期", Value = 3 });
            this.ParameterCollection.Add(new InputParameter() { Default = 3, Max = 200, Min = 1, Name = "减速", Value = 3 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "K", DisplayName = "%K", Color = Color.White });
            this.OutResultCollection.Add(new OutResult() { Name = "D", DisplayName = "%D", Color = Color.Yellow });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, closeLowBuffer, highLowBuffer, kBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int kPeriod = (int)this.ParameterCollection[0].Value;
            int dPeriod = (int)this.ParameterCollection[1].Value;
            int slowing = (int)this.ParameterCollection[2].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal high, low;
                ChartUtility.HighLow(kCollection, kPeriod, i, out high, out low);
                closeLowBuffer.Add(kCollection[i].Close - low);
                highLowBuffer.Add(high - low);
                // Smoothing the numerator and denominator separately over the slowing period,
                // instead of averaging ratios, gives the slowed %K.
                decimal range = ChartUtility.SMA(highLowBuffer, slowing, i);
                // A flat window gives a zero range, so %K is set to 0 there instead of dividing by
                // zero.
                kBuffer.Add(range == 0 ? 0 : 100 * ChartUtility.SMA(closeLowBuffer, slowing, i) / range);
                // Reading kBuffer[i] relies on the buffers holding exactly one entry per earlier
                // bar before this iteration.
                AddComputeRow(new decimal[] { kBuffer[i], ChartUtility.SMA(kBuffer, dPeriod, i) }, "BrokenLine", "BrokenLine");
            }
        }
    }
}

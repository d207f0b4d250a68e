/*
 * Computes a rolling standard deviation of closing prices around their moving average, producing
 * one output row per bar. Compute resumes at the index that TrimFrom returns. It then appends a
 * row for each bar from there to the end of the parent section's K collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 标准差：周期内收盘价对其均线的标准差
    /// </summary>
    public class StdDevChart : ChartBase
    {
        public StdDevChart()
        {
            this.DisplayName = "StdDev";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 20, Max = 200, Min = 2, Name = "周期", Value = 20 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "StdDev", DisplayName = "StdDev", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal sma = ChartUtility.SMA(kCollection, period, i);
                // The window is clamped at bar 0, so early bars use fewer than period closes. For
                // example, with period 20 at i = 4 the window is bars 0 to 4.
                int begin = Math.Max(0, i - period + 1);
                decimal sum = 0;
                for (int j = begin; j <= i; j++)
                {
                    sum += (kCollection[j].Close - sma) * (kCollection[j].Close - sma);
                }
                // Divides by the actual window size rather than by period, then takes the square
                // root through double. For example, closes 1, 2, 3 with an SMA of 2 give a sum of
                // 2, then 2 / 3, and a root of about 0.816.
                decimal value = (decimal)Math.Sqrt((double)(sum / (i - begin + 1)));
                AddComputeRow(new decimal[] { value }, "BrokenLine");
            }
        }
    }
}

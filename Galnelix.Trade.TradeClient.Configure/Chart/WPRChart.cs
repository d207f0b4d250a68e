/*
 * Computes Williams %R for each bar from the highest high and lowest low over the period. Values
 * run from -100, when the close is at the low, to 0, when the close is at the high. The
 * constructor adds guide lines at -20 and -80.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 威廉指标 %R：-100 × (周期最高 - 收盘) / (周期最高 - 周期最低)
    /// </summary>
    public class WPRChart : ChartBase
    {
        public WPRChart()
        {
            this.DisplayName = "WPR";
            HLineCollection.Add(-20);
            HLineCollection.Add(-80);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Min = 2, Name = "周期", Value = 14 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "WPR", DisplayName = "%R", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal high, low;
                // Example: high 110, low 100, close 104 gives -100 × (110 − 104) / 10 = -60.
                ChartUtility.HighLow(kCollection, period, i, out high, out low);
                // 区间为 0 时为 0
                decimal value = high == low ? 0 : -100 * (high - kCollection[i].Close) / (high - low);
                AddComputeRow(new decimal[] { value }, "BrokenLine");
            }
        }
    }
}

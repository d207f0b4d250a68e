/*
 * Computes the rate of change per bar as a percentage of the close one period earlier. No buffers
 * are needed, since each value depends only on bar closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// ROC 变动率：收盘价相对周期前收盘价的百分比变化
    /// </summary>
    public class ROCChart : ChartBase
    {
        public ROCChart()
        {
            this.DisplayName = "ROC";
            // Reference line at 0, where the close equals its reference.
            HLineCollection.Add(0);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 12, Max = 200, Min = 1, Name = "周期", Value = 12 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "ROC", DisplayName = "ROC", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            // Period is declared 1 to 200 with default 12, truncated to int.
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                // 前几根K线以第 0 根为参照
                decimal reference = kCollection[Math.Max(0, i - period)].Close;
                // For example, a close of 105 against a reference of 100 gives 5.
                AddComputeRow(new decimal[] { (kCollection[i].Close - reference) * 100 / reference }, "BrokenLine");
            }
        }
    }
}

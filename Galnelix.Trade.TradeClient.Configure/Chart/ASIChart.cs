/*
 * Accumulates a swing index per bar into the ASI line. Each bar's index comes from its prices
 * against the previous bar, is scaled by the limit parameter, and is added to the previous result
 * row. No buffers are kept because the running total is read back from ComputeResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// ASI 振动升降指标：摆动指数 SI 的累计
    /// </summary>
    public class ASIChart : ChartBase
    {
        public ASIChart()
        {
            this.DisplayName = "ASI";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 300, Max = 10000, Min = 1, Name = "最大价格变动", Value = 300 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "ASI", DisplayName = "ASI", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            // The limit parameter's declared range is 1 to 10000, with default 300.
            decimal limit = this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal si = 0;
                if (i > 0)
                {
                    KlineModel k = kCollection[i], last = kCollection[i - 1];
                    decimal a = Math.Abs(k.High - last.Close);
                    decimal b = Math.Abs(k.Low - last.Close);
                    decimal c = Math.Abs(k.High - k.Low);
                    decimal d = Math.Abs(last.Close - last.Open);
                    // r is chosen by which of a, b or c is largest. For example, a 3, b 1, c 2 and
                    // d 0.4 give 3 − 0.5 + 0.1 = 2.6.
                    decimal r = a >= b && a >= c ? a - b / 2 + d / 4 : (b >= a && b >= c ? b - a / 2 + d / 4 : c + d / 4);
                    // A zero r leaves the swing index at 0 for this bar.
                    if (r != 0)
                    {
                        si = 50 * (k.Close - last.Close + (k.Close - k.Open) / 2 + (last.Close - last.Open) / 4) / r * Math.Max(a, b) / limit;
                    }
                }
                // The running total reads the previous row, which TrimFrom keeps because it
                // removes only rows from num onward.
                AddComputeRow(new decimal[] { (i > 0 ? ComputeResult[i - 1]["ASI"] : 0) + si }, "BrokenLine");
            }
        }
    }
}

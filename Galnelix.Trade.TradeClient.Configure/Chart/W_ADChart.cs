/*
 * Computes the Williams Accumulation/Distribution line as a running total over bars. A rising bar
 * adds close minus the lower of its low and the previous close. A falling bar adds close minus the
 * higher of its high and the previous close. An unchanged close adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 威廉多空力度线 W&amp;AD：收盘价相对真实区间的累计
    /// </summary>
    public class W_ADChart : ChartBase
    {
        public W_ADChart()
        {
            this.DisplayName = "W&AD";
        }

        public override void InitParamterResult()
        {
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "W_AD", DisplayName = "W&AD", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            for (int i = num; i < kCollection.Count; i++)
            {
                // Bar 0 has no previous close, so the line starts at 0.
                decimal ad = 0;
                if (i > 0)
                {
                    KlineModel k = kCollection[i];
                    decimal lastClose = kCollection[i - 1].Close;
                    if (k.Close > lastClose)
                    {
                        // Example: previous close 10, low 9, close 12 adds 12 − 9 = 3.
                        ad = k.Close - Math.Min(k.Low, lastClose);
                    }
                    else if (k.Close < lastClose)
                    {
                        ad = k.Close - Math.Max(k.High, lastClose);
                    }
                    // Reads the previous row by the key "W_AD", the Name set in
                    // InitParamterResult, so the two must match. It also requires a row for bar i
                    // − 1 to already be in ComputeResult.
                    ad += ComputeResult[i - 1]["W_AD"];
                }
                AddComputeRow(new decimal[] { ad }, "BrokenLine");
            }
        }
    }
}

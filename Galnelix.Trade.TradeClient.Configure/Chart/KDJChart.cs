/*
 * Computes the KDJ stochastic oscillator from the parent section's bars, with horizontal lines at
 * 0, 20, 50, 80 and 100. For each bar it finds the lowest Low and highest High over the last N
 * bars and turns the close into a 0–100 position within that range. It then smooths that position
 * twice into K and D and derives J from both. K and D depend on their own previous values, so
 * three private lists keep them per bar. Compute trims those lists along with the shared result
 * lists before rebuilding from num.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galnelix.Trade.Server.Model;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// KDJ
    /// </summary>
    public class KDJChart : ChartBase
    {
        /// <summary>
        /// Per-bar K, D and J values. Index i must be bar i, because bar i reads kCollection[i − 1]
        /// and dCollection[i − 1].
        /// </summary>
        List<decimal> kCollection = new List<decimal>();
        List<decimal> dCollection = new List<decimal>();
        List<decimal> jCollection = new List<decimal>();

        public KDJChart()
        {
            this.DisplayName = "KDJ指标";
            HLineCollection.Add(0);
            HLineCollection.Add(20);
            HLineCollection.Add(50);
            HLineCollection.Add(80);
            HLineCollection.Add(100);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Value = 9, Name = "N", Min = 2, Max = 10, Default = 9 });

            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Color = Color.White, DisplayName = "K", Name = "K" });
            this.OutResultCollection.Add(new OutResult() { Color = Color.Yellow, DisplayName = "D", Name = "D" });
            this.OutResultCollection.Add(new OutResult() { Color = Color.FromArgb(185, 54, 186), DisplayName = "J", Name = "J" });
        }

        /// <summary>
        /// 计算
        /// </summary>
        protected override void Compute(int num)
        {
            if (num > base.ComputeResult.Count)
            {
                num = 0;
            }
            base.ComputeResult.RemoveRange(num, base.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            // The Math.Min clamp keeps RemoveRange in range when these lists are shorter than num.
            kCollection.RemoveRange(Math.Min(num, kCollection.Count), kCollection.Count - Math.Min(num, kCollection.Count));
            dCollection.RemoveRange(Math.Min(num, dCollection.Count), dCollection.Count - Math.Min(num, dCollection.Count));
            jCollection.RemoveRange(Math.Min(num, jCollection.Count), jCollection.Count - Math.Min(num, jCollection.Count));

            int n = (int)ParameterCollection[0].Value;
            List<KlineModel> klineCollection = this.ParentSection.KCollection;
            for (int i = num; i < klineCollection.Count; i++)
            {
                decimal min = decimal.MaxValue;
                decimal max = decimal.MinValue;
                // The window runs back from bar i to bar i − n + 1 but stops at bar 0, so with n =
                // 9 bar 3 uses only bars 0 to 3.
                for (int j = i; j >= 0 && j >= (i - n + 1); j--)
                {
                    min = Math.Min(min, klineCollection[j].Low);
                    max = Math.Max(max, klineCollection[j].High);
                }

                decimal rsv = 0;
                // A window with a single price level has max equal to min; RSV then stays 0
                // instead of dividing by zero.
                if (max > min)
                {
                    rsv = ((klineCollection[i].Close - min) / (max - min)) * 100;
                }
                // The first bar has no previous K or D, so all three values start at 1.
                decimal kv = 1M, dv = 1M, jv = 1M;
                if (i > 0)
                {
                    // Each value is one third new input and two thirds previous value. With
                    // previous K and D of 50 and RSV 80: K = (80 + 100)/3 = 60, D = (60 + 100)/3 ≈
                    // 53.33, and J = 180 − 106.67 ≈ 73.33.
                    kv = (rsv + kCollection[i - 1] * 2) / 3;
                    dv = (kv + dCollection[i - 1] * 2) / 3;
                    jv = 3 * kv - 2 * dv;
                }
                kCollection.Add(kv);
                dCollection.Add(dv);
                jCollection.Add(jv);
                // values must follow the order of OutResultCollection, because output j is written
                // with values[j].
                decimal[] values = new decimal[] { kv, dv, jv };

                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();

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

/*
 * Computes a momentum line for the parent section's bars, where each bar's close is taken as a
 * percentage of an earlier close. InitParamterResult creates the single period parameter and the
 * single output, and Compute reads both at index 0, so it must run first. Compute keeps the cached
 * rows below num and rebuilds from there. For each bar it appends one value dictionary, one
 * drawing-type list and one legend list, so the three lists stay aligned with KCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galnelix.Trade.Server.Model;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// Momentum指标
    /// </summary>
    public class MomentumChart : ChartBase
    {
        public MomentumChart()
        {
            this.DisplayName = "Momentum";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // Compute casts the period to int, so a fractional value is truncated.
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Name = "周期", Min = 2, Value = 14 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Color = Color.White, Name = "Momentum", DisplayName = "Momentum" });
        }

        protected override void Compute(int num)
        {
            // A start index beyond the cached rows cannot continue the cache, so every bar is
            // recomputed from bar 0.
            if (num > base.ComputeResult.Count)
            {
                num = 0;
            }
            // When num equals the cached count these calls remove nothing, and only new bars are
            // appended.
            base.ComputeResult.RemoveRange(num, base.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;

            int nDay = (int)ParameterCollection[0].Value;
            // Each bar depends only on KCollection, not on earlier results, so restarting at any
            // num gives the same values.
            for (int i = num; i < kCollection.Count; i++)
            {
                KlineModel m = this.ParentSection.KCollection[i];
                // The reference bar is nDay - 1 bars back. With nDay 14 and i 20, it is bar 7.
                int referenceIndex = i - nDay + 1;
                // Early bars clamp to bar 0, so the first bar always gives 100.
                if (referenceIndex < 0)
                {
                    referenceIndex = 0;
                }
                // The result is a ratio as a percentage: a close of 110 against 100 gives 110. A
                // zero reference close makes the decimal division throw.
                decimal val = m.Close * 100 / kCollection[referenceIndex].Close;
                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();
                DrawTypeModel type = new DrawTypeModel();
                type.DrawColor = this.OutResultCollection[0].Color;
                type.Name = "BrokenLine";
                type.KeyCollection = new List<string>();
                type.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawType.Add(type);
                // The key is the output name, which is the same string placed in the drawing
                // type's KeyCollection above.
                dic[this.OutResultCollection[0].Name] = val;
                wordsList.Add(new DrawWordModel
                {
                    DrawColor = this.OutResultCollection[0].Color,
                    Name = this.OutResultCollection[0].Name,
                    Value = val
                });
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);
            }
        }
    }
}

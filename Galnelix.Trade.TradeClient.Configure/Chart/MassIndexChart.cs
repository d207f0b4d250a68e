/*
 * Computes a Mass Index line from the bar ranges of the parent section. Each bar's High − Low goes
 * into highLowArray, and its EMA into emaHighLowArray. An EMA of that second list gives a double
 * EMA, and the single-over-double ratio goes into ema3Array. The plotted value is the sum of the
 * most recent ratios. All three lists are indexed by bar, trimmed at num with the shared results,
 * and grow by one entry per bar, so the EMA calls at index j see every bar up to j.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    public class MassIndexChart : ChartBase
    {
        /// <summary>
        /// Per-bar ranges, their EMAs and the ratios. Each must hold exactly the bars before num
        /// when the loop starts.
        /// </summary>
        List<decimal> highLowArray = new List<decimal>();
        List<decimal> emaHighLowArray = new List<decimal>();
        List<decimal> ema3Array = new List<decimal>();

        public MassIndexChart()
        {
            this.DisplayName = "MassIndex";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // The three periods are the first EMA, the EMA over that EMA, and the number of ratios
            // summed; all default to 9.
            this.ParameterCollection.Add(new InputParameter() { Default = 9, Max = 200, Min = 2, Name = "EMA周期", Value = 9 });
            this.ParameterCollection.Add(new InputParameter() { Default = 9, Max = 200, Min = 2, Name = "Second周期", Value = 9 });
            this.ParameterCollection.Add(new InputParameter() { Default = 9, Max = 200, Min = 2, Name = "SUM周期", Value = 9 });

            this.OutResultCollection.Add(new OutResult() { Color = Color.White, DisplayName = "Mass Index", Name = "MassIndex" });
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

            highLowArray.RemoveRange(num, highLowArray.Count - num);
            emaHighLowArray.RemoveRange(num, emaHighLowArray.Count - num);
            ema3Array.RemoveRange(num, ema3Array.Count - num);

            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int emaDay = (int)ParameterCollection[0].Value;
            int secondDay = (int)ParameterCollection[1].Value;
            int sumDay = (int)ParameterCollection[2].Value;
            for (int j = num; j < kCollection.Count; j++)
            {
                KlineModel m = this.ParentSection.KCollection[j];
                highLowArray.Add(m.High - m.Low);
                decimal emaHighLow = ChartUtility.EMA(highLowArray, emaDay, j);
                emaHighLowArray.Add(emaHighLow);
                decimal doubleEma = ChartUtility.EMA(emaHighLowArray, secondDay, j);
                // This is the ratio of the single EMA of the range to its double EMA; leading bars
                // whose High equals Low leave both at zero, and the ratio is then 0.
                decimal ratio = doubleEma == 0 ? 0 : emaHighLow / doubleEma;
                ema3Array.Add(ratio);
                // The ratios of the last sumDay bars, up to this one, are summed.
                decimal sumVal = ema3Array.Skip(Math.Max(0, j - sumDay + 1)).Sum();
                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();

                DrawTypeModel type = new DrawTypeModel();
                type.DrawColor = this.OutResultCollection[0].Color;
                type.Name = "BrokenLine";
                type.KeyCollection = new List<string>();
                type.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawType.Add(type);
                // The single output is keyed, drawn and labelled by OutResultCollection[0].
                dic[this.OutResultCollection[0].Name] = sumVal;
                wordsList.Add(new DrawWordModel
                {
                    DrawColor = this.OutResultCollection[0].Color,
                    Name = this.OutResultCollection[0].Name,
                    Value = sumVal
                });
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);
            }
        }
    }
}

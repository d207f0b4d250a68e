/*
 * Computes an MACD line and its signal line per bar from the parent section's bars, with a
 * horizontal line at zero. The MACD value is ChartUtility's fast EMA minus its slow EMA at each
 * bar. Those values are kept in MACDList so the signal can be taken as an EMA over them. The
 * signal is drawn as a line in its output colour, and MACD as bars coloured by sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galnelix.Trade.Server.Model;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    public class MACDChart : ChartBase
    {
        /// <summary>
        /// Holds the MACD value of every bar computed so far. Index i is bar i, which the signal
        /// EMA at i relies on, so the list is trimmed at num together with the result lists.
        /// </summary>
        List<decimal> MACDList = new List<decimal>();

        public MACDChart()
        {
            this.DisplayName = "MACD";
            HLineCollection.Add(0);
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Value = 12, Min = 2, Name = "快周期", Max = 200, Default = 12 });
            this.ParameterCollection.Add(new InputParameter() { Value = 26, Min = 2, Name = "慢周期", Max = 200, Default = 26 });
            this.ParameterCollection.Add(new InputParameter() { Value = 9, Min = 2, Name = "MACD_SMA", Max = 200, Default = 9 });
            // Compute reads these two outputs by position: index 0 is the signal line and index 1
            // the MACD bars, matching drawNames and values.
            this.OutResultCollection.Add(new OutResult() { DisplayName = "信号", Name = "信号", Color = Color.White });
            this.OutResultCollection.Add(new OutResult() { DisplayName = "MACD", Name = "MACD", Color = Color.Yellow });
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
            MACDList.RemoveRange(num, MACDList.Count - num);

            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int shortDay = (int)ParameterCollection[0].Value;
            int longDay = (int)ParameterCollection[1].Value;
            int m = (int)ParameterCollection[2].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal longEma = ChartUtility.EMA(kCollection, longDay, i);
                decimal shortEma = ChartUtility.EMA(kCollection, shortDay, i);
                decimal val = shortEma - longEma;
                MACDList.Add(val);
                decimal signal = ChartUtility.EMA(MACDList, m, i);
                decimal[] values = new decimal[] { signal, val };

                string[] drawNames = new string[] { "BrokenLine", "DrawStrick" };
                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();

                for (int j = 0; j < this.OutResultCollection.Count; j++)
                {
                    DrawTypeModel type = new DrawTypeModel();
                    type.Name = drawNames[j];
                    type.KeyCollection = new List<string>();
                    // The signal key here and the MACD key below are literals. They must stay
                    // equal to the Names set in InitParamterResult, which are also the keys
                    // written into dic.
                    if (j == 0)
                    {
                        type.DrawColor = this.OutResultCollection[j].Color;
                        type.KeyCollection.Add("信号");
                    }
                    else
                    {
                        type.KeyCollection.Add("MACD");
                        // A MACD of exactly 0 falls into the else branch and gets the cyan colour,
                        // as negative values do.
                        if (values[j] > 0)
                        {
                            type.DrawColor = Color.Red;
                        }
                        else
                        {
                            type.DrawColor = Color.FromArgb(0, 255, 255);
                        }
                    }
                    drawType.Add(type);
                    dic[this.OutResultCollection[j].Name] = values[j];
                    // The on-chart word uses the output's fixed colour, not the sign-dependent bar
                    // colour.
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

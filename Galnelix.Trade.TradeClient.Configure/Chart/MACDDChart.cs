/*
 * Computes DIFF, DEA and an MACD histogram from the parent section's bars, with a horizontal line
 * at zero. On each call, Compute asks ChartUtility for whole-series EMA lists for the short and
 * long periods. It then gets a DEA list from both lists and M, and only turns entries from num
 * onward into results. DIFF and DEA are drawn as lines. MACD is drawn as bars: red when
 * non-negative and COLOR_YIN when negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galnelix.Trade.Server.Model;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// MACD指标
    /// </summary>
    public class MACDDChart : ChartBase
    {
        /// <summary>
        /// Cyan, used as the MACD output colour and for negative histogram bars and their word.
        /// </summary>
        Color COLOR_YIN = Color.FromArgb(0, 255, 255);

        public MACDDChart()
        {
            this.DisplayName = "MACD";
            HLineCollection.Add(0);
        }

        public override void InitParamterResult()
        {
            InputParameter longParameter = new InputParameter();
            longParameter.Default = 26;
            longParameter.Min = 20;
            longParameter.Max = 100;
            longParameter.Value = 26;
            longParameter.Name = "LONG";

            InputParameter shortParameter = new InputParameter();
            shortParameter.Default = 12;
            shortParameter.Value = 12;
            shortParameter.Min = 5;
            shortParameter.Max = 40;
            shortParameter.Name = "SHORT";

            InputParameter mParameter = new InputParameter();
            mParameter.Default = 9;
            mParameter.Min = 2;
            mParameter.Max = 60;
            mParameter.Value = 9;
            mParameter.Name = "M";

            // The order here is LONG, SHORT, M. Compute reads index 0 as the long period and index
            // 1 as the short one, so the two must change together.
            this.ParameterCollection.Add(longParameter);
            this.ParameterCollection.Add(shortParameter);
            this.ParameterCollection.Add(mParameter);

            OutResult diffResult = new OutResult();
            diffResult.Color = Color.White;
            diffResult.DisplayName = "DIFF";
            diffResult.Name = "DIFF";
            OutResult deaResult = new OutResult();
            deaResult.Color = Color.Yellow;
            deaResult.DisplayName = "DEA";
            deaResult.Name = "DEA";
            OutResult macdResult = new OutResult();
            macdResult.Color = COLOR_YIN;
            macdResult.DisplayName = "MACD";
            macdResult.Name = "MACD";

            // Compute addresses these outputs by position 0, 1 and 2 as DIFF, DEA and MACD.
            this.OutResultCollection.Add(diffResult);
            this.OutResultCollection.Add(deaResult);
            this.OutResultCollection.Add(macdResult);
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

            List<KlineModel> kCollection = this.ParentSection.KCollection;
            int shortDay = (int)ParameterCollection[1].Value;
            int longDay = (int)ParameterCollection[0].Value;
            int m = (int)ParameterCollection[2].Value;
            // These lists are rebuilt over all bars on each call, even when num is near the end.
            // The loop reads them at index i, so each must hold one entry per bar.
            List<decimal> shortEma = ChartUtility.EMA(kCollection, shortDay);
            List<decimal> longEma = ChartUtility.EMA(kCollection, longDay);
            List<decimal> deaList = ChartUtility.EMA_SUB(shortEma, longEma, m);
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal difValue = shortEma[i] - longEma[i];
                decimal deaValue = deaList[i];
                // MACD is twice the gap between DIFF and DEA. DIFF 0.5 and DEA 0.3 give 2 × 0.2 =
                // 0.4, drawn red; DIFF 0.3 and DEA 0.5 give −0.4, drawn in COLOR_YIN.
                decimal macdValue = 2M * (difValue - deaValue);

                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();
                DrawTypeModel type0 = new DrawTypeModel();
                type0.DrawColor = this.OutResultCollection[0].Color;
                type0.KeyCollection = new List<string>();
                type0.KeyCollection.Add(this.OutResultCollection[0].Name);
                type0.Name = "BrokenLine";
                DrawTypeModel type1 = new DrawTypeModel();
                type1.DrawColor = this.OutResultCollection[1].Color;
                type1.KeyCollection = new List<string>();
                type1.KeyCollection.Add(this.OutResultCollection[1].Name);
                type1.Name = "BrokenLine";
                Color macdColor = Color.Red;
                // Zero is not below zero, so a flat MACD bar is red.
                if (macdValue < 0)
                {
                    macdColor = this.COLOR_YIN;
                }
                DrawTypeModel type2 = new DrawTypeModel();
                type2.DrawColor = macdColor;
                type2.KeyCollection = new List<string>();
                type2.KeyCollection.Add(this.OutResultCollection[2].Name);
                type2.Name = "DrawStrick";
                drawType.Add(type0);
                drawType.Add(type1);
                drawType.Add(type2);
                // Add throws on a repeated key, so the three output names must differ.
                dic.Add(this.OutResultCollection[0].Name, difValue);
                dic.Add(this.OutResultCollection[1].Name, deaValue);
                dic.Add(this.OutResultCollection[2].Name, macdValue);
                DrawWordModel diffWord = new DrawWordModel();
                diffWord.DrawColor = this.OutResultCollection[0].Color;
                // The word names are literals that match the output names set in
                // InitParamterResult.
                diffWord.Name = "DIFF";
                diffWord.Value = difValue;

                DrawWordModel deaWord = new DrawWordModel();
                deaWord.DrawColor = this.OutResultCollection[1].Color;
                deaWord.Name = "DEA";
                deaWord.Value = deaValue;

                DrawWordModel macdWord = new DrawWordModel();
                // Unlike the DIFF and DEA words, the MACD word takes the sign-dependent colour of
                // its bar.
                macdWord.DrawColor = macdColor;
                macdWord.Name = "MACD";
                macdWord.Value = macdValue;
                wordsList.Add(diffWord);
                wordsList.Add(deaWord);
                wordsList.Add(macdWord);
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);

            }
        }
    }
}

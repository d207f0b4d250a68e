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
        /// This colour is used for negative MACD bars and is also the MACD output's default colour.
        /// </summary>
        Color COLOR_YIN = Color.FromArgb(0, 255, 255);

        public MACDDChart()
        {
            this.DisplayName = "MACD";
            HLineCollection.Add(0);
        }

        public override void InitParamterResult()
        {
            // The parameter order is LONG, SHORT, M. Compute reads them by index, so reordering
            // them here changes which period is used where.
            InputParameter i11 = new InputParameter();
            i11.Default = 26;
            i11.Min = 20;
            i11.Max = 100;
            i11.Value = 26;
            i11.Name = "LONG";

            InputParameter i12 = new InputParameter();
            i12.Default = 12;
            i12.Value = 12;
            i12.Min = 5;
            i12.Max = 40;
            i12.Name = "SHORT";

            InputParameter i13 = new InputParameter();
            i13.Default = 9;
            i13.Min = 2;
            i13.Max = 60;
            i13.Value = 9;
            i13.Name = "M";

            this.ParameterCollection.Add(i11);
            this.ParameterCollection.Add(i12);
            this.ParameterCollection.Add(i13);

            OutResult out1 = new OutResult();
            out1.Color = Color.White;
            out1.DisplayName = "DIFF";
            out1.Name = "DIFF";
            OutResult out2 = new OutResult();
            out2.Color = Color.Yellow;
            out2.DisplayName = "DEA";
            out2.Name = "DEA";
            OutResult out3 = new OutResult();
            out3.Color = COLOR_YIN;
            out3.DisplayName = "MACD";
            out3.Name = "MACD";

            this.OutResultCollection.Add(out1);
            this.OutResultCollection.Add(out2);
            this.OutResultCollection.Add(out3);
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
            // The short period is at index 1 and the long period at index 0, matching the order
            // set in InitParamterResult.
            int shortDay = (int)ParameterCollection[1].Value;
            int longDay = (int)ParameterCollection[0].Value;
            int m = (int)ParameterCollection[2].Value;
            // The full EMA series are rebuilt from bar 0 on every call. Only rows from num onward
            // are appended, so earlier rows keep their cached values.
            List<decimal> shortEma = ChartUitilty.EMA(kCollection, shortDay);
            List<decimal> longEma = ChartUitilty.EMA(kCollection, longDay);
            List<decimal> imdiff = ChartUitilty.EMA_SUB(shortEma, longEma, m);
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal difValue = shortEma[i] - longEma[i];
                decimal demValue = imdiff[i];
                // The histogram is twice DIFF minus DEA. DIFF 0.5 and DEA 0.3 give 0.4.
                decimal macdValue = 2M * (difValue - demValue);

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
                // Only strictly negative values take COLOR_YIN. Zero stays red.
                Color pcolor = Color.Red;
                if (macdValue < 0)
                {
                    pcolor = this.COLOR_YIN;
                }
                DrawTypeModel type2 = new DrawTypeModel();
                type2.DrawColor = pcolor;
                type2.KeyCollection = new List<string>();
                type2.KeyCollection.Add(this.OutResultCollection[2].Name);
                type2.Name = "DrawStrick";
                drawType.Add(type0);
                drawType.Add(type1);
                drawType.Add(type2);
                // Add throws on a duplicate key, so the three output names must stay distinct.
                dic.Add(this.OutResultCollection[0].Name, difValue);
                dic.Add(this.OutResultCollection[1].Name, demValue);
                dic.Add(this.OutResultCollection[2].Name, macdValue);
                DrawWordModel dd2 = new DrawWordModel();
                dd2.DrawColor = this.OutResultCollection[0].Color;
                dd2.Name = "DIFF";
                dd2.Value = difValue;

                DrawWordModel dd3 = new DrawWordModel();
                dd3.DrawColor = this.OutResultCollection[1].Color;
                dd3.Name = "DEA";
                dd3.Value = demValue;

                // The MACD legend entry uses the per-bar red or cyan colour, unlike DIFF and DEA.
                DrawWordModel dd1 = new DrawWordModel();
                dd1.DrawColor = pcolor;
                dd1.Name = "MACD";
                dd1.Value = macdValue;
                wordsList.Add(dd2);
                wordsList.Add(dd3);
                wordsList.Add(dd1);
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);

            }
        }
    }
}

/*
 * Computes OsMA, the gap between an MACD line and its signal, per bar from the parent section's
 * bars, and draws it as bars in one fixed colour. MACD is ChartUtility's fast EMA minus its slow
 * EMA at each bar. MACDList keeps these values per bar so the signal EMA at index i covers bars
 * 0..i. For that reason Compute trims the list at num, along with the shared result lists, before
 * rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galnelix.Trade.Server.Model;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    public class OsMAChart : ChartBase
    {
        List<decimal> MACDList = new List<decimal>();

        public OsMAChart()
        {
            this.DisplayName = "osMA";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // Parameter order is fast period, slow period, then signal period, because Compute
            // reads them by index 0, 1 and 2.
            this.ParameterCollection.Add(new InputParameter() { Value = 12, Min = 2, Name = "快周期", Max = 200, Default = 12 });
            this.ParameterCollection.Add(new InputParameter() { Value = 26, Min = 2, Name = "慢周期", Max = 200, Default = 26 });
            this.ParameterCollection.Add(new InputParameter() { Value = 9, Min = 2, Name = "MACD_SMA", Max = 200, Default = 9 });
            this.OutResultCollection.Add(new OutResult() { DisplayName = "osMA", Name = "osMA", Color = Color.White });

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
                // Positive when MACD is above its signal: MACD 0.8 with signal 0.5 gives 0.3, and
                // MACD 0.2 with signal 0.5 gives −0.3.
                decimal osmaDec = val - signal;

                List<DrawTypeModel> drawType = new List<DrawTypeModel>();
                Dictionary<string, decimal> dic = new Dictionary<string, decimal>();
                List<DrawWordModel> wordsList = new List<DrawWordModel>();
                DrawTypeModel type = new DrawTypeModel();
                type.DrawColor = this.OutResultCollection[0].Color;
                // Unlike the MACD charts here, the bar colour does not depend on sign; every bar
                // uses the output's white.
                type.Name = "DrawStrick";
                type.KeyCollection = new List<string>();
                type.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawType.Add(type);

                dic[this.OutResultCollection[0].Name] = osmaDec;
                wordsList.Add(new DrawWordModel
                {
                    DrawColor = this.OutResultCollection[0].Color,
                    Name = this.OutResultCollection[0].Name,
                    Value = osmaDec
                });
                this.DrawTypeCollection.Add(drawType);
                this.ComputeResult.Add(dic);
                this.DrawWordCollection.Add(wordsList);
            }
        }
    }
}

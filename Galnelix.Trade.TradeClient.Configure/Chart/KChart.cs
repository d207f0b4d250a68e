/*
 * Turns each bar of the parent section into one result row holding its open, high, low and close.
 * Each row gets one draw type, chosen by the line type last received from the LineTypeChange
 * event. A line-type change recomputes every row, because the drawer name and key list are stored
 * in each row when it is computed.
 */
using System.Collections.Generic;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// K线图：每根K线的开高低收，按 KLineType 画蜡烛、美国线或收盘价折线
    /// </summary>
    public class KChart : ChartBase
    {
        /// <summary>
        /// The order must match the values array in Compute, since both are indexed by j.
        /// </summary>
        private static readonly string[] keys = { "Open", "High", "Low", "Close" };
        private KLineType lineType = KLineType.KType;

        public KChart()
        {
            this.IsMainSection = true;
            this.DisplayName = "K线";
            // The event can fire before the chart is placed in a section.
            GlobalEventSingleton.CreateInstance().LineTypeChange += KChart_LineTypeChange;
        }

        private void KChart_LineTypeChange(KLineType type)
        {
            lineType = type;
            // Without a section there are no bars yet, and the new type applies at the next
            // computation.
            if (ParentSection != null)
            {
                Refresh(0);
            }
        }

        public override void InitParamterResult()
        {
            this.OutResultCollection = new List<OutResult>();
            foreach (string key in keys)
            {
                // These outputs carry no color; Compute builds the rows itself and uses the tip
                // color for the legend.
                this.OutResultCollection.Add(new OutResult() { Name = key, DisplayName = key });
            }
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            SysSettingColor colors = GlobalSingleton.CreateInstance().SysSettingColor;
            for (int i = num; i < kCollection.Count; i++)
            {
                KlineModel k = kCollection[i];
                decimal[] values = { k.Open, k.High, k.Low, k.Close };
                DrawTypeModel type = new DrawTypeModel();
                // A bar closing at its open counts as rising, so open 10 and close 10 use the up
                // color.
                type.DrawColor = k.Close >= k.Open ? colors.UpKlineColor : colors.DownKLineColor;
                // KType draws candles, Bamboo draws bamboo bars, and any other type draws a broken
                // line.
                type.Name = lineType == KLineType.KType ? "DrawCandle" : (lineType == KLineType.Bamboo ? "DrawBamboo" : "BrokenLine");
                // Only Line mode plots just the close; every other type passes all four keys.
                type.KeyCollection = lineType == KLineType.Line ? new List<string> { "Close" } : new List<string>(keys);
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                for (int j = 0; j < keys.Length; j++)
                {
                    keyValues[keys[j]] = values[j];
                    drawWords.Add(new DrawWordModel() { DrawColor = colors.TipColor, Name = keys[j], Value = values[j] });
                }
                // AddComputeRow is not used because here one draw entry covers all four keys,
                // instead of one entry per output.
                this.DrawTypeCollection.Add(new List<DrawTypeModel> { type });
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);
            }
        }
    }
}

/*
 * Plots, per candle, how far the High rises above an exponential moving average of the candles.
 * The average comes from ChartUtility.EMA with a single period parameter. Compute recomputes from
 * index num after cutting its result lists and emaBuffer back to num, so all lists stay aligned
 * with KCollection. Each candle produces one "DrawStrick" entry under the single output key
 * "Bars".
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart {
	/// <summary>
	/// 牛市力量指标
	/// </summary>
	public   class BarsChart : ChartBase {
        /// <summary>
        /// EMA value per candle, indexed like KCollection.
        /// </summary>
        List<decimal> emaBuffer = new List<decimal>();

        public BarsChart() {
            this.DisplayName = "牛市力量";
        }
        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // The single period parameter, read at index 0 and cast to int in Compute.
            this.ParameterCollection.Add(new InputParameter() { Default = 13, Max = 200, Name = "周期", Min = 2, Value = 13 });

            this.OutResultCollection = new List<OutResult>();

            this.OutResultCollection.Add(new OutResult() { Color = Color.White, Name = "Bars", DisplayName = "Bars" });
        }

        protected override void Compute(int num)
        {
            // Results that do not reach num are rebuilt from the first candle.
            if (num > this.ComputeResult.Count)
            {
                num = 0;
            }

            // The truncation keeps every list at length num before the loop appends from index
            // num.
            this.ComputeResult.RemoveRange(num, this.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            this.emaBuffer.RemoveRange(num, this.emaBuffer.Count - num);
            List<Galnelix.Trade.Server.Model.KlineModel> kCollection = this.ParentSection.KCollection;


            int period = (int)this.ParameterCollection[0].Value;

            for (int i = num; i < kCollection.Count; i++)
            {
                Galnelix.Trade.Server.Model.KlineModel kline = this.ParentSection.KCollection[i];
                // ChartUtility.EMA is evaluated over kCollection at index i with the chosen
                // period.
                decimal ema = ChartUtility.EMA(kCollection, period, i);
                this.emaBuffer.Add(ema);
                // emaBuffer[i] is the value just added, which holds only because the buffer was
                // truncated to num first. For example, High 105 against an average of 100 gives 5.
                decimal value = kline.High - emaBuffer[i];
               
                List < DrawTypeModel > drawTypeCollection=  new List<DrawTypeModel>();
               
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();

                // There is only one output, so entry 0 of OutResultCollection is used directly
                // with no loop.
                DrawTypeModel typeModel = new DrawTypeModel();
                typeModel.DrawColor = OutResultCollection[0].Color;
                typeModel.Name = "DrawStrick";
                typeModel.KeyCollection = new List<string>();
                typeModel.KeyCollection.Add(OutResultCollection[0].Name);
                drawTypeCollection.Add(typeModel);
                keyValues[OutResultCollection[0].Name] = value;
                drawWords.Add(new DrawWordModel() { DrawColor = OutResultCollection[0].Color, Name = OutResultCollection[0].Name, Value = value });
              

                this.DrawTypeCollection.Add(drawTypeCollection);
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);


            }

          
        }
	}
}

/*
 * Computes a CCI-style value per candle. The current typical price, (High + Low + Close) / 3, is
 * measured against ChartUtility.SMA over the period. That distance is divided by 0.015 times the
 * mean absolute distance of the window's typical prices from the same average. Compute recomputes
 * from index num after truncating its result lists. It keeps no private buffers, since each
 * candle's window is re-read from KCollection. Each candle produces one "BrokenLine" entry keyed
 * "CCI".
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System;

namespace Galnelix.Trade.TradeClient.Configure.Chart {
	/// <summary>
	/// CCI指标
	/// </summary>
	public class CCIChart : ChartBase
	{
        public CCIChart()
        {
            this.DisplayName = "CCI";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // The period parameter, read at index 0 and cast to int in Compute.
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Min = 2, Name = "周期", Value = 14 });

            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() {  Name = "CCI", DisplayName = "CCI", Color = Color.White });

        }

        protected override void Compute(int num)
        {
            // If cached results do not reach num, everything is recomputed from candle 0.
            if (num > this.ComputeResult.Count)
            {
                num = 0;
            }

            // The three result lists are cut to num together, so the appended entries keep
            // matching candle indices.
            this.ComputeResult.RemoveRange(num, this.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            int period = (int)this.ParameterCollection[0].Value;
            List<Galnelix.Trade.Server.Model.KlineModel> kCollection = this.ParentSection.KCollection;
            // 0.015 and 1 / period are combined so that meanDeviation becomes 0.015 times the
            // mean absolute deviation. A period of 0 throws DivideByZeroException here.
            decimal k = 0.015m / period;
            for (int i = num; i < kCollection.Count; i++)
            {
                decimal sma = ChartUtility.SMA(kCollection, period, i);
                Galnelix.Trade.Server.Model.KlineModel kline = this.ParentSection.KCollection[i];
                // The window start is clamped at 0. Early candles sum fewer deviations than
                // period, but k still divides by the full period.
                int begin = i - period + 1;
                begin = begin < 0 ? 0 : begin;
                decimal deviationSum = 0;
                for (int j = begin; j <= i; j++)
                {
                    // Each candle in the window is compared with the current candle's average, not
                    // with its own.
                    decimal candlePrice=(kCollection[j].High + kCollection[j].Low + kCollection[j].Close) / 3;
                    deviationSum += Math.Abs(candlePrice - sma);

                }

                decimal meanDeviation=deviationSum*k;
                // The current candle's typical price, compared with the same average.
                decimal typicalPrice = (kline.High + kline.Low + kline.Close) / 3;
                decimal distance = typicalPrice - sma;
                decimal value = 0;
                // A window with zero deviation reports 0 instead of dividing. For example, period
                // 14 and deviation sum 28 give meanDeviation = 0.03, so a typical price 0.3 above
                // the average gives 10.
                if (meanDeviation != 0)
                {
                    value = distance / meanDeviation;
                }

                List < DrawTypeModel > drawTypeCollection=  new List<DrawTypeModel>();
               
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();

                // The single output is drawn as a "BrokenLine" using entry 0 of
                // OutResultCollection.
                DrawTypeModel typeModel = new DrawTypeModel();
                typeModel.DrawColor = OutResultCollection[0].Color;
                typeModel.Name = "BrokenLine";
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

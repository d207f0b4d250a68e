/*
 * Computes three bands around a moving average of the candles: a middle line, an upper line and a
 * lower line. The middle line is ChartUtility.SMA over Period candles. The upper and lower lines
 * lie BandsDeviations times the root-mean-square distance of closes from that average above and
 * below it. Compute recomputes from index num after truncating its lists. It reads its parameters
 * by position, so it depends on the order InitParamterResult adds them. Each candle yields three
 * "BrokenLine" entries keyed "up", "middle" and "down".
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System;

namespace Galnelix.Trade.TradeClient.Configure.Chart {
	/// <summary>
	/// 布林线
	/// </summary>
	public class BandChart : ChartBase {
        /// <summary>
        /// Middle-line value per candle, kept aligned with KCollection by the truncation in
        /// Compute.
        /// </summary>
        private List<decimal> MovingBuffer = new List<decimal>();

        public BandChart()
        {
            this.DisplayName = "Band";
            this.IsMainSection = true;
        }
        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // Compute reads these parameters by position: index 0 is the period and index 2 is the
            // deviation multiplier. Reordering them changes the results.
            this.ParameterCollection.Add(new InputParameter() { Name = "Period", Value = 20, Min = 10, Max = 25, Default = 20 });
            this.ParameterCollection.Add(new InputParameter() { Default = 0, Max = 5, Min = 0, Value = 0, Name = "BandsShift"});
            this.ParameterCollection.Add(new InputParameter() { Name = "BandsDeviations", Value = 2, Min = 0, Max = 10, Default = 2 });




            this.OutResultCollection = new List<OutResult>();

            this.OutResultCollection.Add(new OutResult() { Color = Color.White, Name = "up", DisplayName = "U" });
            this.OutResultCollection.Add(new OutResult() { DisplayName = "M", Name = "middle", Color = Color.Yellow });
            this.OutResultCollection.Add(new OutResult() { Color = Color.FromArgb(185, 54, 186), Name = "down", DisplayName = "D" });
        }

        protected override void Compute(int num)
        {
            // A num beyond the cached results triggers a full recompute from candle 0.
            if (num > this.ComputeResult.Count)
            {
                num = 0;
            }

            this.ComputeResult.RemoveRange(num, this.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            this.MovingBuffer.RemoveRange(num, this.MovingBuffer.Count - num);
            // The parameter value is cast to int, so any fraction is dropped.
            int period = (int)this.ParameterCollection[0].Value;
            decimal k = this.ParameterCollection[2].Value;
            List<Galnelix.Trade.Server.Model.KlineModel> kCollection = this.ParentSection.KCollection;

            for (int i = num; i < kCollection.Count; i++)
            {
                decimal sma = ChartUtility.SMA(kCollection, period, i);
                this.MovingBuffer.Add(sma);
                decimal bandWidth=0;
                // The first candle gets a width of 0, so all three lines start at the average.
                if(i==0)
                {
                    bandWidth = 0;
                }else
                {
                    bandWidth = 0;
                    // The window start is clamped at 0. Early candles therefore sum fewer than
                    // period squares but still divide by period. For example, i = 2 with period 20
                    // sums 3 closes and divides by 20.
                    int begin = i - period + 1;
                    begin = begin < 0 ? 0 : begin;
                    
                    for (int j = begin; j <= i; j++)
                    {
                        // Each close is measured against the current candle's average.
                        decimal deviation = kCollection[j].Close - sma;
                        bandWidth += deviation * deviation;
                    }
                    // For example, period 20, a squared sum of 80 and a multiplier of 2 give 2 *
                    // sqrt(4) = 4. An average of 100 then yields bands at 104 and 96. The
                    // arithmetic passes through double and back to decimal.
                    bandWidth = k * (decimal)Math.Sqrt((double)bandWidth / period);
                  
                }
                
                List < DrawTypeModel > drawTypeCollection=  new List<DrawTypeModel>();
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                // The array order must match OutResultCollection: up, middle, down.
                decimal[] values = new decimal[] { sma + bandWidth, sma, sma - bandWidth };
                for (int j = 0; j < OutResultCollection.Count; j++)
                {
                    DrawTypeModel typeModel = new DrawTypeModel();
                    typeModel.DrawColor = OutResultCollection[j].Color;
                    typeModel.Name = "BrokenLine";
                    typeModel.KeyCollection = new List<string>();
                    typeModel.KeyCollection.Add(OutResultCollection[j].Name);
                    drawTypeCollection.Add(typeModel);
                    keyValues[OutResultCollection[j].Name] = values[j];
                    drawWords.Add(new DrawWordModel() { DrawColor = OutResultCollection[j].Color, Name = OutResultCollection[j].Name, Value = values[j] });
                }

                this.DrawTypeCollection.Add(drawTypeCollection);
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);

            }
        }
	}
}

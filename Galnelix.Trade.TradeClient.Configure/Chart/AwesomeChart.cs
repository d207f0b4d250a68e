/*
 * Computes a histogram from the difference between the 5- and 34-period averages of each candle's
 * median price, (High + Low) / 2. Each value goes into the "Down" or "UP" column, depending on
 * whether it rose above the previous candle's value. Compute rebuilds only from index num onward.
 * It first cuts its result lists and both private buffers back to num, so every list stays indexed
 * by the same candle as KCollection. InitParamterResult must fill OutResultCollection before
 * Compute runs, because the output keys, colours and column order all come from it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure.Chart {
	/// <summary>
	/// 动量震荡指标
	/// </summary>
	public class AwesomeChart : ChartBase
	{
        /// <summary>
        /// Median price per candle at the candle's index. It is appended before the averages are
        /// taken, so ChartUtility.SMA can read the current candle at index i.
        /// </summary>
        private List<decimal> priceBuffer = new List<decimal>();
        /// <summary>
        /// Average difference per candle. The entry at i - 1 is the previous candle's value that
        /// the UP/Down choice compares against.
        /// </summary>
        private List<decimal> extBuffer = new List<decimal>();


        public AwesomeChart() {
            this.DisplayName = "Awesome";
        }
        public override void InitParamterResult()
        {
            this.OutResultCollection = new List<OutResult>();

            this.OutResultCollection.Add(new OutResult() { Color = Color.Green, DisplayName = "下降", Name = "Down" });
            this.OutResultCollection.Add(new OutResult() { Name = "UP", DisplayName = "上升", Color = Color.Red });
        }

        protected override void Compute(int num)
        {
            // When num is past what has already been computed, the cached results do not reach it,
            // so everything is recomputed from candle 0.
            if (num > this.ComputeResult.Count)
            {
                num = 0;
            }

            // All five lists are truncated to the same length so the Add calls below land at index
            // i. A negative num makes RemoveRange throw ArgumentOutOfRangeException.
            this.ComputeResult.RemoveRange(num, this.ComputeResult.Count - num);
            this.DrawTypeCollection.RemoveRange(num, this.DrawTypeCollection.Count - num);
            this.DrawWordCollection.RemoveRange(num, this.DrawWordCollection.Count - num);
            this.priceBuffer.RemoveRange(num, this.priceBuffer.Count - num);
            this.extBuffer.RemoveRange(num, this.extBuffer.Count - num);
            List<Galnelix.Trade.Server.Model.KlineModel> kCollection = this.ParentSection.KCollection;

            for (int i = num; i < kCollection.Count; i++)
            {
                Galnelix.Trade.Server.Model.KlineModel kline = kCollection[i];
                this.priceBuffer.Add((kline.High + kline.Low) / 2);
                decimal diff = ChartUtility.SMA(priceBuffer, 5, i) - ChartUtility.SMA(priceBuffer, 34, i);
                this.extBuffer.Add(diff);
                decimal up = 0;
                decimal down = 0;
                // The first candle has no predecessor, so both columns stay 0.
                if (i > 0)
                {
                    // For example, a previous value of 0.4 and a current 0.6 give UP = 0.6 and
                    // Down = 0. An equal or lower value, such as 0.6 after 0.6, goes to Down.
                    // Either column can hold a negative number.
                    if (diff > this.extBuffer[i - 1])
                    {
                        up = diff;
                        down = 0;
                    }
                    else
                    {
                        down = diff;
                        up = 0;
                    }
                }
                
                // Same order as OutResultCollection: Down, then UP.
                decimal[] values = new decimal[] { down, up };
                List < DrawTypeModel > drawTypeCollection=  new List<DrawTypeModel>();
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                // One "DrawStrick" draw entry, one keyed value and one word entry are built per
                // output, in OutResultCollection order.
                for (int j = 0; j < OutResultCollection.Count; j++)
                {
                    DrawTypeModel typeModel = new DrawTypeModel();
                    typeModel.DrawColor = OutResultCollection[j].Color;
                    typeModel.Name = "DrawStrick";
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

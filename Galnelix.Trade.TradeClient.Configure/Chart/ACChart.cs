/*
 * Computes the acceleration oscillator bar by bar. An AO value per bar goes into one buffer, and
 * AC is that value less a 5-bar average of the buffer. Each AC is drawn in the rising or falling
 * series depending on the previous AC. Both buffers hold one entry per computed bar and are
 * trimmed with the results, so a recompute can resume from any bar.
 */
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 加速震荡指标 AC：动量震荡值 AO 减去 AO 的 5 周期均线，上升与下降分色画柱
    /// </summary>
    public class ACChart : ChartBase
    {
        private List<decimal> aoBuffer = new List<decimal>();
        private List<decimal> acBuffer = new List<decimal>();

        public ACChart()
        {
            this.DisplayName = "AC";
        }

        public override void InitParamterResult()
        {
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Color = Color.Green, DisplayName = "下降", Name = "Down" });
            this.OutResultCollection.Add(new OutResult() { Name = "UP", DisplayName = "上升", Color = Color.Red });
        }

        protected override void Compute(int num)
        {
            // After trimming, both buffers hold exactly num entries, so the Add calls below put
            // bar i at index i.
            num = TrimFrom(num, aoBuffer, acBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            for (int i = num; i < kCollection.Count; i++)
            {
                aoBuffer.Add(ChartUtility.SMA_MEDIAN(kCollection, 5, i) - ChartUtility.SMA_MEDIAN(kCollection, 34, i));
                // aoBuffer[i] exists only because bar i's AO was added just above, so the average
                // covers the buffer up to and including i.
                decimal ac = aoBuffer[i] - ChartUtility.SMA(aoBuffer, 5, i);
                acBuffer.Add(ac);
                // 第 0 根两者都为 0，与上一根相等算下降
                decimal up = 0, down = 0;
                if (i > 0)
                {
                    if (ac > acBuffer[i - 1])
                    {
                        up = ac;
                    }
                    else
                    {
                        down = ac;
                    }
                }
                // Values follow the output order Down then Up, and the other series gets 0. For
                // example, a previous AC of 0.3 and an AC of 0.5 give {0, 0.5}.
                AddComputeRow(new decimal[] { down, up }, "DrawStrick", "DrawStrick");
            }
        }
    }
}

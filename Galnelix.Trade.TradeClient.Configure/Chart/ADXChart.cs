/*
 * Builds +DI, -DI and ADX per bar. Directional moves and true range are stored in buffers,
 * smoothed with ChartUtility.SMMA over the period and turned into DI percentages. Their spread
 * becomes DX, which is smoothed again into ADX. The four buffers stay aligned with the result
 * rows, so a partial recompute reuses the earlier entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// ADX 平均趋向指标：+DI、-DI 与 ADX，以 SMMA 平滑
    /// </summary>
    public class ADXChart : ChartBase
    {
        private List<decimal> plusDMBuffer = new List<decimal>();
        private List<decimal> minusDMBuffer = new List<decimal>();
        private List<decimal> trBuffer = new List<decimal>();
        private List<decimal> dxBuffer = new List<decimal>();

        public ADXChart()
        {
            this.DisplayName = "ADX";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter() { Default = 14, Max = 200, Min = 2, Name = "周期", Value = 14 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "ADX", DisplayName = "ADX", Color = Color.White });
            this.OutResultCollection.Add(new OutResult() { Name = "PlusDI", DisplayName = "+DI", Color = Color.Yellow });
            this.OutResultCollection.Add(new OutResult() { Name = "MinusDI", DisplayName = "-DI", Color = Color.FromArgb(185, 54, 186) });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, plusDMBuffer, minusDMBuffer, trBuffer, dxBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            // Period is the single parameter, declared 2 to 200 with default 14; its decimal value
            // is truncated to int.
            int period = (int)this.ParameterCollection[0].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                KlineModel k = kCollection[i];
                // The first bar has no previous bar, so it has no directional move and its range
                // is just high minus low.
                decimal plusDM = 0, minusDM = 0, tr = k.High - k.Low;
                if (i > 0)
                {
                    KlineModel last = kCollection[i - 1];
                    decimal up = k.High - last.High;
                    decimal down = last.Low - k.Low;
                    // Only the larger move counts, and only when it is positive. High up 2 and low
                    // down 1 give +DM 2 and -DM 0; equal moves give 0 for both.
                    plusDM = up > down && up > 0 ? up : 0;
                    minusDM = down > up && down > 0 ? down : 0;
                    // True range reaches to the previous close across a gap. For example, high 11,
                    // low 10 and previous close 9 give 2.
                    tr = Math.Max(k.High, last.Close) - Math.Min(k.Low, last.Close);
                }
                plusDMBuffer.Add(plusDM);
                minusDMBuffer.Add(minusDM);
                trBuffer.Add(tr);
                decimal smoothTR = ChartUtility.SMMA(trBuffer, period, i);
                // A zero smoothed range yields 0 for both DI values instead of dividing by zero.
                decimal plusDI = smoothTR == 0 ? 0 : 100 * ChartUtility.SMMA(plusDMBuffer, period, i) / smoothTR;
                decimal minusDI = smoothTR == 0 ? 0 : 100 * ChartUtility.SMMA(minusDMBuffer, period, i) / smoothTR;
                // DX is the DI spread as a percent of their sum, so +DI 30 and -DI 10 give 50. A
                // zero sum gives 0.
                dxBuffer.Add(plusDI + minusDI == 0 ? 0 : 100 * Math.Abs(plusDI - minusDI) / (plusDI + minusDI));
                // dxBuffer already holds bar i, so ADX smooths DX up to and including this bar.
                decimal adx = ChartUtility.SMMA(dxBuffer, period, i);
                AddComputeRow(new decimal[] { adx, plusDI, minusDI }, "BrokenLine", "BrokenLine", "BrokenLine");
            }
        }
    }
}

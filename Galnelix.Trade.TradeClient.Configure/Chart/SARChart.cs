/*
 * Computes parabolic SAR bar by bar, keeping each bar's extreme point, acceleration factor and
 * trend direction in three buffers beside the result rows. Each bar starts from the previous bar's
 * SAR and state and moves SAR toward the extreme point. It then clamps SAR by the two previous
 * bars and flips the trend when price crosses it. The buffers are read at i − 1, so they must stay
 * aligned with the rows that TrimFrom keeps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 抛物线转向 SAR：从上升开始，SAR 以加速因子逼近极值点，价格穿越 SAR 时反转
    /// </summary>
    public class SARChart : ChartBase
    {
        private List<decimal> epBuffer = new List<decimal>();
        private List<decimal> afBuffer = new List<decimal>();
        private List<bool> upBuffer = new List<bool>();

        public SARChart()
        {
            this.IsMainSection = true;
            this.DisplayName = "SAR";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // Step is declared 0.01 to 0.2 and maximum 0.1 to 1; Compute uses the values as given.
            this.ParameterCollection.Add(new InputParameter() { Default = 0.02M, Max = 0.2M, Min = 0.01M, Name = "步长", Value = 0.02M });
            this.ParameterCollection.Add(new InputParameter() { Default = 0.2M, Max = 1, Min = 0.1M, Name = "最大值", Value = 0.2M });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "SAR", DisplayName = "SAR", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, epBuffer, afBuffer, upBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            decimal step = this.ParameterCollection[0].Value;
            decimal maximum = this.ParameterCollection[1].Value;
            for (int i = num; i < kCollection.Count; i++)
            {
                KlineModel k = kCollection[i];
                // The first bar starts rising, with SAR at its low, the extreme point at its high
                // and the factor at one step.
                decimal sar = k.Low, ep = k.High, af = step;
                bool up = true;
                if (i > 0)
                {
                    ep = epBuffer[i - 1];
                    af = afBuffer[i - 1];
                    up = upBuffer[i - 1];
                    decimal lastSar = ComputeResult[i - 1]["SAR"];
                    // For example, previous SAR 10, extreme point 12 and factor 0.02 give 10 +
                    // 0.02 × 2 = 10.04.
                    sar = lastSar + af * (ep - lastSar);
                    // At bar 1 both refer to bar 0, so the clamp uses a single low or high.
                    KlineModel last = kCollection[i - 1], beforeLast = kCollection[Math.Max(0, i - 2)];
                    if (up)
                    {
                        // In a rising trend SAR may not rise above the two previous lows.
                        sar = Math.Min(sar, Math.Min(last.Low, beforeLast.Low));
                        // A low below SAR flips the trend to falling. SAR jumps to the old extreme
                        // point, and the extreme point and factor restart from this bar.
                        if (k.Low < sar)
                        {
                            up = false;
                            sar = ep;
                            ep = k.Low;
                            af = step;
                        }
                        else if (k.High > ep)
                        {
                            ep = k.High;
                            // Each new high adds one step up to the maximum. With the default
                            // parameters the factor goes 0.02, 0.04 and so on, capped at 0.2.
                            af = Math.Min(af + step, maximum);
                        }
                    }
                    else
                    {
                        // A falling trend mirrors the rising one, keeping SAR at or above the two
                        // previous highs.
                        sar = Math.Max(sar, Math.Max(last.High, beforeLast.High));
                        if (k.High > sar)
                        {
                            up = true;
                            sar = ep;
                            ep = k.High;
                            af = step;
                        }
                        else if (k.Low < ep)
                        {
                            ep = k.Low;
                            af = Math.Min(af + step, maximum);
                        }
                    }
                }
                // This bar's state is stored so the next bar, or a later partial recompute, can
                // continue from it.
                epBuffer.Add(ep);
                afBuffer.Add(af);
                upBuffer.Add(up);
                AddComputeRow(new decimal[] { sar }, "BrokenLine");
            }
        }
    }
}

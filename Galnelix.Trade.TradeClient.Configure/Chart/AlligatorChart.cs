/*
 * Draws three smoothed lines of the median price in the main chart section. Each bar's median goes
 * into one buffer. Each line is ChartUtility.SMMA of that buffer with its own period, read at a
 * bar earlier by its shift. Parameters come in period and shift pairs, one pair per line, in the
 * output order jaw, teeth, lips.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 鳄鱼线：中间价 (最高+最低)/2 的三条 SMMA，颚、齿、唇各自向右平移
    /// </summary>
    public class AlligatorChart : ChartBase
    {
        private List<decimal> medianBuffer = new List<decimal>();

        public AlligatorChart()
        {
            // Drawn in the main chart section, as KChart is.
            this.IsMainSection = true;
            this.DisplayName = "Alligator";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            // The pairs must stay in this order, because Compute reads parameter line*2 as the
            // period and line*2+1 as the shift.
            this.ParameterCollection.Add(new InputParameter() { Default = 13, Max = 200, Min = 1, Name = "颚周期", Value = 13 });
            this.ParameterCollection.Add(new InputParameter() { Default = 8, Max = 100, Min = 0, Name = "颚平移", Value = 8 });
            this.ParameterCollection.Add(new InputParameter() { Default = 8, Max = 200, Min = 1, Name = "齿周期", Value = 8 });
            this.ParameterCollection.Add(new InputParameter() { Default = 5, Max = 100, Min = 0, Name = "齿平移", Value = 5 });
            this.ParameterCollection.Add(new InputParameter() { Default = 5, Max = 200, Min = 1, Name = "唇周期", Value = 5 });
            this.ParameterCollection.Add(new InputParameter() { Default = 3, Max = 100, Min = 0, Name = "唇平移", Value = 3 });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult() { Name = "Jaw", DisplayName = "颚", Color = Color.Blue });
            this.OutResultCollection.Add(new OutResult() { Name = "Teeth", DisplayName = "齿", Color = Color.Red });
            this.OutResultCollection.Add(new OutResult() { Name = "Lips", DisplayName = "唇", Color = Color.Lime });
        }

        protected override void Compute(int num)
        {
            num = TrimFrom(num, medianBuffer);
            List<KlineModel> kCollection = this.ParentSection.KCollection;
            for (int i = num; i < kCollection.Count; i++)
            {
                // Median price, so high 12 and low 10 give 11.
                medianBuffer.Add((kCollection[i].High + kCollection[i].Low) / 2);
                decimal[] values = new decimal[3];
                for (int line = 0; line < 3; line++)
                {
                    // 平移 shift 根：本K线画的是 shift 根之前的值，前几根以第 0 根为准
                    int period = (int)this.ParameterCollection[line * 2].Value;
                    int shift = (int)this.ParameterCollection[line * 2 + 1].Value;
                    // With jaw shift 8, bar 10 uses the smoothed value at index 2 and bar 5 uses
                    // index 0. The index never exceeds i, so the buffer already covers it.
                    values[line] = ChartUtility.SMMA(medianBuffer, period, Math.Max(0, i - shift));
                }
                AddComputeRow(values, "BrokenLine", "BrokenLine", "BrokenLine");
            }
        }
    }
}

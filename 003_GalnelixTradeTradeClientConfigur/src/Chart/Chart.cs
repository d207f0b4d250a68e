using Galnelix.Trade.Server.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// Static moving-average helpers shared by the indicator charts. Index overloads return one
    /// value; list overloads return one value per input element.
    /// </summary>
    internal class ChartUitilty
    {
        /// <summary>
        /// Exponential average of the element-wise difference array1 - array2, seeded with the
        /// first difference. array2 needs at least as many items as array1. With period 10 each
        /// step is (2*d + 9*prev)/11.
        /// </summary>
        public static List<decimal> EMA_SUB(List<decimal> array1, List<decimal> array2, int period)
        {
            List<decimal> items = new List<decimal>();
            for (int i = 0; i < array1.Count; i++)
            {
                if (i == 0)
                {
                    items.Add(array1[0] - array2[0]);
                }
                else
                {
                    items.Add(((((array1[i] - array2[i]) * 2M) + ((decimal)(period - 1) * items[i - 1])) / ((decimal)(period + 1))));
                }
            }
            return items;
        }

        /// <summary>
        /// Exponential average seeded with the first value, using weight 2/(period+1) on the new
        /// value.
        /// </summary>
        public static List<decimal> EMA(List<decimal> array, int period)
        {
            List<decimal> items = new List<decimal>();
            for (int i = 0; i < array.Count; i++)
            {
                if (i == 0)
                {
                    items.Add(array[0]);
                }
                else
                {
                    items.Add(((array[i] * 2M) + ((decimal)(period - 1) * items[i - 1])) / ((decimal)(period + 1)));
                }
            }
            return items;
        }

        /// <summary>
        /// Same recursion as the list overload, applied to each bar's Close.
        /// </summary>
        public static List<decimal> EMA(List<KlineModel> kCollection, int period)
        {
            List<decimal> items = new List<decimal>();
            for (int i = 0; i < kCollection.Count; i++)
            {
                if (i == 0)
                {
                    items.Add(kCollection[0].Close);
                }
                else
                {
                    items.Add(((kCollection[i].Close * 2M) + ((decimal)(period - 1) * items[i - 1])) / ((decimal)(period + 1)));
                }
            }
            return items;
        }

        /// <summary>
        /// Gives the same value as element index of the list overload by recomputing from bar 0.
        /// index must be below Count.
        /// </summary>
        public static decimal EMA(List<KlineModel> kCollection, int period, int index)
        {
            decimal num6;
            if (index == 0)
            {
                num6 = kCollection[0].Close;
            }
            else
            {
                decimal num = kCollection[0].Close;
                for (int i = 1; i <= index; i++)
                {
                    num = ((kCollection[i].Close * 2M) + ((decimal)(period - 1) * num)) / ((decimal)(period + 1));
                }
                num6 = num;
            }
            return num6;
        }

        public static decimal EMA(List<decimal> array, int period, int index)
        {
            decimal num6;
            if (index == 0)
            {
                num6 = array[0];
            }
            else
            {
                decimal num = array[0];
                for (int i = 1; i <= index; i++)
                {
                    num = ((array[i] * 2M) + ((decimal)(period - 1) * num)) / ((decimal)(period + 1));
                }
                num6 = num;
            }
            return num6;
        }

        public static List<decimal> SMA(List<KlineModel> kcollection, int period)
        {
            List<decimal> items = new List<decimal>();
            for (int i = 0; i < kcollection.Count; i++)
            {
                if (i == 0)
                {
                    items.Add(kcollection[0].Close);
                }
                else if (i < period)
                {
                    // Until i reaches period, each value is the running mean of all values so far.
                    // At i = 2 that is (v0+v1+v2)/3.
                    items.Add(((items[i - 1] * i) + kcollection[i].Close) / ((decimal)(i + 1)));
                }
                else
                {
                    // The window slides: the close leaving it is taken out, the new one added.
                    items.Add((((items[i - 1] * period) - kcollection[i - period].Close) + kcollection[i].Close) / ((decimal)period));
                }
            }
            return items;
        }

        public static List<decimal> SMA(List<decimal> list, int period)
        {
            List<decimal> items = new List<decimal>();
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 0)
                {
                    items.Add(list[0]);
                }
                else if (i < period)
                {
                    // Until i reaches period, each value is the running mean of all values so far.
                    items.Add(((items[i - 1] * i) + list[i]) / ((decimal)(i + 1)));
                }
                else
                {
                    items.Add((((items[i - 1] * period) - list[i - period]) + list[i]) / ((decimal)period));
                }
            }
            return items;
        }

        /// <summary>
        /// Mean of the window of at most period values ending at index. Early indexes average fewer
        /// values: with period 14, index 3 averages 4 values. period must be at least 1, because 0
        /// leaves the divisor at zero and the division throws.
        /// </summary>
        public static decimal SMA(List<decimal> list, int period, int index)
        {
            decimal num2 = 0M;
            int num3 = index - period + 1;

            if (num3 < 0)
            {
                num3 = 0;
            }
            decimal num4 = 0M;
            for (int i = num3; i <= index; i++)
            {
                num4 += list[i];
            }
            int num5 = 1;
            if (index < (period - 1))
            {
                num5 = index + 1;
            }
            else
            {
                num5 = period;
            }
            num2 = num4 / ((decimal)num5);
            return num2;
        }

        /// <summary>
        /// Same windowing as the list overload, applied to Close.
        /// </summary>
        public static decimal SMA(List<KlineModel> kcollection, int period, int index)
        {
            decimal num = 0M;
            int index2 = index - period + 1;
            if (index2 < 0)
            {
                index2 = 0;
            }
            decimal num3 = 0M;
            for (int i = index2; i <= index; i++)
            {
                num3 += kcollection[i].Close;
            }
            int num4 = 1;
            if (index < (period - 1))
            {
                num4 = index + 1;
            }
            else
            {
                num4 = period;
            }
            num = num3 / ((decimal)num4);
            return num;
        }

        /// <summary>
        /// Same windowing as SMA, applied to each bar's median price (High+Low)/2.
        /// </summary>
        public static decimal SMA_MEDIAN(List<KlineModel> kcollection, int period, int index)
        {
            decimal num = 0M;
            int index2 = index - period + 1;
            if (index2 < 0)
            {
                index2 = 0;
            }
            decimal num3 = 0M;
            for (int i = index2; i <= index; i++)
            {
                num3 += (kcollection[i].High + kcollection[i].Low) / 2M;
            }
            int num4 = 1;
            if (index < (period - 1))
            {
                num4 = index + 1;
            }
            else
            {
                num4 = period;
            }
            num = num3 / ((decimal)num4);
            return num;
        }

        /// <summary>
        /// Highest High and lowest Low over the window of at most period bars ending at index.
        /// </summary>
        public static void HighLow(List<KlineModel> kcollection, int period, int index, out decimal high, out decimal low)
        {
            high = decimal.MinValue;
            low = decimal.MaxValue;
            for (int i = Math.Max(0, index - period + 1); i <= index; i++)
            {
                high = Math.Max(high, kcollection[i].High);
                low = Math.Min(low, kcollection[i].Low);
            }
        }

        public static decimal SMMA(List<decimal> list, int period, int index)
        {
            decimal num = 0M;
            decimal num2 = 0M;
            int num3 = index - period + 1;
            if (num3 < 0)
            {
                num3 = 0;
            }
            decimal num4 = 0M;
            for (int i = num3; i <= index; i++)
            {
                num4 += list[i];
            }
            int num5 = 1;
            if (index < (period - 1))
            {
                num5 = index + 1;
            }
            else
            {
                num5 = period;
            }
            num2 = num4 / ((decimal)num5);
            // Worked from the window sum. For values 2, 4, 6 with period 3 and index 2: sum 12,
            // mean 4, result (12 - 4 + 6)/3 = 14/3.
            num = ((num4 - num2) + list[index]) / ((decimal)num5);
            return num;
        }
    }

    /// <summary>
    /// CHV
    /// </summary>
    public class CHVChart : ChartBase
    {
        /// <summary>
        /// High - Low for each bar, kept index-aligned with ComputeResult.
        /// </summary>
        private List<decimal> HL = new List<decimal>();

        public CHVChart()
        {
            this.DisplayName = "CHV";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter { Default = 10.0M, Max = 200.0M, Min = 2.0M, Name = "平滑周期", Value = 10.0M });
            this.ParameterCollection.Add(new InputParameter { Value = 10.0M, Min = 2.0M, Name = "ROC周期", Max = 20.0M, Default = 10.0M });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult { DisplayName = "CHV", Name = "CHV", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            // A start beyond the computed results would leave a gap in the per-bar lists, so
            // everything is recomputed from bar 0.
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            // Every per-bar list is cut at num before appending, so entry j of each list still
            // belongs to bar j of KCollection.
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);
            // HL must stay the same length as ComputeResult, because RemoveRange throws
            // ArgumentException if HL holds fewer than num items.
            HL.RemoveRange(num, HL.Count - num);

            var KCollection = ParentSection.KCollection;
            int j;
            // The cast to int truncates any fraction in the parameter value.
            int period = (int)ParameterCollection[0].Value;
            int num4 = (int)ParameterCollection[1].Value;

            //计算平滑数列HL
            for (j = num; j < KCollection.Count; j++)
            {
                // HL is filled for all remaining bars before the second loop, because the EMA at
                // bar j reads HL[0..j].
                KlineModel model = KCollection[j];
                HL.Add(model.High - model.Low);
            }
            //平滑之后再计算ROC
            for (j = num; j < KCollection.Count; j++)
            {
                KlineModel latestModel = KCollection[j];
                // Clamped at 0, so for the first num4 - 1 bars the reference is bar 0, and bar 0
                // itself yields 0 whenever its range is not zero.
                int num6 = j - num4 + 1;
                if (num6 < 0)
                {
                    num6 = 0;
                }
                // Each call restarts the recursion from HL[0], so one bar costs O(j) and a full
                // recompute costs O(n²).
                decimal eMAClose = ChartUitilty.EMA(HL, period, j);
                decimal num7 = ChartUitilty.EMA(HL, period, num6);
                // Divides by the smoothed range num4 - 1 bars back, so with a ROC period of 10,
                // bar 25 is compared with bar 16. If that smoothed range is zero, for example when
                // every bar so far has High equal to Low, the result is 0.
                decimal result = num7 == 0M ? 0M : ((eMAClose - num7) / num7) * 100M;
                List<DrawTypeModel> list2 = new List<DrawTypeModel>();
                Dictionary<string, decimal> item = new Dictionary<string, decimal>();
                List<DrawWordModel> list3 = new List<DrawWordModel>();
                DrawTypeModel model2 = new DrawTypeModel();
                model2.DrawColor = this.OutResultCollection[0].Color;
                model2.Name = "BrokenLine";
                model2.KeyCollection = new List<string>();
                // The draw instruction and the result dictionary both use
                // OutResultCollection[0].Name as their key, so the two stay matched.
                model2.KeyCollection.Add(this.OutResultCollection[0].Name);
                list2.Add(model2);
                item[this.OutResultCollection[0].Name] = result;
                list3.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = result });
                // The three lists are appended together once per bar, which keeps them
                // index-aligned.
                this.DrawTypeCollection.Add(list2);
                this.ComputeResult.Add(item);
                this.DrawWordCollection.Add(list3);
            }
        }
    }

    /// <summary>
    /// DEM
    /// </summary>
    public class DemChart : ChartBase
    {
        private List<decimal> extMaxBuffer = new List<decimal>();
        private List<decimal> extMinBuffer = new List<decimal>();

        public DemChart()
        {
            this.DisplayName = "Dem";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter { Default = 14.0M, Max = 200.0M, Name = "周期", Min = 2.0M, Value = 14.0M });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult { Color = Color.White, Name = "Dem", DisplayName = "Dem" });
        }

        protected override void Compute(int num)
        {
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);
            // Both buffers must stay the same length as ComputeResult, or RemoveRange throws.
            extMaxBuffer.RemoveRange(num, extMaxBuffer.Count - num);
            extMinBuffer.RemoveRange(num, extMinBuffer.Count - num);

            var KCollection = ParentSection.KCollection;
            int period = (int)ParameterCollection[0].Value;
            int j;

            for (j = num; j < KCollection.Count; j++)
            {
                KlineModel model = KCollection[j];
                // Bar 0 has no predecessor, so both buffers get 0 there to keep buffer index j
                // aligned with bar j.
                if (j > 0)
                {
                    // Only rises in High count; a fall is clipped to 0.
                    decimal num4 = model.High - KCollection[j - 1].High;
                    if (num4 < 0M)
                    {
                        num4 = 0M;
                    }
                    extMaxBuffer.Add(num4);
                    // Only drops in Low count; a rise is clipped to 0.
                    num4 = KCollection[j - 1].Low - model.Low;
                    if (num4 < 0M)
                    {
                        num4 = 0M;
                    }
                    extMinBuffer.Add(num4);
                }
                else
                {
                    extMaxBuffer.Add(0M);
                    extMinBuffer.Add(0M);
                }
            }

            for (j = num; j < KCollection.Count; j++)
            {
                decimal result = ChartUitilty.SMA(extMaxBuffer, period, j);
                decimal num6 = ChartUitilty.SMA(extMinBuffer, period, j);
                KlineModel model2 = KCollection[j];
                decimal num7 = result + num6;
                // The share of averaged up-moves in total movement lies between 0 and 1; averages
                // of 3 and 1 give 0.75. A window with no movement yields 0 instead of dividing by
                // zero.
                if (num7 != 0M)
                {
                    num7 = result / num7;
                }
                else
                {
                    num7 = 0M;
                }
                List<DrawTypeModel> list2 = new List<DrawTypeModel>();
                Dictionary<string, decimal> item = new Dictionary<string, decimal>();
                List<DrawWordModel> list3 = new List<DrawWordModel>();
                DrawTypeModel model3 = new DrawTypeModel();
                model3.DrawColor = this.OutResultCollection[0].Color;
                model3.Name = "BrokenLine";
                model3.KeyCollection = new List<string>();
                model3.KeyCollection.Add(this.OutResultCollection[0].Name);
                list2.Add(model3);
                item[this.OutResultCollection[0].Name] = num7;
                list3.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = num7 });
                this.DrawTypeCollection.Add(list2);
                this.ComputeResult.Add(item);
                this.DrawWordCollection.Add(list3);
            }
        }
    }

    /// <summary>
    /// DPOChart
    /// </summary>
    public class DPOChart : ChartBase
    {
        public DPOChart()
        {
            this.DisplayName = "DPO";
        }

        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter { Value = 14.0M, Min = 2.0M, Name = "周期", Max = 200.0M, Default = 14.0M });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult { DisplayName = "DPO", Name = "DPO", Color = Color.White });
        }

        protected override void Compute(int num)
        {
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);

            var KCollection = ParentSection.KCollection;
            int period = (int)ParameterCollection[0].Value;
            for (int i = num; i < KCollection.Count; i++)
            {
                KlineModel latestModel = ParentSection.KCollection[i];
                // Close minus the mean of closes over the last period bars, including this one.
                // The window shrinks near the start, so bar 0 always yields 0.
                decimal result = latestModel.Close - ChartUitilty.SMA(KCollection, period, i);
                List<DrawTypeModel> list2 = new List<DrawTypeModel>();
                Dictionary<string, decimal> item = new Dictionary<string, decimal>();
                List<DrawWordModel> list3 = new List<DrawWordModel>();
                DrawTypeModel model3 = new DrawTypeModel();
                model3.DrawColor = this.OutResultCollection[0].Color;
                model3.Name = "BrokenLine";
                model3.KeyCollection = new List<string>();
                model3.KeyCollection.Add(this.OutResultCollection[0].Name);
                list2.Add(model3);
                item[this.OutResultCollection[0].Name] = result;
                list3.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = result });
                this.DrawTypeCollection.Add(list2);
                this.ComputeResult.Add(item);
                this.DrawWordCollection.Add(list3);
            }
        }
    }
}

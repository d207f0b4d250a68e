/*
 * Computes indicator series over a list of price bars. ChartUtility holds static moving-average
 * and range helpers: some return a whole series and some return one value at an index. The three
 * chart classes call the single-value helpers once per bar. Each chart's Compute(num) cuts its
 * cached per-bar results back to num, then appends one entry for each bar from num to the end of
 * the parent section's bar list. ComputeResult, DrawTypeCollection, DrawWordCollection and any
 * private buffers stay the same length and are indexed by bar. InitParamterResult builds the
 * parameter and output lists that Compute reads by position.
 */
using Galnelix.Trade.Server.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// Static helpers that keep no state between calls and index their lists by position. On an
    /// empty list the whole-series methods return an empty list, while the single-index ones throw
    /// when given a period of at least 1.
    /// </summary>
    internal class ChartUtility
    {
        /// <summary>
        /// Exponential average of the element-wise difference array1[i] - array2[i], seeded with
        /// the first difference. Each new difference is weighted 2/(period+1) and the previous
        /// result (period-1)/(period+1). array2 must be at least as long as array1. With period 3,
        /// differences 4 then 8 give 4, then (8*2 + 2*4)/4 = 6.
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
                    items.Add(((((array1[i] - array2[i]) * 2M) + ((period - 1) * items[i - 1])) / (period + 1)));
                }
            }
            return items;
        }

        /// <summary>
        /// Same exponential average over the raw values, seeded with array[0]. With period 9,
        /// values 10 then 20 give 10, then (40 + 8*10)/10 = 12.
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
                    items.Add(((array[i] * 2M) + ((period - 1) * items[i - 1])) / (period + 1));
                }
            }
            return items;
        }

        /// <summary>
        /// Exponential average of each bar's Close, using the same seed and weights as the list
        /// overload.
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
                    items.Add(((kCollection[i].Close * 2M) + ((period - 1) * items[i - 1])) / (period + 1));
                }
            }
            return items;
        }

        /// <summary>
        /// Replays the recurrence from bar 0 through index, so the result matches element index of
        /// the series overload. Each call costs index steps, so calling it once per bar makes a
        /// full pass grow with the square of the bar count.
        /// </summary>
        public static decimal EMA(List<KlineModel> kCollection, int period, int index)
        {
            if (index == 0)
            {
                return kCollection[0].Close;
            }
            else
            {
                decimal ema = kCollection[0].Close;
                for (int i = 1; i <= index; i++)
                {
                    ema = ((kCollection[i].Close * 2M) + ((period - 1) * ema)) / (period + 1);
                }
                return ema;
            }
        }

        /// <summary>
        /// List version of the single-index exponential average. CHVChart calls it twice per bar,
        /// once at the bar and once at its reference bar, and each call replays from element 0.
        /// </summary>
        public static decimal EMA(List<decimal> array, int period, int index)
        {
            if (index == 0)
            {
                return array[0];
            }
            else
            {
                decimal ema = array[0];
                for (int i = 1; i <= index; i++)
                {
                    ema = ((array[i] * 2M) + ((period - 1) * ema)) / (period + 1);
                }
                return ema;
            }
        }

        /// <summary>
        /// Simple moving average of closes as a whole series, built from the previous result
        /// instead of re-summing each window.
        /// </summary>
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
                    items.Add(((items[i - 1] * i) + kcollection[i].Close) / (i + 1));
                }
                else
                {
                    // The window slides: the close leaving it is taken out, the new one added.
                    items.Add((((items[i - 1] * period) - kcollection[i - period].Close) + kcollection[i].Close) / period);
                }
            }
            return items;
        }

        /// <summary>
        /// Same running-mean-then-sliding-window average, over a decimal list.
        /// </summary>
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
                    items.Add(((items[i - 1] * i) + list[i]) / (i + 1));
                }
                else
                {
                    // Recovers the previous window's sum as items[i-1] * period, drops the value
                    // period places back and adds the new one. With period 3 and values 1, 2, 3,
                    // 4, at i = 3 this gives (2*3 - 1 + 4)/3 = 3.
                    items.Add((((items[i - 1] * period) - list[i - period]) + list[i]) / period);
                }
            }
            return items;
        }

        /// <summary>
        /// Mean of the window of at most period values ending at index, summed directly. The window
        /// is clamped at 0, and count matches the number of values summed. With period 14, index 5
        /// gives start 0 and count 6, while index 20 gives start 7 and count 14.
        /// </summary>
        public static decimal SMA(List<decimal> list, int period, int index)
        {
            int start = index - period + 1;

            if (start < 0)
            {
                start = 0;
            }
            decimal sum = 0M;
            for (int i = start; i <= index; i++)
            {
                sum += list[i];
            }
            int count;
            if (index < (period - 1))
            {
                count = index + 1;
            }
            else
            {
                count = period;
            }
            return sum / count;
        }

        /// <summary>
        /// Bar-close version of the windowed mean. DPOChart calls it once per bar.
        /// </summary>
        public static decimal SMA(List<KlineModel> kcollection, int period, int index)
        {
            int start = index - period + 1;
            if (start < 0)
            {
                start = 0;
            }
            decimal sum = 0M;
            for (int i = start; i <= index; i++)
            {
                sum += kcollection[i].Close;
            }
            int count;
            if (index < (period - 1))
            {
                count = index + 1;
            }
            else
            {
                count = period;
            }
            return sum / count;
        }

        /// <summary>
        /// Same windowed mean, but of each bar's midpoint (High + Low) / 2; a bar with High 12 and
        /// Low 8 contributes 10.
        /// </summary>
        public static decimal SMA_MEDIAN(List<KlineModel> kcollection, int period, int index)
        {
            int start = index - period + 1;
            if (start < 0)
            {
                start = 0;
            }
            decimal sum = 0M;
            for (int i = start; i <= index; i++)
            {
                sum += (kcollection[i].High + kcollection[i].Low) / 2M;
            }
            int count;
            if (index < (period - 1))
            {
                count = index + 1;
            }
            else
            {
                count = period;
            }
            return sum / count;
        }

        /// <summary>
        /// Highest High and lowest Low over the window of at most period bars ending at index.
        /// </summary>
        public static void HighLow(List<KlineModel> kcollection, int period, int index, out decimal high, out decimal low)
        {
            // Seeded with the opposite extremes so the first bar in the window replaces both. If
            // period is below 1 the loop does not run, and these seeds are returned as they are.
            high = decimal.MinValue;
            low = decimal.MaxValue;
            for (int i = Math.Max(0, index - period + 1); i <= index; i++)
            {
                high = Math.Max(high, kcollection[i].High);
                low = Math.Min(low, kcollection[i].Low);
            }
        }

        /// <summary>
        /// Takes the same clamped window sum as SMA, subtracts the window mean once, adds
        /// list[index] again and divides by the window count. With period 3 and values 1, 2, 3 at
        /// index 2: sum 6, mean 2, result (6 - 2 + 3)/3 = 7/3.
        /// </summary>
        public static decimal SMMA(List<decimal> list, int period, int index)
        {
            int start = index - period + 1;
            if (start < 0)
            {
                start = 0;
            }
            decimal sum = 0M;
            for (int i = start; i <= index; i++)
            {
                sum += list[i];
            }
            int count;
            if (index < (period - 1))
            {
                count = index + 1;
            }
            else
            {
                count = period;
            }
            decimal mean = sum / count;
            return ((sum - mean) + list[index]) / count;
        }
    }

    /// <summary>
    /// CHV
    /// </summary>
    public class CHVChart : ChartBase
    {
        /// <summary>
        /// Per-bar High minus Low, kept aligned with the bar list by index. It is cut with the
        /// cached results so the exponential averages can re-read it from element 0.
        /// </summary>
        private List<decimal> HL = new List<decimal>();

        public CHVChart()
        {
            this.DisplayName = "CHV";
        }

        /// <summary>
        /// Parameter 0 is the smoothing period and parameter 1 the lookback for the rate of change.
        /// Compute reads both by position and casts them to int, which drops any fraction.
        /// </summary>
        public override void InitParamterResult()
        {
            this.ParameterCollection = new List<InputParameter>();
            this.ParameterCollection.Add(new InputParameter { Default = 10.0M, Max = 200.0M, Min = 2.0M, Name = "平滑周期", Value = 10.0M });
            this.ParameterCollection.Add(new InputParameter { Value = 10.0M, Min = 2.0M, Name = "ROC周期", Max = 20.0M, Default = 10.0M });
            this.OutResultCollection = new List<OutResult>();
            this.OutResultCollection.Add(new OutResult { DisplayName = "CHV", Name = "CHV", Color = Color.White });
        }

        /// <summary>
        /// num is the first bar to recompute. If it lies past the cached results the gap cannot be
        /// resumed, so everything is rebuilt from bar 0. With 100 cached entries, num 95 keeps
        /// entries 0 to 94 and recomputes from 95, while num 120 recomputes all.
        /// </summary>
        protected override void Compute(int num)
        {
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            // All four lists are cut at the same point, which relies on their equal length;
            // RemoveRange throws if any list is shorter than num.
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);
            HL.RemoveRange(num, HL.Count - num);

            var KCollection = ParentSection.KCollection;
            int j;
            int period = (int)ParameterCollection[0].Value;
            int rocPeriod = (int)ParameterCollection[1].Value;

            //计算平滑数列HL
            for (j = num; j < KCollection.Count; j++)
            {
                // Fills HL through the last bar before the second loop, which reads HL elements 0
                // through j for each bar.
                KlineModel model = KCollection[j];
                HL.Add(model.High - model.Low);
            }
            //平滑之后再计算ROC
            for (j = num; j < KCollection.Count; j++)
            {
                // Clamped at 0, so for the first rocPeriod - 1 bars the reference is bar 0, and
                // bar 0 itself yields 0 whenever its range is not zero.
                int referenceIndex = j - rocPeriod + 1;
                if (referenceIndex < 0)
                {
                    referenceIndex = 0;
                }
                // Both averages are recomputed from HL[0] for every bar, so a full rebuild costs
                // roughly the square of the bar count.
                decimal smoothedRange = ChartUtility.EMA(HL, period, j);
                decimal referenceRange = ChartUtility.EMA(HL, period, referenceIndex);
                // Divides by the smoothed range rocPeriod - 1 bars back, so with a ROC period of
                // 10, bar 25 is compared with bar 16. If that smoothed range is zero, for example
                // when every bar so far has High equal to Low, the result is 0.
                decimal result = referenceRange == 0M ? 0M : ((smoothedRange - referenceRange) / referenceRange) * 100M;
                List<DrawTypeModel> drawTypes = new List<DrawTypeModel>();
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                DrawTypeModel typeModel = new DrawTypeModel();
                typeModel.DrawColor = this.OutResultCollection[0].Color;
                typeModel.Name = "BrokenLine";
                typeModel.KeyCollection = new List<string>();
                typeModel.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawTypes.Add(typeModel);
                keyValues[this.OutResultCollection[0].Name] = result;
                drawWords.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = result });
                // Each bar gets one line description, one value keyed by the output name and one
                // label. All three are appended in the same iteration, which keeps their lengths
                // equal to HL as the next truncation needs.
                this.DrawTypeCollection.Add(drawTypes);
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);
            }
        }
    }

    /// <summary>
    /// DEM
    /// </summary>
    public class DemChart : ChartBase
    {
        /// <summary>
        /// Per-bar rise of High over the previous bar's High, floored at zero.
        /// </summary>
        private List<decimal> extMaxBuffer = new List<decimal>();
        /// <summary>
        /// Per-bar fall of Low below the previous bar's Low, floored at zero.
        /// </summary>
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

        /// <summary>
        /// Uses the same truncate-and-append scheme as CHVChart, and also cuts both move buffers so
        /// they stay aligned with the bars.
        /// </summary>
        protected override void Compute(int num)
        {
            if (num > ComputeResult.Count)
            {
                num = 0;
            }
            ComputeResult.RemoveRange(num, ComputeResult.Count - num);
            DrawTypeCollection.RemoveRange(num, DrawTypeCollection.Count - num);
            DrawWordCollection.RemoveRange(num, DrawWordCollection.Count - num);
            extMaxBuffer.RemoveRange(num, extMaxBuffer.Count - num);
            extMinBuffer.RemoveRange(num, extMinBuffer.Count - num);

            var KCollection = ParentSection.KCollection;
            int period = (int)ParameterCollection[0].Value;
            int j;

            for (j = num; j < KCollection.Count; j++)
            {
                KlineModel model = KCollection[j];
                // Bar 0 has no previous bar, so both of its moves are recorded as 0. For a later
                // bar, a High of 105 after 100 records 5 upward, and a Low that rises records 0
                // downward.
                if (j > 0)
                {
                    decimal move = model.High - KCollection[j - 1].High;
                    if (move < 0M)
                    {
                        move = 0M;
                    }
                    extMaxBuffer.Add(move);
                    move = KCollection[j - 1].Low - model.Low;
                    if (move < 0M)
                    {
                        move = 0M;
                    }
                    extMinBuffer.Add(move);
                }
                else
                {
                    extMaxBuffer.Add(0M);
                    extMinBuffer.Add(0M);
                }
            }

            for (j = num; j < KCollection.Count; j++)
            {
                // Windowed means of the two buffers over at most period bars ending at j, with
                // fewer bars near the start.
                decimal upAverage = ChartUtility.SMA(extMaxBuffer, period, j);
                decimal downAverage = ChartUtility.SMA(extMinBuffer, period, j);
                // The share of upward movement in total movement lies between 0 and 1; an average
                // rise of 0.6 and fall of 0.2 give 0.75. A window with no movement either way,
                // such as bar 0 alone, gives 0 instead of dividing by zero.
                decimal dem = upAverage + downAverage;
                if (dem != 0M)
                {
                    dem = upAverage / dem;
                }
                else
                {
                    dem = 0M;
                }
                List<DrawTypeModel> drawTypes = new List<DrawTypeModel>();
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                DrawTypeModel typeModel = new DrawTypeModel();
                typeModel.DrawColor = this.OutResultCollection[0].Color;
                typeModel.Name = "BrokenLine";
                typeModel.KeyCollection = new List<string>();
                typeModel.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawTypes.Add(typeModel);
                keyValues[this.OutResultCollection[0].Name] = dem;
                drawWords.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = dem });
                this.DrawTypeCollection.Add(drawTypes);
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);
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

        /// <summary>
        /// Same truncate-and-append scheme as the other charts, with no private buffers.
        /// </summary>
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
                // Close minus the mean close over at most period bars ending at this same bar.
                // With period 3 and closes 10, 11, 12, the mean at bar 2 is 11 and the result is
                // 1. Bar 0 always gives 0 for any period of at least 1, because its window holds
                // only itself.
                decimal result = latestModel.Close - ChartUtility.SMA(KCollection, period, i);
                List<DrawTypeModel> drawTypes = new List<DrawTypeModel>();
                Dictionary<string, decimal> keyValues = new Dictionary<string, decimal>();
                List<DrawWordModel> drawWords = new List<DrawWordModel>();
                DrawTypeModel typeModel = new DrawTypeModel();
                typeModel.DrawColor = this.OutResultCollection[0].Color;
                typeModel.Name = "BrokenLine";
                typeModel.KeyCollection = new List<string>();
                typeModel.KeyCollection.Add(this.OutResultCollection[0].Name);
                drawTypes.Add(typeModel);
                keyValues[this.OutResultCollection[0].Name] = result;
                drawWords.Add(new DrawWordModel { DrawColor = this.OutResultCollection[0].Color, Name = this.OutResultCollection[0].Name, Value = result });
                this.DrawTypeCollection.Add(drawTypes);
                this.ComputeResult.Add(keyValues);
                this.DrawWordCollection.Add(drawWords);
            }
        }
    }
}

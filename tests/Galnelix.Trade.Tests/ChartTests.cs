/*
 * Checks the indicator charts made by ChartFactory against a fixed six-bar series. Compute builds
 * a chart by name, writes its parameters by position, attaches it to a Section over the bars and
 * refreshes it. The theory compares one bar's outputs with values worked out by hand. The facts
 * cover bars with no range, a refresh that starts at a changed bar, and painting every chart in
 * Names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Trade.TradeClient.Configure.Chart;
using Xunit;

namespace Galnelix.Trade.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// Every name ChartFactory is expected to accept; the refresh and painting tests loop over
        /// all of them.
        /// </summary>
        internal static readonly string[] Names = { "KChart", "MA", "ADX", "Bands", "StdDev", "SAR", "Env", "ASI", "MassIndex", "W_AD", "ATR", "CHV", "Dem", "DPO", "Bars", "Bulls", "Momentum", "MACD", "OsMA", "ROC", "RSI", "RVI", "Stoch", "WPR", "CCI", "AC", "Alligator", "Awesome", "KDJ" };

        internal static List<KlineModel> Bars(params decimal[][] ohlc)
        {
            // Bar i gets time 1000 + i * 604800, so the times rise strictly in list order.
            return ohlc.Select((v, i) => new KlineModel { time = (uint)(1000 + i * 604800), Open = v[0], High = v[1], Low = v[2], Close = v[3] }).ToList();
        }

        internal static List<KlineModel> Series()
        {
            // Closes run 11, 13, 12, 14, 13, 11; the hand-worked values below are all computed
            // from this series.
            return Bars(new[] { 10m, 12, 9, 11 }, new[] { 11m, 14, 10, 13 }, new[] { 13m, 13, 11, 12 }, new[] { 12m, 15, 12, 14 }, new[] { 14m, 16, 13, 13 }, new[] { 13m, 14, 10, 11 });
        }

        /// <summary>
        /// Parameters are written before the chart joins the section and is refreshed, and the
        /// refresh flag is true exactly when some were given; with none, the chart keeps the
        /// defaults ProduceChart gave it.
        /// </summary>
        private static ChartBase Compute(string name, List<KlineModel> bars, params decimal[] parameters)
        {
            ChartBase chart = ChartFactory.ProduceChart(name);
            for (int i = 0; i < parameters.Length; i++)
            {
                chart.ParameterCollection[i].Value = parameters[i];
            }
            new Section { KCollection = bars, Width = 400, Height = 200 }.AddChart(chart);
            chart.Refresh(0, parameters.Length > 0);
            return chart;
        }

        /// <summary>
        /// Each row gives the chart name, its parameters in order, the bar index, and pairs of
        /// output key and expected value.
        /// </summary>
        public static IEnumerable<object[]> HandValues()
        {
            // name, parameters, bar, output, value worked out by hand on Series()
            yield return new object[] { "ADX", new[] { 3m }, 5, new[] { "ADX", "68.253968", "PlusDI", "18.75", "MinusDI", "46.875" } };
            // Closes 14, 13, 11 have mean 12.666667; their squared deviations sum to 4.666667,
            // which divided by 3 is 1.555556 with square root 1.247219, so the population form is
            // expected.
            yield return new object[] { "StdDev", new[] { 3m }, 5, new[] { "StdDev", "1.247219" } };
            yield return new object[] { "SAR", new decimal[0], 4, new[] { "SAR", "9.548" } };
            yield return new object[] { "SAR", new decimal[0], 5, new[] { "SAR", "16" } };
            yield return new object[] { "ASI", new decimal[0], 5, new[] { "ASI", "0.1945055" } };
            yield return new object[] { "W_AD", new decimal[0], 5, new[] { "W_AD", "-2" } };
            // True ranges of the last three bars are 3, 3 and 4 (bar 5: 14 - 10, with the previous
            // close 13 inside that range), and their plain mean is 3.333333.
            yield return new object[] { "ATR", new[] { 3m }, 5, new[] { "ATR", "3.333333" } };
            yield return new object[] { "ROC", new[] { 3m }, 5, new[] { "ROC", "-8.333333" } };
            yield return new object[] { "RSI", new[] { 3m }, 5, new[] { "RSI", "25" } };
            yield return new object[] { "RVI", new[] { 3m }, 5, new[] { "RVI", "0.132075", "Signal", "0.272123" } };
            yield return new object[] { "Stoch", new[] { 3m, 2, 2 }, 5, new[] { "K", "27.272727", "D", "43.636364" } };
            // The highest high of the last three bars is 16, the lowest low 10 and the close 11:
            // -(16 - 11) / (16 - 10) * 100 = -83.333333.
            yield return new object[] { "WPR", new[] { 3m }, 5, new[] { "WPR", "-83.333333" } };
            yield return new object[] { "AC", new decimal[0], 5, new[] { "UP", "0.306667", "Down", "0" } };
            yield return new object[] { "Alligator", new[] { 3m, 2, 2, 1, 2, 0 }, 5, new[] { "Jaw", "12.833333", "Teeth", "14.25", "Lips", "12.625" } };
            // KChart passes each bar's own prices through, here those of bar 5.
            yield return new object[] { "KChart", new decimal[0], 5, new[] { "Open", "13", "High", "14", "Low", "10", "Close", "11" } };
            yield return new object[] { "MA", new[] { 3m, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, 2, new[] { "MA3", "12" } };
            // (14 + 13 + 11) / 3; the row above checks bar 2 with (11 + 13 + 12) / 3 = 12.
            yield return new object[] { "MA", new[] { 3m, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, 5, new[] { "MA3", "12.666667" } };
            // middle is the three-bar mean of the closes, and up lies two standard deviations
            // above it: 12.666667 + 2 * 1.247219 = 15.161105.
            yield return new object[] { "Bands", new[] { 3m }, 5, new[] { "up", "15.161105", "middle", "12.666667" } };
            // The second parameter acts as a percentage: 12.666667 * 1.001 = 12.679333 and
            // 12.666667 * 0.999 = 12.654.
            yield return new object[] { "Env", new[] { 3m, 0.1m }, 5, new[] { "up", "12.679333", "down", "12.654" } };
            yield return new object[] { "CHV", new[] { 3m, 3 }, 5, new[] { "CHV", "20.652174" } };
            yield return new object[] { "Dem", new[] { 3m }, 5, new[] { "Dem", "0.5" } };
            // Equals bar 5's close 11 minus the three-bar mean 12.666667.
            yield return new object[] { "DPO", new[] { 3m }, 5, new[] { "DPO", "-1.666667" } };
            yield return new object[] { "Bars", new[] { 3m }, 5, new[] { "Bars", "2" } };
            yield return new object[] { "Bulls", new[] { 3m }, 5, new[] { "Bulls", "-2" } };
            yield return new object[] { "Momentum", new[] { 3m }, 5, new[] { "Momentum", "78.571429" } };
            yield return new object[] { "MACD", new[] { 6m, 3, 2 }, 5, new[] { "DIFF", "-0.098352", "DEA", "0.096196", "MACD", "-0.389096" } };
            yield return new object[] { "OsMA", new[] { 3m, 6, 2 }, 5, new[] { "osMA", "-0.194548" } };
            yield return new object[] { "CCI", new[] { 3m }, 5, new[] { "CCI", "-60" } };
            yield return new object[] { "Awesome", new decimal[0], 5, new[] { "UP", "0.383333", "Down", "0" } };
            yield return new object[] { "KDJ", new[] { 3m }, 5, new[] { "K", "37.621399", "D", "36.66118", "J", "39.541838" } };
            yield return new object[] { "MassIndex", new[] { 3m, 3, 3 }, 5, new[] { "MassIndex", "3.06165" } };
        }

        [Theory]
        [MemberData(nameof(HandValues))]
        public void Chart_ComputesHandWorkedValues(string name, decimal[] parameters, int bar, string[] expected)
        {
            ChartBase chart = Compute(name, Series(), parameters);
            // Every bar, including those before a period is filled, gets a result, a draw-type
            // list and a word entry.
            Assert.Equal(6, chart.ComputeResult.Count);
            Assert.Equal(6, chart.DrawTypeCollection.Count);
            Assert.Equal(6, chart.DrawWordCollection.Count);
            for (int i = 0; i < expected.Length; i += 2)
            {
                // Keys sit at even positions with their values after them; both sides are rounded
                // to 5 decimal places before comparing, so a hand value needs that many correct
                // digits.
                Assert.Equal(double.Parse(expected[i + 1]), (double)chart.ComputeResult[bar][expected[i]], 5);
            }
        }

        [Fact]
        public void LeadingBarsWithoutRange_GiveZeroInsteadOfDividingByZero()
        {
            // The first two bars have high equal to low, so any range-based ratio at bar 1 has a
            // zero denominator; these charts must store 0 there.
            List<KlineModel> bars = Bars(new[] { 10m, 10, 10, 10 }, new[] { 10m, 10, 10, 10 }, new[] { 11m, 14, 10, 13 });
            foreach (string name in new[] { "CHV", "MassIndex" })
            {
                ChartBase chart = Compute(name, bars);
                Assert.Equal(3, chart.ComputeResult.Count);
                Assert.Equal(0m, chart.ComputeResult[1][name]);
            }
        }

        [Fact]
        public void Refresh_FromChangedBar_MatchesFullCompute()
        {
            foreach (string name in Names)
            {
                List<KlineModel> bars = Series();
                // The chart is first computed on five bars. Bar 4 is then replaced by a new object
                // with the prices Series()[4] already had, and the sixth bar is appended, so after
                // Refresh(4) the result must equal a full compute on Series().
                bars.RemoveAt(5);
                ChartBase chart = Compute(name, bars);
                bars[4] = new KlineModel { time = bars[4].time, Open = 14, High = 16, Low = 13, Close = 13 };
                bars.Add(Series()[5]);
                chart.Refresh(4);

                ChartBase full = Compute(name, Series());
                Assert.Equal(full.ComputeResult.Count, chart.ComputeResult.Count);
                for (int i = 0; i < full.ComputeResult.Count; i++)
                {
                    Assert.Equal(full.ComputeResult[i], chart.ComputeResult[i]);
                    // Draw types are compared per bar by name and color only.
                    Assert.Equal(full.DrawTypeCollection[i].Select(t => t.Name + t.DrawColor), chart.DrawTypeCollection[i].Select(t => t.Name + t.DrawColor));
                }
            }
        }

        [Fact]
        public void EveryFactoryName_MakesAChartThatDrawsInASection()
        {
            // An unknown name yields null rather than throwing.
            Assert.Null(ChartFactory.ProduceChart("Unknown"));
            List<KlineModel> bars = Series();
            foreach (string name in Names)
            {
                ChartBase chart = ChartFactory.ProduceChart(name);
                Assert.NotNull(chart);
                Section section = new Section { KCollection = bars, Left = 0, Top = 0, Width = 200, Height = 100 };
                section.AddChart(chart);
                using (Bitmap bitmap = new Bitmap(200, 100))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    section.Paint(g);
                    Color background = GlobalSingleton.CreateInstance().SysSettingColor.BackgroudColor;
                    bool drawn = false;
                    // Looks for any pixel that differs from the configured background color,
                    // scanning x from 10 and y from 20 to 98 of the 200 by 100 bitmap.
                    for (int x = 10; x < 200 && !drawn; x++)
                    {
                        for (int y = 20; y < 99 && !drawn; y++)
                        {
                            drawn = bitmap.GetPixel(x, y).ToArgb() != background.ToArgb();
                        }
                    }
                    Assert.True(drawn, name + " drew nothing");
                }
                // Bar 5 must have outputs, and the declared output names and the keys computed for
                // that bar are tied by set containment.
                Assert.NotEmpty(chart.ComputeResult[5].Keys);
                Assert.Subset(new HashSet<string>(chart.OutResultCollection.Select(o => o.Name)), new HashSet<string>(chart.ComputeResult[5].Keys));
            }
        }
    }
}

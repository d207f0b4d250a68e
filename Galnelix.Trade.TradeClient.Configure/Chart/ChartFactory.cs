/*
 * Maps an indicator name to a new instance of the matching ChartBase subclass. Matching is an
 * exact, case-sensitive string switch, and any name not listed returns null, so callers must check
 * the result. Every call creates a fresh instance, so each chart keeps its own buffers and cached
 * results. The keys are not always the chart's DisplayName: "Bands" creates BandChart, whose
 * DisplayName is "Band", and "Bars" and "Bulls" create charts with Chinese display names. Callers
 * therefore have to use these keys, not display names.
 */
namespace Galnelix.Trade.TradeClient.Configure.Chart {
	/// <summary>
	/// 指标生成工厂
	/// </summary>
	public class ChartFactory
	{
        /// <summary>
        /// 根据图形名称 生成对应的图形
        /// </summary>
        public static ChartBase ProduceChart(string name)
        {
            // Stays null when no case matches.
            ChartBase chart = null;

            // The switch has no default branch, so an unknown or differently cased name falls
            // through and returns null.
            switch (name)
            {
                case "KChart":
                    chart = new KChart();
                    break;
                case "MA":
                    chart = new MAChart();
                    break;
                case "ADX":
                    chart = new ADXChart();
                    break;
                // The key is "Bands", while BandChart sets its DisplayName to "Band".
                case "Bands":
                    chart = new BandChart();
                    break;
                case "StdDev":
                    chart = new StdDevChart();
                    break;
                case "SAR":
                    chart = new SARChart();
                    break;
                case "Env":
                    chart = new EnvChart();
                    break;

                case "ASI":
                    chart = new ASIChart();
                    break;
                case "MassIndex":
                    chart = new MassIndexChart();
                    break;
                case "W_AD":
                    chart = new W_ADChart();
                    break;
                case "ATR":
                    chart = new ATRChart();
                    break;
                case "CHV":
                    chart = new CHVChart();
                    break;
                case "Dem":
                    chart = new DemChart();
                    break;
                case "DPO":
                    chart = new DPOChart();
                    break;
                // "Bars" creates BarsChart, which subtracts the average from the High. "Bulls"
                // creates BullsChart, which subtracts it from the Low.
                case "Bars":
                    chart = new BarsChart();
                    break;
                case "Bulls":
                    chart = new BullsChart();
                    break;
                case "Momentum":
                    chart = new MomentumChart();
                    break;
                // The key "MACD" creates MACDDChart.
                case "MACD":
                    chart = new MACDDChart();
                    break;
                case "OsMA":
                    chart = new OsMAChart();
                    break;
                case "ROC":
                    chart = new ROCChart();
                    break;
                case "RSI":
                    chart = new RSIChart();
                    break;
                case "RVI":
                    chart = new RVIChart();
                    break;
                case "Stoch":
                    chart = new StochChart();
                    break;
                case "WPR":
                    chart = new WPRChart();
                    break;
                case "CCI":
                    chart = new CCIChart();
                    break;
                case "AC":
                    chart = new ACChart();
                    break;
                case "Alligator":
                    chart = new AlligatorChart();
                    break;
                case "Awesome":
                    chart = new AwesomeChart();
                    break;
                case "KDJ":
                    chart = new KDJChart();
                    break;




            }


            // Returns either a new, unconfigured chart or null.
            return chart;

        }
	}
}

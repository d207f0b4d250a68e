/*
 * Output model carrying one DataCode's buy and sell delegate points, stop-get and stop-lose points
 * and two holding-count limits, serialized whole to JSON by ToJson.
 */
using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
    public class ConfigeModel_out : ModelOutBase
    {
        public string DataCode { get; set; }
        public decimal BuyDelegatePoint { get; set; }
        public decimal SellDelegatePoint { get; set; }
        public decimal StopGetPoint { get; set; }
        public decimal StopLosePoint { get; set; }
        public decimal MaxHasCount { get; set; }
        public decimal PerMaxHasCount { get; set; }



        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

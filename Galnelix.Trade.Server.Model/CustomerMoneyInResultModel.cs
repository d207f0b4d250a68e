/*
 * Plain result model with out_trade_no, transaction_id, total_fee and discount; ToString is
 * overridden to return its JSON form instead of the type name.
 */
namespace Galnelix.Trade.Server.Model
{
   public class CustomerMoneyInResultModel
    {
        public string out_trade_no { get; set; }
        public string transaction_id { get; set; }
        public decimal total_fee { get; set; }
        public string discount { get; set; }
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

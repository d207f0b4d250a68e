/*
 * Output model for a money-in attempt: a success flag plus a Data string, both written to JSON by
 * ToJson.
 */
using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
   public class CustomerMoneyInModel_out:ModelOutBase
    {
        public bool IsSucc { get; set; }
        public string Data { get; set; }
        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

/*
 * Output model describing a customer's bank binding. It holds a bind flag, the customer and true
 * names, the ID number and the bank type, name, holder and card, and ToJson serializes all of
 * these with Json.NET.
 */
using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
    public class CustomerBindResultModel_out : ModelOutBase
    {
        public bool IsBind { get; set; }
        public string CustomerName { get; set; }
        public string TrueName { get; set; }
        public string IDNum { get; set; }
        public int BankType { get; set; }
        public string BankName { get; set; }
        public string BankUserName { get; set; }
        public string BankCard { get; set; }


        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

/*
 * Output model for one money-out row with customer, bank name, holder, card, amount, input time
 * and note. FinishTime is a string while Inputtime is a DateTime, so ToJson writes the two in
 * different ways.
 */
using Galnelix.Framework.WinFormMVC;
using System;

namespace Galnelix.Trade.Server.Model
{
    public class CustomerMoneyOutListModel_out : ModelOutBase
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string BankName { get; set; }
        public string BankUserName { get; set; }
        public string BankCard { get; set; }
        public decimal Money { get; set; }
        public DateTime Inputtime { get; set; }
        public string FinishTime { get; set; }
        public string Note { get; set; }



        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

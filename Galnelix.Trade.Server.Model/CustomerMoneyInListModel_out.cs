/*
 * Output model for one row of a money-in list: customer id and name, amount, input time and finish
 * time, all written to JSON by ToJson.
 */
using System;
using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
    public class CustomerMoneyInListModel_out : ModelOutBase
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal Money { get; set; }
        public DateTime Inputtime { get; set; }
        public DateTime FinishTime { get; set; }

        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

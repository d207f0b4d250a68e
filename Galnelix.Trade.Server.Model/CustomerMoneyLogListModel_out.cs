/*
 * Output model for one money-log row: customer id and name, amount, input time, note and IP, with
 * all public properties serialized by ToJson through Json.NET.
 */
using Galnelix.Framework.WinFormMVC;
using System;

namespace Galnelix.Trade.Server.Model
{
    public class CustomerMoneyLogListModel_out : ModelOutBase
    {

        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal Money { get; set; }
        public DateTime InputTime { get; set; }
        public string Note { get; set; }

        public string IP { get; set; }
        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

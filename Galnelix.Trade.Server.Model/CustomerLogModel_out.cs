/*
 * Output model for one customer log entry, holding the customer id and name, an integer type, the
 * input time, the IP and a note; ToJson serializes it with Json.NET.
 */
using Galnelix.Framework.WinFormMVC;
using System;

namespace Galnelix.Trade.Server.Model
{
    public class CustomerLogModel_out : ModelOutBase
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int Type { get; set; }
        public DateTime Inputtime { get; set; }
        public string IP { get; set; }
        public string Note { get; set; }


        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

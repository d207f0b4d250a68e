/*
 * Input model for binding a bank card. Validate checks the raw request parameters and records each
 * problem in an error dictionary keyed by parameter name, and it returns true only when that
 * dictionary ends up empty.
 */
using Galnelix.Framework.WinFormMVC;
using System.Collections.Generic;
using System.Linq;

namespace Galnelix.Trade.Server.Model
{
  public  class CustomerBindModel_in:ModelInBase
    {
        public int BankType { get; set; }
        public string BankName { get; set; }
        public string BankCard { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "BankType", errorMessageDictionary);
            Validation.Require(paramDictionary, "BankName", errorMessageDictionary);
            Validation.Require(paramDictionary, "BankCard", errorMessageDictionary);

            Validation.Max(paramDictionary, "BankName", 100, errorMessageDictionary);
            Validation.Min(paramDictionary, "BankName", 5, errorMessageDictionary);

            Validation.Max(paramDictionary, "BankCard", 25, errorMessageDictionary);
            Validation.Min(paramDictionary, "BankCard", 10, errorMessageDictionary);

            // The integer check on BankType runs only when no earlier presence or length check
            // recorded an error, so a request that fails those checks gets no BankType parse
            // message.
            if (errorMessageDictionary.Count == 0)
            {
                int d;
                if (!int.TryParse(paramDictionary["BankType"], out d))
                {
                    errorMessageDictionary["BankType"] = "请选择银行";
                }
            }


            return errorMessageDictionary.Count == 0;
        }
    }
}

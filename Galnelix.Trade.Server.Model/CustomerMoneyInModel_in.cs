/*
 * Input model for a money-in request. Validate requires BankType and Money, then checks that
 * BankType parses as an integer and Money as a positive decimal, and returns true only when no
 * error was recorded.
 */
using Galnelix.Framework.WinFormMVC;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
    public  class CustomerMoneyInModel_in: ModelInBase
    {
        public int BankType { get; set; }
        public decimal Money { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "BankType", errorMessageDictionary);
            Validation.Require(paramDictionary, "Money", errorMessageDictionary);
            if (errorMessageDictionary.Count == 0)
            {
                int bankType;
                if (!int.TryParse(paramDictionary["BankType"], out bankType))
                {
                    errorMessageDictionary["BankType"] = "选择错误";
                }
                decimal money;
                if (!decimal.TryParse(paramDictionary["Money"], out money))
                {
                    errorMessageDictionary["Money"] = "金额输入错误";
                }
                // If Money fails to parse, TryParse leaves money at 0, so this check also fires
                // and its message replaces the parse message; an input of "-5" parses but is
                // rejected here.
                if (money <= 0)
                {
                    errorMessageDictionary["Money"] = "入金金额必须大于0元";
                }
            }
            return errorMessageDictionary.Count == 0;
        }
    }
}

/*
 * Validates the PhoneNum entry of a request: the base call supplies the error dictionary, a
 * presence check and a pair of bound checks add to it, and success means it stayed empty.
 */
using Galnelix.Framework.WinFormMVC;
using System.Collections.Generic;
using System.Linq;

namespace Galnelix.Trade.Server.Model
{
   public class CustomerSendCodeModel_in:ModelInBase
    {
        public string PhoneNum { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "PhoneNum", errorMessageDictionary);
            // Max and Min are given the same bound, 11, so together they admit only that single
            // value.
            Validation.Max(paramDictionary, "PhoneNum", 11, errorMessageDictionary);
            Validation.Min(paramDictionary, "PhoneNum", 11, errorMessageDictionary);

            // Entries recorded by the base call count as well, so they fail the request even when
            // PhoneNum passes.
            return errorMessageDictionary.Count == 0;
        }
    }
}

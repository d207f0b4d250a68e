/*
 * Input model carrying a single integer Id. Validate requires the Id parameter and, if no error
 * was recorded, checks that it parses as an int, so "12" passes while "abc" or "99999999999" fails
 * with the parameter message.
 */
using Galnelix.Framework.WinFormMVC;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
   public class IDModel_in:ModelInBase
    {
        public int Id { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "Id", errorMessageDictionary);
            if (errorMessageDictionary.Keys.Count == 0)
            {
                int id;
                if (!int.TryParse(paramDictionary["Id"], out id))
                {
                    errorMessageDictionary["Id"] = "参数有误";
                }
            }
            return errorMessageDictionary.Keys.Count == 0;
        }
    }
}

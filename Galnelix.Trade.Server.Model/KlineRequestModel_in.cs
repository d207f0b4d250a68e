/*
 * Validates a request made of StartTime, Type and Code: the base call supplies the error
 * dictionary, Require records any absent key, and only when nothing has been recorded are
 * StartTime and Type test-parsed, each failure adding its own message.
 */
using Galnelix.Framework.WinFormMVC;
using System;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
   public  class KlineRequestModel_in:ModelInBase
    {
        public uint StartTime { get; set; }
        public int Type { get; set; }
        public string Code { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "StartTime", errorMessageDictionary);
            Validation.Require(paramDictionary, "Code", errorMessageDictionary);
            Validation.Require(paramDictionary, "Type", errorMessageDictionary);
            // Code only goes through Require and is not parsed any further.
            if (errorMessageDictionary.Keys.Count == 0)
            {
                uint time;
                // uint parsing rejects negatives such as -1 and anything above 4294967295, which
                // matches the unsigned StartTime property.
                if (!uint.TryParse(paramDictionary["StartTime"], out time))
                {
                    errorMessageDictionary["StartTime"] = "时间出现错误";
                }
                int type;
                // Type accepts any int, so 0 or -7 pass, while "2.0" fails.
                if (!int.TryParse(paramDictionary["Type"], out type))
                {
                    errorMessageDictionary["Type"] = "类型出错!";
                }
            }

            // This returns true only for an empty dictionary, so a message from the base call also
            // makes the request fail.
            return errorMessageDictionary.Count == 0;
        }
    }
}

/*
 * Input model for a paged query over a date range. Validate first requires startDate, endDate,
 * Page and PageSize. If none of those checks recorded an error, it then tries to parse each value
 * and stores a message under the key of every value that fails.
 */
using Galnelix.Framework.WinFormMVC;
using System;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
    public class DatetimeModel_in:ModelInBase
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime startDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime endDate { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// 每页数目
        /// </summary>
        public int PageSize { get; set; }

        public override bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            base.Validate(paramDictionary, out errorMessageDictionary);

            Validation.Require(paramDictionary, "startDate", errorMessageDictionary);
            Validation.Require(paramDictionary, "endDate", errorMessageDictionary);
            Validation.Require(paramDictionary, "Page", errorMessageDictionary);
            Validation.Require(paramDictionary, "PageSize", errorMessageDictionary);
            // Parsing runs only when no earlier check recorded an error; every parse is then
            // attempted, so one call can report several bad fields together.
            if (errorMessageDictionary.Keys.Count== 0)
            {
                DateTime start;
                // DateTime.TryParse uses the current culture, so which date formats are accepted
                // depends on the server's settings.
                if(!DateTime.TryParse(paramDictionary["startDate"],out start))
                {
                    errorMessageDictionary["startDate"] = "请输入正确的时间";
                }
                DateTime end;
                if(!DateTime.TryParse(paramDictionary["endDate"], out end))
                {
                    errorMessageDictionary["endDate"] = "请输入正确的时间";
                }
                int page;
                if(! int.TryParse(paramDictionary["Page"],out page))
                {
                    errorMessageDictionary["Page"] = "页数不对";
                }
                int pageSize;
                // PageSize reuses the Page message; any integer passes here, including 0 or
                // negative values.
                if(! int.TryParse(paramDictionary["PageSize"], out pageSize))
                {
                    errorMessageDictionary["PageSize"]="页数不对";
                }
            }

            // Returns true only when neither the Require calls nor the parse steps added an entry.
            return errorMessageDictionary.Keys.Count == 0;
        }

    }
}

/*
 * Input model for a paged date-range query filtered by an integer Type. Validate requires all five
 * parameters, and if nothing failed it parses each one and stores a message under the key of any
 * that fails. The result is true only when the error dictionary is empty.
 */
using Galnelix.Framework.WinFormMVC;
using System;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
  public  class DatetimeTypeModel_in: ModelInBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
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

            Validation.Require(paramDictionary, "Type", errorMessageDictionary);
            Validation.Require(paramDictionary, "startDate", errorMessageDictionary);
            Validation.Require(paramDictionary, "endDate", errorMessageDictionary);
            Validation.Require(paramDictionary, "Page", errorMessageDictionary);
            Validation.Require(paramDictionary, "PageSize", errorMessageDictionary);
            // The parse block is skipped as soon as any requirement error exists, so a request
            // missing Type gets no parse messages for the other fields.
            if (errorMessageDictionary.Keys.Count == 0)
            {
                DateTime start;
                // Both dates go through culture-dependent DateTime.TryParse, so which formats pass
                // depends on the server's current culture.
                if (!DateTime.TryParse(paramDictionary["startDate"], out start))
                {
                    errorMessageDictionary["startDate"] = "请输入正确的时间";
                }
                DateTime end;
                if (!DateTime.TryParse(paramDictionary["endDate"], out end))
                {
                    errorMessageDictionary["endDate"] = "请输入正确的时间";
                }
                int page;
                if (!int.TryParse(paramDictionary["Page"], out page))
                {
                    errorMessageDictionary["Page"] = "页数不对";
                }
                int pageSize;
                // Like Page, PageSize accepts any integer, including 0 or negative values, and
                // both share the same message.
                if (!int.TryParse(paramDictionary["PageSize"], out pageSize))
                {
                    errorMessageDictionary["PageSize"] = "页数不对";
                }
                int type;
                // Type is checked last, but every check runs, so its message can appear alongside
                // date or page errors; any integer, including 0, is accepted.
                if (!int.TryParse(paramDictionary["Type"], out type))
                {
                    errorMessageDictionary["Type"] = "请选择正确的类型";
                }
            }

            // True only when no Require or parse step added an entry.
            return errorMessageDictionary.Keys.Count == 0;
        }
    }
}

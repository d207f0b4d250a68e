/*
 * Output models for list and page results; ListModel_out carries a typed item list and serializes
 * itself to JSON with Json.NET.
 */
using Galnelix.Framework.WinFormMVC;
using System.Collections.Generic;

namespace Galnelix.Trade.Server.Model
{
    /// <summary>
    /// 列表结果
    /// </summary>
    public class ListModel_out<T> : ModelOutBase
    {
        /// <summary>
        /// Starts as an empty list, so a result with no items serializes as an empty array rather
        /// than null.
        /// </summary>
        public List<T> ItemCollection { get; set; } = new List<T>();

        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// 分页结果
    /// </summary>
    public class PageResultModel_out<T> : ModelOutBase
    {
    }
}

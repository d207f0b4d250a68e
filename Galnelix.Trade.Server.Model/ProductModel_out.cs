/*
 * Output models for a product and a product category, each turning its own public properties into
 * JSON through Json.NET's SerializeObject.
 */
using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
    /// <summary>
    /// 商品
    /// </summary>
    public class ProductModel_out : ModelOutBase
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public string Name { get; set; }
        public string DataCode { get; set; }
        /// <summary>
        /// 0 为可交易
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Serializes every public property of this instance, Status included, with no serializer
        /// settings passed.
        /// </summary>
        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// 商品类别
    /// </summary>
    public class ProductCategoryModel_out : ModelOutBase
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

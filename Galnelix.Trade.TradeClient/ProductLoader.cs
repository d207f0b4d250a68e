/*
 * Fetches product categories and then products through two named FuncCall requests and stores the
 * replies in the shared GlobalSingleton. Each request gets a fresh FuncCall with its own result
 * and error handlers. The category reply is stored as received. The product reply is spread into
 * lookups by category, data code and id, plus a list of the products whose status is 0. Callers
 * learn outcomes only through the LoadErr, LoadCategorySucc and LoadProductSucc events, each
 * raised only when it has a subscriber.
 */
using System.Collections.Generic;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;

namespace Galnelix.Trade.TradeClient
{
    public class ProductLoader
    {
        /// <summary>
        /// 加载错误
        /// </summary>
        public event NoticeHandler LoadErr;

        /// <summary>
        /// 加载商品类别成功
        /// </summary>
        public event NoticeHandler LoadCategorySucc;

        /// <summary>
        /// 加载商品成功
        /// </summary>
        public event NoticeHandler LoadProductSucc;

        /// <summary>
        /// Shared state, fetched once in the constructor and written by both result handlers.
        /// </summary>
        private GlobalSingleton globalSingleton;

        /// <summary>
        /// 构造商品加载
        /// </summary>
        public ProductLoader()
        {
            this.globalSingleton = GlobalSingleton.CreateInstance();

        }

        /// <summary>
        /// 执行商品加载。
        /// </summary>
        public void Load()
        {
            //加载类别
            this.LoadCategory();

            //然后加载商品
            this.LoadProduct();
        }

        /// <summary>
        /// 加载类别。
        /// </summary>
        public void LoadCategory()
        {
            // A new FuncCall per load, so handlers attached here never pile up across repeated
            // loads.
            FuncCall<ModelInBase, ListModel_out<ProductCategoryModel_out>> funcCall
                = new FuncCall<ModelInBase, ListModel_out<ProductCategoryModel_out>>();

            ModelInBase mi = new ModelInBase();

            Dictionary<string, string> errDic;
            // Subscribed before Call, so a reply that arrives at once is not lost.
            funcCall.FuncError += new FuncErrorHandler(funcCall_FuncError);
            funcCall.FuncResult += new FuncResultHandler<ListModel_out<ProductCategoryModel_out>>(funcCall_FuncResult);
            funcCall.Call("ProductCategoryLoader", mi, out errDic);

            // Errors returned through errDic raise LoadErr with a fixed text rather than the
            // entries themselves; errors delivered through FuncError carry the server's message
            // instead.
            if (errDic.Count > 0)
            {
                if (this.LoadErr != null)
                {
                    this.LoadErr("加载错误");  
                }
            }
        }

        /// <summary>
        /// 加载商品。
        /// </summary>
        public void LoadProduct()
        {
            FuncCall<ModelInBase, ListModel_out<ProductModel_out>> funcCall
                = new FuncCall<ModelInBase, ListModel_out<ProductModel_out>>();

            ModelInBase mi = new ModelInBase();

            Dictionary<string, string> errDic;
            funcCall.FuncError += new FuncErrorHandler(productFuncCall_FuncError);
            funcCall.FuncResult += new FuncResultHandler<ListModel_out<ProductModel_out>>(productFuncCall_FuncResult);
            funcCall.Call("ProductLoader", mi, out errDic);

            if (errDic.Count>0)
            {
                if (this.LoadErr!=null)
                {
                    this.LoadErr("加载错误");
                }
            }
        }

        private void productFuncCall_FuncResult(ListModel_out<ProductModel_out> result)
        {
            // The category and code dictionaries are replaced by new objects, but the id
            // dictionary is cleared in place. Code still holding the old category or code
            // dictionary keeps the previous data, while a held id dictionary sees the new
            // contents.
            this.globalSingleton.CategoryProductDictionary = new Dictionary<int, List<ProductModel_out>>();
            this.globalSingleton.ProductCodeDictionary = new Dictionary<string, List<ProductModel_out>>();
            this.globalSingleton.ProductIDDictionary.Clear();

            this.globalSingleton.TradingProductCollection = new List<ProductModel_out>();

            // Products that share a CategoryId or DataCode share one list: for example, two
            // products in category 3 give one entry holding both. A repeated Id overwrites the
            // earlier one, so the last product with that Id wins.
            foreach (ProductModel_out productModel in result.ItemCollection)
            {
                if (!this.globalSingleton.CategoryProductDictionary.ContainsKey(productModel.CategoryId))
                {
                    this.globalSingleton.CategoryProductDictionary[productModel.CategoryId] = new List<ProductModel_out>();
                }
                if (!this.globalSingleton.ProductCodeDictionary.ContainsKey(productModel.DataCode))
                {
                    this.globalSingleton.ProductCodeDictionary[productModel.DataCode] = new List<ProductModel_out>();
                }
                this.globalSingleton.CategoryProductDictionary[productModel.CategoryId].Add(productModel);
                this.globalSingleton.ProductCodeDictionary[productModel.DataCode].Add(productModel);

                this.globalSingleton.ProductIDDictionary[productModel.Id] = productModel;

                //归集交易商品。
                if (productModel.Status == 0)
                {
                    this.globalSingleton.TradingProductCollection.Add(productModel);
                }
            }

            // Raised only after every lookup has been rebuilt, so subscribers can read them all.
            if (this.LoadProductSucc!=null)
            {
                this.LoadProductSucc("OK");
            }
        }

        private void productFuncCall_FuncError(ErrorModel_out error)
        {
            if (this.LoadErr != null)
            {
                this.LoadErr(error.ErrorMsg);
            }
        }

        private void funcCall_FuncResult(ListModel_out<ProductCategoryModel_out> result)
        {
            // The reply object is stored as it is, with no indexing.
            this.globalSingleton.ProductCategoryCollection = result;

            if (this.LoadCategorySucc!=null)
            {
                this.LoadCategorySucc("OK");                
            }
        }

        /// <summary>
        /// Handled the same way as product errors: the server's message goes straight to LoadErr.
        /// </summary>
        private void funcCall_FuncError(ErrorModel_out error)
        {
            if (this.LoadErr != null)
            {
                this.LoadErr(error.ErrorMsg);
            }
        }
    }
}

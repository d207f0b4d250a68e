/*
 * Checks that server input models accept a valid set of fields and reject one bad value with a
 * message for that field, and that output models keep their values through JSON. InModels supplies
 * each theory case. The theory validates the good pairs first, then validates them again with one
 * pair overridden. RoundTrip writes a model with its own ToJson and reads it back with Json.NET,
 * so each assertion shows that one property kept its value and type.
 */
using System;
using System.Collections.Generic;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Newtonsoft.Json;
using Xunit;

namespace Galnelix.Trade.Tests
{
    public class ServerModelTests
    {
        public static IEnumerable<object[]> InModels()
        {
            // Each row lists, in parameter order, a fresh model, alternating good key/value pairs,
            // the key to break, its bad value and the exact message expected for that key.
            yield return new object[] { new CustomerBindModel_in(), new[] { "BankType", "1", "BankName", "工商银行北京", "BankCard", "6222020200112233" }, "BankName", "工行", "最长不得少于5个字" };
            // The boundary is shown by the pair 0.01 passing and 0 failing with the
            // greater-than-zero message.
            yield return new object[] { new CustomerMoneyInModel_in(), new[] { "BankType", "1", "Money", "0.01" }, "Money", "0", "入金金额必须大于0元" };
            yield return new object[] { new CustomerSendCodeModel_in(), new[] { "PhoneNum", "13800138000" }, "PhoneNum", "138001380001", "最长不得超过11个字" };
            yield return new object[] { new DatetimeModel_in(), new[] { "startDate", "2024-01-02", "endDate", "2024-02-03", "Page", "1", "PageSize", "20" }, "endDate", "x", "数据格式错误" };
            yield return new object[] { new DatetimeTypeModel_in(), new[] { "Type", "2", "startDate", "2024-01-02", "endDate", "2024-02-03", "Page", "1", "PageSize", "20" }, "Type", "a", "数据格式错误" };
            yield return new object[] { new IDModel_in(), new[] { "Id", "5" }, "Id", "12a", "数据格式错误" };
            // An empty Code is still present in the dictionary, so validation sees an empty value
            // rather than a missing key.
            yield return new object[] { new KlineRequestModel_in(), new[] { "StartTime", "1700000000", "Type", "6", "Code", "XAU" }, "Code", "", "不能为空" };
        }

        [Theory]
        [MemberData(nameof(InModels))]
        public void InModelValidate_AcceptsGoodInputAndNamesTheBadField(ModelInBase model, string[] good, string badKey, string badValue, string message)
        {
            Dictionary<string, string> errors;
            // If a good case fails, the joined errors dictionary (printed as [key, value] pairs)
            // is shown in the assertion message.
            Assert.True(model.Validate(WinFormMVCTests.SysFields(good), out errors), string.Join(";", errors));

            // The bad pair comes after the good one, and SysFields assigns pairs in order, so it
            // overwrites the earlier value. For example, "工行" replaces the longer bank name.
            var bad = new List<string>(good) { badKey, badValue };
            Assert.False(model.Validate(WinFormMVCTests.SysFields(bad.ToArray()), out errors));
            // Errors are keyed by the raw field name, and the test expects exactly the message
            // text stored under it.
            Assert.Equal(message, errors[badKey]);
        }

        private static T RoundTrip<T>(T model) where T : ModelOutBase
        {
            // The constraint limits this to ModelOutBase types, so the JSON under test comes from
            // the model's ToJson and not from Json.NET's own serializer.
            return JsonConvert.DeserializeObject<T>(model.ToJson());
        }

        [Fact]
        public void OutModelToJson_ReadsBack()
        {
            Assert.Equal(1.5m, RoundTrip(new ConfigeModel_out { DataCode = "XAU", BuyDelegatePoint = 1.5m, Timestamp = "t1" }).BuyDelegatePoint);
            Assert.Equal("t1", RoundTrip(new ConfigeModel_out { Timestamp = "t1" }).Timestamp);
            Assert.Equal("6222", RoundTrip(new CustomerBindResultModel_out { IsBind = true, BankCard = "6222" }).BankCard);
            Assert.Equal("1.2.3.4", RoundTrip(new CustomerLogModel_out { IP = "1.2.3.4", Inputtime = new DateTime(2024, 1, 2) }).IP);
            Assert.Equal(new DateTime(2024, 1, 2), RoundTrip(new CustomerMoneyInListModel_out { FinishTime = new DateTime(2024, 1, 2) }).FinishTime);
            Assert.Equal("{\"a\":1}", RoundTrip(new CustomerMoneyInModel_out { IsSucc = true, Data = "{\"a\":1}" }).Data);
            // Comparing ToString output requires the scale of 12.30m, two decimals, to survive the
            // trip, not just the numeric value.
            Assert.Equal("12.30", RoundTrip(new CustomerMoneyLogListModel_out { Money = 12.30m }).Money.ToString());
            // FinishTime is never set, so reading back null shows it is nullable and is written
            // without a value.
            Assert.Null(RoundTrip(new CustomerMoneyOutListModel_out { BankName = "b" }).FinishTime);
            Assert.Equal(-3m, RoundTrip(new TradingListModel_out { Surplus = -3m, Type = 1 }).Surplus);
            // This model is checked through ToString rather than RoundTrip, so its ToString must
            // produce JSON that Json.NET can read.
            Assert.Equal("b", JsonConvert.DeserializeObject<CustomerMoneyInResultModel>(new CustomerMoneyInResultModel { out_trade_no = "b" }.ToString()).out_trade_no);

            var products = new ListModel_out<ProductModel_out> { Timestamp = "t2" };
            products.ItemCollection.Add(new ProductModel_out { Id = 3, CategoryId = 1, DataCode = "XAU", Name = "黄金", Status = 1 });
            var back = RoundTrip(products);
            Assert.Equal("t2", back.Timestamp);
            Assert.Equal("黄金", back.ItemCollection[0].Name);
            Assert.Equal(1, back.ItemCollection[0].Status);
            // The collection initializer calls Add on the existing ItemCollection, so the property
            // must already hold a list when the model is constructed.
            Assert.Equal("贵金属", RoundTrip(new ListModel_out<ProductCategoryModel_out> { ItemCollection = { new ProductCategoryModel_out { Id = 1, Name = "贵金属" } } }).ItemCollection[0].Name);
        }
    }
}

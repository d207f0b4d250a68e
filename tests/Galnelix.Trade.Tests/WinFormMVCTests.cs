/*
 * Exercises ModelInBase's binding, validation attributes, system-field parsing and ErrorModel_out
 * JSON output. SysFields builds the request dictionary with the five required Sys_ fields.
 * BindError starts from a fully valid SampleModel_in input, applies overriding pairs and returns
 * the single error text. Each Bind case breaks exactly one rule, so the expected message
 * identifies that rule.
 */
using System.Collections.Generic;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Framework.WinFormMVC.Foundation;
using Newtonsoft.Json;
using Xunit;

namespace Galnelix.Trade.Tests
{
    /// <summary>
    /// Each property has its own rule (required with display name and max length, fixed length, min
    /// length, equality with another property). Count has no attribute, so only its integer parse
    /// can fail.
    /// </summary>
    public class SampleModel_in : ModelInBase
    {
        [Required, DisplayName("名称"), MaxLength(5)]
        public string Name { get; set; }
        public int Count { get; set; }
        [Length(6)]
        public string Code { get; set; }
        [MinLength(3)]
        public string Password { get; set; }
        [EqualWith("Password")]
        public string Confirm { get; set; }
    }

    public class WinFormMVCTests
    {
        /// <summary>
        /// Pairs alternate key and value. Later pairs overwrite earlier ones, and a null value
        /// removes the key, which is how missing system fields are simulated. An odd-length array
        /// would index past the end.
        /// </summary>
        internal static Dictionary<string, string> SysFields(params string[] pairs)
        {
            var dict = new Dictionary<string, string> { { "Sys_Controller", "C" }, { "Sys_CustomerId", "0" }, { "Sys_UserName", "u" }, { "Sys_Key", "k" }, { "Sys_Timestamp", "1" } };
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (pairs[i + 1] == null) dict.Remove(pairs[i]); else dict[pairs[i]] = pairs[i + 1];
            }
            return dict;
        }

        private static string BindError(params string[] pairs)
        {
            string err;
            var good = new[] { "Name", "abc", "Count", "7", "Code", "123456", "Password", "pwd", "Confirm", "pwd" };
            var all = new List<string>(good);
            all.AddRange(pairs);
            // A failing Bind returns null and puts one message in err.
            Assert.Null(new SampleModel_in().Bind(SysFields(all.ToArray()), out err));
            return err;
        }

        [Fact]
        public void Bind_FillsPropertiesOrReportsFirstErrorWithDisplayName()
        {
            string err;
            var model = (SampleModel_in)new SampleModel_in().Bind(SysFields("Name", "abc", "Count", "7", "Code", "123456", "Password", "pwd", "Confirm", "pwd"), out err);
            // On success err is an empty string, not null.
            Assert.Equal("", err);
            Assert.Equal(7, model.Count);
            Assert.Equal("abc", model.Name);
            Assert.Equal("C", model.Sys_Controller);

            // A whitespace-only value counts as empty, and the message uses the DisplayName "名称"
            // instead of "Name".
            Assert.Equal("名称不能为空", BindError("Name", "  "));
            Assert.Equal("名称不能多于5个字符", BindError("Name", "abcdef"));
            Assert.Equal("Code只能固定为6个字符", BindError("Code", "12345"));
            // Confirm is changed along with Password, so the equality rule still holds and only
            // the minimum length fails.
            Assert.Equal("Password不能少于3个字符", BindError("Password", "pw", "Confirm", "pw"));
            Assert.Equal("Confirm和Password的值不一致", BindError("Confirm", "other"));
            Assert.Equal("Sys_Controller不能为空", BindError("Sys_Controller", null));
            // The limit for Sys_UserName is 20 characters; 21 'u' characters is the first length
            // that fails.
            Assert.Equal("Sys_UserName最长不得超过20个字", BindError("Sys_UserName", new string('u', 21)));
            // A non-numeric value for an int property gives a format error prefixed with the
            // property name.
            Assert.Equal("Count数据格式错误", BindError("Count", "x"));
        }

        [Fact]
        public void TryParse_CopiesSystemFieldsAndReportsCustomerIdParse()
        {
            ModelInBase model = new ModelInBase();
            // TryParse fills the given instance through the ref parameter and returns true when
            // Sys_CustomerId parses as a number.
            Assert.True(ModelInBase.TryParse(SysFields("Sys_CustomerId", "12"), ref model));
            Assert.Equal(12, model.Sys_CustomerId);
            Assert.Equal("k", model.Sys_Key);

            ModelInBase bad = new ModelInBase();
            Assert.False(ModelInBase.TryParse(SysFields("Sys_CustomerId", "x"), ref bad));
            // A failed parse returns false and leaves Sys_CustomerId at its default of 0.
            Assert.Equal(0, bad.Sys_CustomerId);

            ModelInBase untouched = new ModelInBase();
            Assert.False(ModelInBase.TryParse(SysFields("Sys_Timestamp", null), ref untouched));
            // With Sys_Timestamp missing, even Sys_Controller stays unset, so presence is checked
            // before anything is copied.
            Assert.Null(untouched.Sys_Controller);
        }

        [Fact]
        public void ErrorModelToJson_EscapesQuotesAndBackslashes()
        {
            var error = new ErrorModel_out { ErrorCode = "E1", ErrorMsg = "a\"b\\" };
            string json = error.ToJson();
            // The expected output fixes property order (ErrorCode, ErrorMsg, Timestamp), an empty
            // Timestamp by default, and escaping of the quote and backslash as \" and \\.
            Assert.Equal("{\"ErrorCode\":\"E1\",\"ErrorMsg\":\"a\\\"b\\\\\",\"Timestamp\":\"\"}", json);
            // Reading the JSON back with Json.NET must restore the original quote and backslash
            // exactly.
            Assert.Equal("a\"b\\", JsonConvert.DeserializeObject<ErrorModel_out>(json).ErrorMsg);
        }
    }
}

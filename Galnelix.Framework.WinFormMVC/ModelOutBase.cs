/*
 * Output models are serialized to JSON through ToJson. The base returns null, and ErrorModel_out
 * writes ErrorCode, ErrorMsg and Timestamp as a flat object of string values.
 */
using System.Collections.Generic;
namespace Galnelix.Framework.WinFormMVC
{
     public class ModelOutBase
    {
        private string timestamp;

        public string Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual string ToJson()
        {
            return null;
        }

    }
    public class ErrorModel_out : ModelOutBase
    {
        private string errorCode;

        public string ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
        private string errorMsg;

        public string ErrorMsg
        {
            get { return errorMsg; }
            set { errorMsg = value; }
        }
        /// <summary>
        /// Null fields come out as empty strings, because ToJsonData writes "" for null values.
        /// </summary>
        public override string ToJson()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("ErrorCode", ErrorCode);
            dict.Add("ErrorMsg", ErrorMsg);
            dict.Add("Timestamp", Timestamp);
            return Utility.ToJsonData(dict);
        }
    }
}

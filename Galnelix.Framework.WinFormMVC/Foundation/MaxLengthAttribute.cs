/*
 * Attribute limiting a string to at most Len characters, carrying the message to report when it is
 * longer.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    /// <summary>
    /// 设置验证特性，MaxLength确保字符串长度不多于设定值
    /// </summary>
    public class MaxLengthAttribute : System.Attribute
    {
        private string errorMessage;
        public int Len { get; set; }

        public string ErrorMessage {
            get { return string.IsNullOrEmpty(errorMessage) ? "不能多于" + Len + "个字符" : errorMessage; }
            set { errorMessage = value; }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="maxLen">最大长度限制</param>
        /// <param name="errMsg">错误消息内容</param>
        public MaxLengthAttribute(int maxLen,string errMsg = null)
        {
            // Zero or negative limits are rejected when the attribute is constructed.
            if (maxLen <= 0)
                throw new System.Exception("MaxLength特性中的长度设置不合理");
            // A null errMsg leaves the field empty, so the getter returns generated text
            // containing Len, e.g. maxLen 20 yields a message naming 20 characters.
            this.ErrorMessage = errMsg;
            Len = maxLen;
        }
    }
}

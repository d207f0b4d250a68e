/*
 * Attribute requiring a string to be exactly Len characters long, carrying the message to report
 * when it is not.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    /// <summary>
    /// 设置验证特性，Length特性确保字符串长度为设定长度
    /// </summary>
    public class LengthAttribute : System.Attribute
    {
        private string errorMessage;
        public int Len { get; set; }

        public string ErrorMessage {
            get { return string.IsNullOrEmpty(errorMessage) ? "只能固定为" + Len + "个字符" : errorMessage; }
            set { errorMessage = value; }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="len">设定的长度</param>
        /// <param name="errMsg">错误消息内容</param>
        public LengthAttribute(int len, string errMsg="")
        {
            // Zero or negative lengths are rejected when the attribute is constructed.
            if (len <= 0)
                throw new System.Exception("Length特性中的长度设置不合理");
            // The default errMsg is empty, so the getter falls back to generated text built from
            // Len, e.g. len 6 gives a message naming 6 characters.
            this.ErrorMessage = errMsg;
            Len = len;
        }
    }
}

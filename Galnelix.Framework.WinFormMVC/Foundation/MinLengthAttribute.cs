/*
 * Attribute requiring a string to have at least Len characters, carrying the message to report
 * when it is shorter.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    /// <summary>
    /// 设置验证特性，MinLength特性确保字符串长度不少于设定值
    /// </summary>
    public class MinLengthAttribute : System.Attribute
    {
        private string errorMessage;
        public int Len { get; set; }

        public string ErrorMessage {
            get{ return string.IsNullOrEmpty(errorMessage) ? "不能少于" + Len + "个字符" : errorMessage; }
            set{ errorMessage = value; }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="minLen">设定的长度</param>
        /// <param name="errMsg">错误消息内容</param>
        public MinLengthAttribute(int minLen,string errMsg=null)
        {
            // Zero or negative minimums are rejected when the attribute is constructed.
            if (minLen <= 0)
                throw new System.Exception("MinLength特性中的长度设置不合理");
            // A null errMsg leaves the field empty, so the getter returns generated text
            // containing Len, e.g. minLen 3 yields a message naming 3 characters.
            this.ErrorMessage = errMsg;
            Len = minLen;
        }
    }
}

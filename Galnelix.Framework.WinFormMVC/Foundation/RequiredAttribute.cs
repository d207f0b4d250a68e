/*
 * Attribute marking a property as mandatory, holding the error message to report when it is empty.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    /// <summary>
    /// 提供的Required属性类，指定属性是必填值
    /// </summary>
    public class RequiredAttribute : System.Attribute
    {

        private string errorMessage;

        public string ErrorMessage {
            // A null or empty custom message falls back to built-in text saying the value cannot
            // be empty.
            get{ return string.IsNullOrEmpty(errorMessage) ? "不能为空" : errorMessage; }
            set{ errorMessage = value; }
        }

        public RequiredAttribute(string errMsg = null)
        {
            this.errorMessage = errMsg;
        }
    }
}

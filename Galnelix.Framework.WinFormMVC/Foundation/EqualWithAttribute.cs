/*
 * Attribute naming another property whose value this one must match, with an optional custom error
 * message.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    
    public class EqualWithAttribute : System.Attribute
    {
        private string errorMessage;
        public string TargetPropertyName { get; set; }
        public string ErrorMessage {
            // With no custom message, null or empty, the getter builds one from
            // TargetPropertyName, so it reflects that property's current value.
            get { return string.IsNullOrEmpty(errorMessage) ? "和" + this.TargetPropertyName + "的值不一致" : errorMessage; }
            set { errorMessage = value; }
        }

        public EqualWithAttribute(string targetPropertyName, string errorMsg = null)
        {
            this.TargetPropertyName = targetPropertyName;
            this.errorMessage = errorMsg;
        }
    }
}

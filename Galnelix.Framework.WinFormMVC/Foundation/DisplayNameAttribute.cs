/*
 * Attribute carrying a name fixed at construction, readable through an overridable Name property.
 */
namespace Galnelix.Framework.WinFormMVC.Foundation
{
    public class DisplayNameAttribute : System.Attribute
    {

        string name;

        public DisplayNameAttribute(string name) { this.name = name; }

        public virtual string Name { get { return name; } }
    }
}

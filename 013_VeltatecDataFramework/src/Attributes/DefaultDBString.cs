/*
 * Wraps a string that is fixed at construction. ToString returns it as it is, so the wrapper
 * prints like the text it holds.
 */
namespace Veltatec.Data.Framework.Attributes
{
    public class DefaultDbString
    {
        public string Value {get; private set;}
        
        public DefaultDbString(string value)
        {
            Value = value;
        }
        
        public override string ToString()
        {
            return Value;
        }
    }
}

/*
 * Holds the characters the sequential text format writes after each field value and after the
 * whole entity.
 */
namespace Veltatec.Serialization.Serializers
{
    public class EntityTextSerializerConfig
    {
        public char FieldSeparator { get; set; }
        public char EntitySeparator { get; set; }
        
        public EntityTextSerializerConfig()
        {
            FieldSeparator = '¬';
            EntitySeparator = '§';
        }
    }
}

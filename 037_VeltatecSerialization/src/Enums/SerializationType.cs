/*
 * Lists four serialization formats, numbered from 1, so the default value 0 matches none of them.
 */
namespace Veltatec.Serialization.Enums
{
    public enum SerializationType
    {
        Xml = 1,
        Json = 2,
        Sequential = 3,
        Binary = 4,
    }
}

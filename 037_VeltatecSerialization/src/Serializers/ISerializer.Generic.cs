/*
 * Serializes any object to V and reads a T back from V.
 */
namespace Veltatec.Serialization.Serializers
{
    public interface ISerializer<V>
    {
        V Serialize<T>(T obj);
        T Deserialize<T>(V data);
    }
}

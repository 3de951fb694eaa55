/*
 * Fixes the serialized form to string and adds deserialization by runtime Type.
 */
using System;

namespace Veltatec.Serialization.Serializers
{
    public interface ISerializer : ISerializer<string>
    {
        object Deserialize(string data, Type objectType);
    }
}

/*
 * Turns objects into JSON text with the serializer from SerializerFactory and back again. Compress
 * zips that JSON, and Decompress unzips before deserializing, so Decompress<T>(Compress(obj))
 * rebuilds the value. FormatMetodoNaoSuportado builds the message for a method name the system
 * does not support.
 */
using Veltatec.Base.Utils;
using Veltatec.Serialization.Enums;
using System.Linq;

namespace PelnoDex.PDV.Web.Utils
{
    /// <summary>
    /// Class with utils used by automatic synchronization (integration protocol)
    /// </summary>
    public static class IntegratorUtils
    {
        public static string FormatMetodoNaoSuportado(string name)
        {
            return $"Método '{name}' não suportado no Sistema Gestor.";
        }

        public static byte[] Compress<T>(T obj)
        {
            // A new serializer is created on each call; the cast throws InvalidCastException if
            // the factory returns one that is not string-based.
            var serializer = (Veltatec.Serialization.Serializers.ISerializer<string>)Veltatec.Serialization.Serializers.SerializerFactory.CreateSerializer(SerializationType.Json);
            var data = serializer.Serialize(obj);
            return CompressUtils.Zip(data);
        }

        public static T Decompress<T>(byte[] bytes)
        {
            // Steps run in the reverse order of Compress: unzip to text first, then parse the
            // JSON.
            var data = CompressUtils.UnZip(bytes);
            var serializer = (Veltatec.Serialization.Serializers.ISerializer<string>)Veltatec.Serialization.Serializers.SerializerFactory.CreateSerializer(SerializationType.Json);
            return serializer.Deserialize<T>(data);
        }

        public static T Deserialize<T>(string data)
        {
            var serializer = (Veltatec.Serialization.Serializers.ISerializer<string>)Veltatec.Serialization.Serializers.SerializerFactory.CreateSerializer(SerializationType.Json);
            return serializer.Deserialize<T>(data);
        }
    }
}

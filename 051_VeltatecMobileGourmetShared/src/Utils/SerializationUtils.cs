/*
 * Converts objects to and from JSON with Newtonsoft and adds a zipped byte form through
 * CompressUtils. Both directions register an IsoDateTimeConverter with RoundtripKind, so a
 * DateTime keeps its Kind across a round trip. Compress calls Serialize and then Zip, and
 * Decompress reverses those steps.
 */
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;
using System.IO;

namespace Veltatec.Mobile.Gourmet.Shared.Utils
{
    public static class SerializationUtils
    {
        public static T Deserialize<T>(string data)
        {
            // Both readers are disposed after parsing; a null data string throws in the
            // StringReader constructor.
            using (var sr = new StringReader(data))
            using (var jr = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Add(new IsoDateTimeConverter() { DateTimeStyles = DateTimeStyles.RoundtripKind });
                return serializer.Deserialize<T>(jr);
            }
        }

        public static string Serialize<T>(T obj)
        {
            using (var stringWriter = new StringWriter())
            {
                var jsonSerializer = new JsonSerializer();
                jsonSerializer.Converters.Add(new IsoDateTimeConverter() { DateTimeStyles = DateTimeStyles.RoundtripKind });
                jsonSerializer.Serialize(stringWriter, obj);
                return stringWriter.ToString();
            }
        }

        public static byte[] Compress<T>(T obj)
        {
            string json = Serialize(obj);
            return CompressUtils.Zip(json);
        }

        public static T Decompress<T>(byte[] data)
        {
            string json = CompressUtils.UnZip(data);
            // An empty or null unzipped string returns default(T), which is null for classes,
            // instead of trying to parse it.
            if (!string.IsNullOrEmpty(json))
                return Deserialize<T>(json);
            else
                return default;
        }
    }
}

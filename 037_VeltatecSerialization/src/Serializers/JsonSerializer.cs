/*
 * Wraps Newtonsoft.Json behind the project's serializer interfaces. Every call builds a new
 * Newtonsoft serializer with an ISO date converter set to round-trip kind, so DateTime values keep
 * their Kind when written and read back. The static helpers create a throwaway instance and
 * delegate to the instance methods.
 */
namespace Veltatec.Serialization.Serializers
{
    using System;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Globalization;

    public class JsonSerializer : ISerializer, ISerializer<string>
    {
        public static string ToJson<T>(T obj)
        {
            var jsonSerializer = new JsonSerializer();
            return jsonSerializer.Serialize<T>(obj);
        }

        public static T ToObject<T>(string obj)
        {
            var jsonSerializer = new JsonSerializer();
            return jsonSerializer.Deserialize<T>(obj);
        }

        public string Serialize<T>(T obj)
        {
            using (var stringWriter = new StringWriter())
            {
                var jsonSerializer = new Newtonsoft.Json.JsonSerializer();

                // RoundtripKind writes and parses ISO 8601 dates while keeping UTC, local or
                // unspecified Kind. All three methods add the same converter so that output and
                // input agree.
                jsonSerializer.Converters.Add(
                    new IsoDateTimeConverter {
                        DateTimeStyles = DateTimeStyles.RoundtripKind
                    }
                );

                jsonSerializer.Serialize(stringWriter, obj);
                return stringWriter.ToString();
            }
        }

        public T Deserialize<T>(string data)
        {
            using (var stringReader = new StringReader(data))
            using (var jsonTextReader = new JsonTextReader(stringReader))
            {
                var jsonSerializer = new Newtonsoft.Json.JsonSerializer();

                jsonSerializer.Converters.Add(
                    new IsoDateTimeConverter {
                        DateTimeStyles = DateTimeStyles.RoundtripKind
                    }
                );

                return jsonSerializer.Deserialize<T>(jsonTextReader);
            }
        }

        /// <summary>
        /// Non-generic form for callers who know the target type only at runtime.
        /// </summary>
        public object Deserialize(string data, Type objectType)
        {
            using (var stringReader = new StringReader(data))
            using (var jsonTextReader = new JsonTextReader(stringReader))
            {
                var jsonSerializer = new Newtonsoft.Json.JsonSerializer();

                jsonSerializer.Converters.Add(
                    new IsoDateTimeConverter {
                        DateTimeStyles = DateTimeStyles.RoundtripKind
                    }
                );

                return jsonSerializer.Deserialize(jsonTextReader, objectType);
            }
        }
    }
}

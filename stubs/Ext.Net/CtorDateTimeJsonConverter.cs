// Stand-in for Ext.NET 1.x CtorDateTimeJsonConverter: writes a date as a JavaScript Date
// constructor, new Date(year, month - 1, day, hour, minute, second), so the client gets a Date.
using System;
using Newtonsoft.Json;

namespace Ext.Net
{
    public class CtorDateTimeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

        public override bool CanRead => false;

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var data = (DateTime)value;
            writer.WriteRawValue(string.Format("new Date({0},{1},{2},{3},{4},{5})", data.Year, data.Month - 1, data.Day, data.Hour, data.Minute, data.Second));
        }
    }
}

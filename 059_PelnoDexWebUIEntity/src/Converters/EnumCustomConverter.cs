/*
 * Writes enums to JSON as their description text and reads them back by parsing the token into the
 * target enum type.
 */
using System;
using Veltatec.Base.Utils;
using Ext.Net;
using Newtonsoft.Json;
using JsonReader = Newtonsoft.Json.JsonReader;

namespace PelnoDex.Web.UI.Entity.Converters
{
    [System.ComponentModel.Description("")]
    public class EnumCustomConverter : ExtJsonConverter
    {
        [System.ComponentModel.Description("")]
        public override bool CanConvert(Type valueType)
        {
            return typeof(System.Enum).IsAssignableFrom(valueType);
        }

        [System.ComponentModel.Description("")]
        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            // If the description is null or not a string, the interpolation falls back to the enum
            // value's own ToString.
            var enumValue = EnumUtils.Description((System.Enum)value) as string ;
            var finalValue = $"{enumValue ?? value}";

            writer.WriteValue(finalValue);
        }

        [System.ComponentModel.Description("")]
        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // Enum.Parse matches member names or numeric text, ignoring case. A null token value
            // throws here.
            return System.Enum.Parse(objectType, reader.Value.ToString(), true);
        }
    }
}

namespace Veltatec.Serialization.Serializers
{
    /// <summary>
    /// JSON text read into an object with the same settings as JsonSerializer.
    /// </summary>
    public static class JsonSerializerExtension
    {
        public static T ToObject<T>(this string json) => JsonSerializer.ToObject<T>(json);
    }
}

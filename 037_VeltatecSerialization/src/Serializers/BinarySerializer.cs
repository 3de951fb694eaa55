/*
 * Turns any object into bytes with BinaryFormatter and back, and adds static helpers that wrap
 * those bytes as Base64 text, optionally compressed with CompressUtils first. Each static helper
 * builds a fresh BinarySerializer and calls its instance Serialize or Deserialize, so calls share
 * no state. Text from Base64StringSerialize is read back by Base64StringDeserialize. Text from
 * SerializeBase64Zipped is read back only by DeserializeBase64Zipped<T>, because the zipped bytes
 * must be unzipped before they can be deserialized.
 */
using Veltatec.Base.Utils;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BinarySer = System.Runtime.Serialization.Formatters.Binary;

namespace Veltatec.Serialization.Serializers
{
	public class BinarySerializer : ISerializer<byte[]>
	{
		public byte[] Serialize<T>(T obj)
		{ 
         using (var ms = new MemoryStream())
         {
            var bf = new BinaryFormatter();

            bf.Serialize(ms, obj);
            // ToArray copies only the bytes written, not the stream's whole buffer, and it runs
            // before the using block disposes the stream.
            return ms.ToArray();
         }
      }

		public T Deserialize<T>(byte[] data)
		{
         using (var ms = new MemoryStream(data))
         {
            var bf = new BinaryFormatter();
            
            // The cast throws InvalidCastException when the stored object is not a T.
            return (T)bf.Deserialize(ms);
         }                     
      }

      /// <summary>
      /// Serializar um objeto em formato string base64.
      /// </summary>
      /// <param name="obj">Objeto a ser serializado.</param>
      /// <returns>String serializada em base64.</returns>
      public static string Base64StringSerialize(object obj)
      {
         // A null object gives null text rather than a serialized null, so a null comes back as
         // null.
         if (obj == null)
         {
            return null;
         }

         byte[] d = new BinarySerializer().Serialize(obj);
         return Convert.ToBase64String(d);
      }

      /// <summary>
      /// Deserializar um objeto.
      /// </summary>
      /// <param name="data">String serializada em base64.</param>
      /// <returns>Objeto deserializado.</returns>
      public static object Base64StringDeserialize(string data)
      {
         // When StringUtils.IsEmpty reports the text empty, null is returned without decoding,
         // which matches the null that Base64StringSerialize gives for a null object.
         if (StringUtils.IsEmpty(data))
         {
            return null;
         }

         // This undoes percent-encoding, so text escaped in transit (such as %2B for + or %3D for
         // =) becomes plain Base64 again. Plain Base64 has no % and passes through unchanged.
         data = Uri.UnescapeDataString(data);

         var d = Convert.FromBase64String(data);
         return new BinarySerializer().Deserialize<object>(d);
      }

      /// <summary>
      /// Serializar um objeto na forma string binária compactada.
      /// </summary>
      /// <param name="obj">Objeto a ser serializado.</param>
      /// <returns>String serializada em base64.</returns>
      public static string SerializeBase64Zipped(object obj)
      {
         if (obj == null)
         {
            return null;
         }

         // Serializar.
         byte[] d = new BinarySerializer().Serialize(obj);

         // Compactar.
         d = CompressUtils.Zip(d);

         // Converter em formato string.
         return Convert.ToBase64String(d);
      }

      /// <summary>
      /// Deserializar um objeto binário compactado, representado por uma string serializada na forma string.
      /// </summary>
      /// <typeparam name="T">Tipo de objeto que será retornado.</typeparam>
      /// <param name="obj">String serializada.</param>
      /// <returns>Tipo deserializado.</returns>
      public static T DeserializeBase64Zipped<T>(string obj)
      {
         // Empty input yields default(T): null for reference types, and zero or false for value
         // types.
         if (StringUtils.IsEmpty(obj))
         {
            return default(T);
         }

         // Converter string serializada em Bytes.
         byte[] d = Convert.FromBase64String(obj);

         // Descompactar Array de bytes.
         d = CompressUtils.UnZipToBytes(d);

         // Deserializar array.
         return new BinarySerializer().Deserialize<T>(d);
      }
   }
}

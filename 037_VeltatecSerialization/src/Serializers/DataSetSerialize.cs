/*
 * Serializes DataSet objects with BinaryFormatter after normalizing each table, and deserializes
 * them back. Serialize<T> does the work, and the typed overloads and the static SerializeDataSet
 * and DeserializeDataSet helpers only forward to it or to Deserialize<T>. Serializing changes the
 * DataSet passed in, because its remoting format, table locales and DateTime column modes are set
 * in place and stay that way after the call.
 */
using Veltatec.Base.Utils;
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Veltatec.Serialization.Serializers
{
   public class DataSetSerialize : ISerializer<byte[]>
	{
		public byte[] Serialize(DataSet dataSet)
      {
         return this.Serialize<DataSet>(dataSet);
      }

		public byte[] Serialize<T>(T obj)
		{
         // Any argument other than a DataSet, including null, reaches the ArgumentException below.
         if (obj is DataSet dataSet)
         {
            // Binary remoting format makes BinaryFormatter write the table contents in binary form
            // rather than as XML.
            dataSet.RemotingFormat = SerializationFormat.Binary;

            foreach (DataTable dataTable in dataSet.Tables)
            {
               // Para manter a consistência da formatação de dados na máquina cliente, não é usado a formatação do Serializer.
               // A formatação de Ex.: DateTime, Decimal, que varia conforme o tipo de região, faria com que ao processar a coluna 
               // no cliente a formatação também seria a mesma do cliente.
               dataTable.Locale = CultureUtils.EN_US;

               foreach (DataColumn dataColumn in dataTable.Columns)
               {
                  // Only columns typed exactly as DateTime are changed, and all other columns keep
                  // their mode.
                  if (dataColumn.DataType == typeof(DateTime))
                  {
                     // Evitar problemas de fuso horário.
                     dataColumn.DateTimeMode = DataSetDateTime.Unspecified;
                  }
               }
            }

            // Serializar o DataSet.
            using (MemoryStream ms = new MemoryStream())
            {
               var bf = new BinaryFormatter();

               bf.Serialize(ms, dataSet);
               return ms.ToArray();
            }
         }
         else
         {
            throw new ArgumentException("O objeto informado não é um DataSet");
         }
      }

      public static byte[] SerializeDataSet(DataSet dataSet)
      {
         return new DataSetSerialize().Serialize(dataSet);
      }

      public T Deserialize<T>(byte[] data)
		{
         using (var ms = new MemoryStream(data))
         {
            var bf = new BinaryFormatter();

            // Unlike Serialize, no DataSet check happens here, so the cast throws
            // InvalidCastException if the payload holds some other type.
            return (T)bf.Deserialize(ms);
         }
      }

      public DataSet Deserialize(byte[] data)
      {
         return this.Deserialize<DataSet>(data);
      }

      public static DataSet DeserializeDataSet(byte[] data)
      {
         return new DataSetSerialize().Deserialize(data);
      }
   }
}

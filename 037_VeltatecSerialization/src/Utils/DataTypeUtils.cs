/*
 * Maps CLR types to the DataType enumeration. The Type overload unwraps Nullable<T> and handles
 * TimeSpan first, then falls back to the TypeCode switch.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Serialization.Serializers;
using System;

namespace Veltatec.Serialization.Utils
{
	public static class DataTypeUtils
	{
      /// <summary>
      /// Obter tipo de dado de objeto a partir de TypeCode de CLI.
      /// </summary>
      public static DataType GetDataType(TypeCode typeCode)
      {
         switch (typeCode)
         {
            // All floating and decimal kinds share FLOAT, and every integral width, signed or
            // unsigned, shares INTEGER.
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
               return DataType.FLOAT;
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
               return DataType.INTEGER;
            case TypeCode.String:
               return DataType.TEXT;
            case TypeCode.DateTime:
               return DataType.DATETIME;
            case TypeCode.Boolean:
               return DataType.BOOLEAN;
            // A single Char maps to ANSITEXT, while String maps to TEXT.
            case TypeCode.Char:
               return DataType.ANSITEXT;
            // Every other code, such as Object, DBNull or Empty, falls back to TEXT.
            default:
               return DataType.TEXT;
         }
      }

      /// <summary>
      /// Obter tipo de dado a partir de um tipo de CLI.
      /// </summary>
      public static DataType GetDataType(Type type)
      {
         if (type == null) throw new ArgumentNullException(nameof(type));

         // Verificar Nullable.
         type = Nullable.GetUnderlyingType(type) ?? type;

         // TimeSpan has TypeCode Object, so it must be caught here, before the switch would turn
         // it into TEXT.
         if (type == typeof(TimeSpan)) return DataType.TIME;

         return GetDataType(Type.GetTypeCode(type));
      }
   }
}

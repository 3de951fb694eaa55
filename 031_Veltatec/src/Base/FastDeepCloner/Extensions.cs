/*
 * Reflection helpers for the deep cloner: typed and untyped attribute lookups on members, a
 * delegate type for making instances, and two checks that mark certain objects and types as
 * internal. The object check counts only enums, while the type check counts a fixed set of
 * primitive, nullable primitive, date, time-span and string types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Veltatec.Base.FastDeepCloner
{
    public static class Extensions  
    {  
        public delegate object CreateInstance(Type type);
        /// <summary>
        /// Looks up by typeof(T), so the cast cannot fail; a member without the attribute gives
        /// null.
        /// </summary>
        public static T GetCustomAttribute<T>(this MemberInfo element) where T : Attribute =>
            (T) element.GetCustomAttribute(typeof(T));

        public static Attribute GetCustomAttribute(this MemberInfo element, Type attributeType)  {
            return Attribute.GetCustomAttribute(element, attributeType);
        }


        public static IEnumerable<Attribute> GetCustomAttributes(this MemberInfo element)  {
            return Attribute.GetCustomAttributes(element);
        }


        /// <summary>
        /// Only enums count here; a boxed int or a string returns false, unlike IsInternalType.
        /// </summary>
        internal static bool IsInternalObject(this Object o) { return o is Enum; }
        /// <summary>
        /// Used only as a lookup set, so the zero values are never read. Nullable forms are listed
        /// on their own because typeof(int?) is a different Type from typeof(int).
        /// </summary>
        static Dictionary<Type, int> typeDict = new Dictionary<Type, int>() {  
        { typeof(Int32) , 0},
        { typeof(Double) , 0},
        { typeof(Single) , 0},
        { typeof(Boolean) , 0},
        { typeof(Decimal) , 0},
        { typeof(Int64) , 0},
        { typeof(DateTime) , 0},
        { typeof(UInt16) , 0},
        { typeof(Int16) , 0},
        { typeof(SByte) , 0},
        { typeof(byte) , 0},
        { typeof(UInt64) , 0},
        { typeof(UInt32) , 0},
        { typeof(Char) , 0},
        { typeof(TimeSpan) , 0},
        { typeof(Decimal?) , 0},
        { typeof(Int32?) , 0},
        { typeof(Double?) , 0},
        { typeof(Single?) , 0},
        { typeof(Boolean?) , 0},
        { typeof(Int64?) , 0},
        { typeof(DateTime?) , 0},
        { typeof(UInt16?) , 0},
        { typeof(Int16?) , 0},
        { typeof(SByte?) , 0},
        { typeof(byte?) , 0},
        { typeof(UInt64?) , 0},
        { typeof(UInt32?) , 0},
        { typeof(Char?) , 0},
        { typeof(TimeSpan?) , 0},
        { typeof(String) , 0},
    };
        /// <summary>
        /// Exact match only: enum types, Guid or any unlisted type return false.
        /// </summary>
        internal static bool IsInternalType(this Type underlyingSystemType)
        {
            return typeDict.ContainsKey(underlyingSystemType);
        }
    }
}

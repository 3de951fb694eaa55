using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Veltatec.Base.Utils
{
    /// <summary>
    /// Enum helpers. Where a type argument T names the enum, it may also be the nullable form of
    /// the enum (Estado?): the underlying enum is used, and an absent value gives null.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// The text of the member's [Description], or the member name when it has none. Null
        /// gives null.
        /// </summary>
        public static string Description(this Enum value)
        {
            if (value == null)
                return null;

            var attribute = GetDescriptionAttribute(value);
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// Description of a nullable enum; null gives null.
        /// </summary>
        public static string Description<T>(this T? value) where T : struct, Enum
        {
            return value.HasValue ? Description((Enum)value.Value) : null;
        }

        /// <summary>
        /// Description for a boxed enum; any other object gives its ToString().
        /// </summary>
        public static string Description(object value)
        {
            if (value is Enum enumValue)
                return Description(enumValue);

            return value?.ToString();
        }

        /// <summary>
        /// The [Description] of the member, or null when the member has none or the value is
        /// not a declared member.
        /// </summary>
        public static DescriptionAttribute GetDescriptionAttribute(Enum value)
        {
            return GetMemberAttribute<DescriptionAttribute>(value);
        }

        /// <summary>
        /// The value given by the member's [DefaultValue], converted to T; default(T) when the
        /// member has none.
        /// </summary>
        public static T GetDefaultValue<T>(Enum value)
        {
            var attribute = GetMemberAttribute<DefaultValueAttribute>(value);
            if (attribute == null || attribute.Value == null)
                return default(T);
            if (attribute.Value is T typed)
                return typed;

            return (T)Convert.ChangeType(attribute.Value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The numeric value: Estado.SP, declared as 35, gives 35.
        /// </summary>
        public static int GetValue(this Enum value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The numeric value as text: a member declared as 55 gives "55". Null gives null.
        /// </summary>
        public static string GetValueAsString(this Enum value)
        {
            return value?.ToString("D");
        }

        /// <summary>
        /// GetValueAsString of a nullable enum; null gives null.
        /// </summary>
        public static string GetValueAsString<T>(this T? value) where T : struct, Enum
        {
            return value.HasValue ? GetValueAsString((Enum)value.Value) : null;
        }

        /// <summary>
        /// The member whose value is value. A value that no member has throws ArgumentException.
        /// </summary>
        public static T GetEnumByValue<T>(this int value)
        {
            return (T)ToEnumValue(typeof(T), value);
        }

        /// <summary>
        /// As GetEnumByValue for int. Null gives null when T is nullable and throws otherwise.
        /// </summary>
        public static T GetEnumByValue<T>(this int? value)
        {
            if (value.HasValue)
                return GetEnumByValue<T>(value.Value);

            return NullValue<T>();
        }

        /// <summary>
        /// The text is the number of the member, for example "55" or " 1 "; the member name is not
        /// accepted. Empty text, text that is not a whole number and a number that no member has
        /// throw ArgumentException (empty text gives null when T is nullable).
        /// </summary>
        public static T GetEnumByValue<T>(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return NullValue<T>();

            if (!long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                throw new ArgumentException($"O valor '{value}' não é um número de {GetEnumType(typeof(T)).Name}.", nameof(value));

            return (T)ToEnumValue(typeof(T), number);
        }

        /// <summary>
        /// Takes a number of any type (a double must be whole), a member of another enum (its
        /// numeric value is used) or a text as in the string overload.
        /// </summary>
        public static T GetEnumByValue<T>(object value)
        {
            if (value == null)
                return NullValue<T>();
            if (value is string text)
                return GetEnumByValue<T>(text);

            return (T)ToEnumValue(typeof(T), ToLong(value));
        }

        /// <summary>
        /// The boxed member of type whose value is value.
        /// </summary>
        public static object GetEnumByValue(this int value, Type type)
        {
            return ToEnumValue(type, value);
        }

        /// <summary>
        /// False, leaving result at default(T), when GetEnumByValue would throw.
        /// </summary>
        public static bool TryGetEnumByValue<T>(string value, out T result)
        {
            result = default(T);
            if (string.IsNullOrWhiteSpace(value))
                return false;
            if (!long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                return false;

            var enumType = GetEnumType(typeof(T));
            var enumValue = Enum.ToObject(enumType, number);
            if (!Enum.IsDefined(enumType, enumValue))
                return false;

            result = (T)enumValue;
            return true;
        }

        /// <summary>
        /// As the out form; result is changed only when the lookup succeeds.
        /// </summary>
        public static bool TryGetEnumByValue<T>(string value, ref T? result) where T : struct
        {
            if (!TryGetEnumByValue(value, out T found))
                return false;

            result = found;
            return true;
        }

        /// <summary>
        /// The member with this name, matched case-sensitively; a numeric text is taken as the
        /// value. An unknown name throws ArgumentException. Empty text gives null when T is
        /// nullable.
        /// </summary>
        public static T GetEnumByName<T>(this string name)
        {
            return GetEnumByName<T>(name, false);
        }

        public static T GetEnumByName<T>(this string name, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(name))
                return NullValue<T>();

            return (T)Enum.Parse(GetEnumType(typeof(T)), name, ignoreCase);
        }

        /// <summary>
        /// The Description of the member named name.
        /// </summary>
        public static string GetEnumByNameAsDescription<T>(string name)
        {
            return Description((Enum)(object)GetEnumByName<T>(name));
        }

        /// <summary>
        /// The member named by the text, or whose number the text holds ("Editar" or "2").
        /// </summary>
        public static T FromString<T>(this string value)
        {
            return GetEnumByName<T>(value);
        }

        /// <summary>
        /// Every member, in ascending order of value.
        /// </summary>
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(GetEnumType(typeof(T))).Cast<T>();
        }

        /// <summary>
        /// The member with the highest value.
        /// </summary>
        public static T GetMax<T>()
        {
            return GetValues<T>().OrderBy(item => ToLong(item)).Last();
        }

        /// <summary>
        /// GetValueAsString of the member with the highest value.
        /// </summary>
        public static string GetMaxValueAsString<T>()
        {
            return GetValueAsString((Enum)(object)GetMax<T>());
        }

        private static Type GetEnumType(Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        private static T NullValue<T>()
        {
            if (Nullable.GetUnderlyingType(typeof(T)) != null)
                return default(T);

            throw new ArgumentException($"Um valor de {typeof(T).Name} deve ser informado.");
        }

        private static long ToLong(object value)
        {
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);

            var number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (number != decimal.Truncate(number))
                throw new ArgumentException($"O valor {value} não é um número inteiro.", nameof(value));

            return decimal.ToInt64(number);
        }

        private static object ToEnumValue(Type type, long value)
        {
            var enumType = GetEnumType(type);
            var enumValue = Enum.ToObject(enumType, value);
            if (!Enum.IsDefined(enumType, enumValue))
                throw new ArgumentException($"O valor {value} não pertence a {enumType.Name}.", nameof(value));

            return enumValue;
        }

        private static TAttribute GetMemberAttribute<TAttribute>(Enum value) where TAttribute : Attribute
        {
            if (value == null)
                return null;

            var name = Enum.GetName(value.GetType(), value);
            if (name == null)
                return null;

            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : (TAttribute)Attribute.GetCustomAttribute(field, typeof(TAttribute));
        }
    }
}

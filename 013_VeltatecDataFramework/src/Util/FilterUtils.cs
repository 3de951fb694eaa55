/*
 * Builds and parses the string keys that identify filter fields, and picks default comparison
 * operators for properties and expressions. A key joins segments, such as a prefix like "All" and
 * an access path, with the dialect's InternalAliasSeparator. It may end with "___" plus a suffix,
 * "0" or "1" for the start and end of a number or date range. The Parse methods detect that suffix
 * with FILTER_SUFFIX_PATTERN, cut the key there and split the rest on the separator, which is
 * treated as a regular-expression pattern, not literal text.
 */
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Veltatec.Data.Framework.Util
{
    public static class FilterUtils
    {
        /// <summary>
        /// Sufixo do campo de filtro principal utilizado em filtros para tipos diferentes de números e datas
        /// </summary>
        public const string FILTER_PRE_SUFFIX = "_";
        public const string FILTER_SUFFIX_SEPARATOR = "___";
        /// <summary>
        /// Sufixo inicial a ser usado em filtros de números e datas
        /// </summary>
        public const string FILTER_SUFFIX_INITIAL = "0";
        /// <summary>
        /// Sufixo final a ser usado em filtros de números e datas
        /// </summary>
        public const string FILTER_SUFFIX_FINAL = "1";

        /// <summary>
        /// Matches word characters, three underscores and more word characters anywhere in the key.
        /// Because \w also matches '_', any "___" between word characters counts as a suffix.
        /// </summary>
        private const string FILTER_SUFFIX_PATTERN = "\\w+___\\w+";

        public static OperatorEnum GetPropertyDefaultOperation(this PropertyInfo property, MatchModeEnum matchMode = MatchModeEnum.START)
        {
            // Only string properties get an operator other than EQUAL. Decimal, nullable types
            // (which report TypeCode Object) and all other types end at the final EQUAL.
            TypeCode typeCode = Type.GetTypeCode(property.PropertyType);
            switch (typeCode)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                    return OperatorEnum.EQUAL;
                case TypeCode.String:
                    switch (matchMode)
                    {
                        case MatchModeEnum.START:
                            return OperatorEnum.LIKE_PREFIX;
                        case MatchModeEnum.EXACT:
                            return OperatorEnum.LIKE;
                        case MatchModeEnum.END:
                            return OperatorEnum.LIKE_SUFIX;
                        case MatchModeEnum.ANY:
                            return OperatorEnum.LIKE_ANY;
                        default:
                            // An unlisted match mode falls back to prefix matching.
                            return OperatorEnum.LIKE_PREFIX;
                    }
                case TypeCode.DateTime:
                    return OperatorEnum.EQUAL;
            }
            return OperatorEnum.EQUAL;
        }

        public static OperatorEnum GetExpressionOperation(Expression<Func<bool>> expression, object value)
        {
            // Only the root node type is read, and value decides the null cases. For example, x ==
            // null gives IS_NULL and x == "abc" gives LIKE, while != with a string stays
            // NOT_EQUAL.
            switch (expression.Body.NodeType)
            {
                case ExpressionType.Equal:
                    if (value == null)
                    {
                        return OperatorEnum.IS_NULL;
                    }

                    if (value is String)
                    {
                        return OperatorEnum.LIKE;
                    }
                    return OperatorEnum.EQUAL;
                case ExpressionType.NotEqual:
                    if (value == null)
                    {
                        return OperatorEnum.IS_NOT_NULL;
                    }
                    return OperatorEnum.NOT_EQUAL;
                case ExpressionType.GreaterThan:
                    return OperatorEnum.GREATER;
                case ExpressionType.GreaterThanOrEqual:
                    return OperatorEnum.GREATER_EQUAL;
                case ExpressionType.LessThan:
                    return OperatorEnum.LESS;
                case ExpressionType.LessThanOrEqual:
                    return OperatorEnum.LESS_EQUAL;
            }
            // Any other root node, such as AndAlso or a method call, gives EQUAL.
            return OperatorEnum.EQUAL;
        }

        public static string GetFilterAccessPathAll(string accessPath)
        {
            return GetFilterAccessPath(accessPath, "All");
        }

        public static string GetFilterAccessPath(string accessPath, Object prefix)
        {
            var separator = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            // With separator "#", prefix "All" and path "Name", this returns "All#Name".
            return string.Format("{0}{1}{2}", prefix, separator, accessPath);
        }

        public static string ParseAccessPathFromFilter(string accessPath, string filterSuffix = FILTER_SUFFIX_SEPARATOR)
        {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            Regex rgxPath = new Regex(FILTER_SUFFIX_PATTERN);
            bool hasSurfix = rgxPath.Match(accessPath).Success;

            if (hasSurfix)
            {
                // Keeps the text before the suffix. filterSuffix is also treated as a regex
                // pattern.
                accessPath = Regex.Split(accessPath, filterSuffix)[0];
            }

            string[] split = Regex.Split(accessPath, delimiter);
            // Example with separator "#": "All#0#Name___1" loses "___1" and splits into All, 0 and
            // Name; skipping two segments returns "Name". A key with one segment returns null.
            if (split.Length > 1)
            {
                // A key with exactly two segments leaves an empty sequence, which gives an empty
                // string.
                return string.Join(delimiter, split.Skip(2));
            }
            return null;
        }

        public static string ParseAccessPathWithCollectionIndexFromFilter(string accessPath, string filterSuffix = FILTER_SUFFIX_SEPARATOR)
        {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            Regex rgxPath = new Regex(FILTER_SUFFIX_PATTERN);
            bool hasSurfix = rgxPath.Match(accessPath).Success;

            if (hasSurfix)
            {
                accessPath = Regex.Split(accessPath, filterSuffix)[0];
            }
            else
            {
                // Without a suffix the key is returned whole, whereas ParseAccessPathFromFilter
                // still strips leading segments.
                return accessPath;
            }

            string[] split = Regex.Split(accessPath, delimiter);
            if (split.Length > 1)
            {
                // Drops only the first segment, so "All#0#Name___1" gives "0#Name".
                return split.Skip(1).Aggregate((i, j) => i + delimiter + j);
            }
            return null;
        }

        public static string ParseFilterSuffixFromFilter(string accessPath, string filterSuffix = FILTER_SUFFIX_SEPARATOR)
        {
            Regex rgxPath = new Regex(FILTER_SUFFIX_PATTERN);
            bool hasSurfix = rgxPath.Match(accessPath).Success;

            if (hasSurfix)
            {
                // "Price___0" gives "0"; a key with no suffix gives an empty string.
                return Regex.Split(accessPath, filterSuffix)[1];
            }
            else
            {
                return "";
            }
        }

        public static string ParseFilterKeyFromFilter(string accessPath, string filterSuffix = FILTER_SUFFIX_SEPARATOR)
        {
            Regex rgxPath = new Regex(FILTER_SUFFIX_PATTERN);
            bool hasSurfix = rgxPath.Match(accessPath).Success;

            if (hasSurfix)
            {
                // "Price___0" gives "Price".
                return Regex.Split(accessPath, filterSuffix)[0];
            }
            else
            {
                return accessPath;
            }
        }

        public static string ParseFilterCollectionIndex(string accessPath)
        {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            string[] parts = Regex.Split(accessPath, delimiter);
            // Returns the second segment, so "All#0#Name" gives "0". A key without the separator
            // throws IndexOutOfRangeException.
            return parts[1];
        }

        public static string ParseFilterCollectionAllIndex(string accessPath)
        {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            string[] parts = Regex.Split(accessPath, delimiter);
            // Returns the first segment, such as "All"; a key without the separator is returned
            // whole.
            return parts[0];
        }
    }
}

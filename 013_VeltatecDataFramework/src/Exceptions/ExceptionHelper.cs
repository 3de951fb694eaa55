/*
 * Holds the framework's message templates and builds exceptions from them. The ThrowException
 * overloads return the exception instead of throwing it, so callers must write throw themselves.
 * The formatting overloads wrap the text in a plain Exception, optionally with an inner exception.
 */
using System;
using Veltatec.Data.Framework.Attributes;

namespace Veltatec.Data.Framework.Exceptions
{
    public class ExceptionHelper
    {
        public const string MESSAGE_COMMAND_WRONG_TYPE = "The type used is wrong. Type used: '{0}'. Type required '{1}'.";
        public const string MESSAGE_CONFIG_PROPERTY_NOT_DEFINED = "The property {0} is not setted.";
        public const string MESSAGE_CONFIG_NO_MAPPED_CLASSES = "No mapped classes found in assembly: {0}";
        public const string MESSAGE_CONFIG_PROPERTY_NOT_EXIST = "The configuration property '{0}' does not exists.";

        public const string MESSAGE_MAPPING_DUPLICATED_PRIMARY_KEY = "The class '{0}' cannot have duplicated primary key. Property: {0}";
        public const string MESSAGE_MAPPING_DUPLICATED_COLUMN_ATTRIBUTE = "The property '{0}' of class '{0}' cannot have duplicated Column attribute.";
        /// <summary>
        /// This is static readonly rather than const because typeof(...).Name is not a compile-time
        /// constant.
        /// </summary>
        public readonly static string MESSAGE_MAPPING_NO_COLUMN_ATTRIBUTE = "The property '{0}' of class '{1}' has no " + typeof(ColumnAttribute).Name + " setted.";
        public const string MESSAGE_MAPPING_NO_COLUMNS = "The class '{0}' has no columns mapping.";
        public const string MESSAGE_MAPPING_NO_PRIMARY_KEY = "The class '{0}' has no primary key mapping.";
        public const string MESSAGE_MAPPING_ENTITY_IS_NOT_MANAGED = "The class '{0}' does not implement the interface IManagedEntity";
        public const string MESSAGE_MAPPING_COLUMN_VALUE_NOT_NULLABLE = "The Value of property '{0}' in entity '{1}' is not nullable.";
        public const string MESSAGE_MAPPING_PRIMARY_KEY_NULL = "The Value of primary key or secondary key '{0}' in entity '{1}' is not nullable.";
        public const string MESSAGE_MAPPING_PROPERTY_IS_NOT_CLASS = "The property '{0}' in entity '{1}' is not a class.";
        public const string MESSAGE_MAPPING_BELONG_TO_FOREIGN_KEY_NULL = "The attribute [BelongTo] of property '{0}' in entity '{1}' is null.";
        public const string MESSAGE_MAPPING_TABLE_ALREADY_ON_INNER_JOIN = "The table '{0}' of entity '{1}' is already on inner join.";
        public const string MESSAGE_MAPPING_TABLE_REFERENCED_ON_INNER_JOIN_IS_NOT_DECLARED = "The table '{0}' of entity '{1}' referenced on inner join is not declared.";
        public const string MESSAGE_MAPPING_QUERY_ONLY_TABLE = "The entity '{0}' is for Query only.";

        public const string MESSAGE_ARGUMENT_NULL = "The argument given is null or empty.";
        public const string MESSAGE_NO_TRANSACTION = "There is no transaction started.";

        /// <summary>
        /// The message goes through string.Format, which throws FormatException if a placeholder
        /// index is at or beyond the number of parameters given.
        /// </summary>
        public static Exception ThrowException(Exception innerException, string message, params object[] parameters)
        {
            return new Exception(string.Format(message, parameters), innerException);
        }

        /// <summary>
        /// Delegates with a null inner exception, so the result has no InnerException.
        /// </summary>
        public static Exception ThrowException(string message, params object[] parameters)
        {
            return ExceptionHelper.ThrowException(null, message, parameters);
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static Exception ThrowException(Exception ex)
        {
            return ex;
        }       
    }
}

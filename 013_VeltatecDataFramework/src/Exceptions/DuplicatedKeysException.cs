/*
 * Reports an entity with duplicated keys, writing its runtime type and PrimaryKey into the
 * message.
 */
using System;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Exceptions
{
    public class DuplicatedKeysException : Exception
    {
        public const string MESSAGE = "Entity with duplicated keys. Type: {0} Key:{1}";

        public DuplicatedKeysException(IManagedEntity entity)
            : base(string.Format(MESSAGE, entity.GetType(), entity.PrimaryKey))
        { }

        /// <summary>
        /// The extra message becomes part of the format string, so any braces in it are parsed by
        /// string.Format.
        /// </summary>
        public DuplicatedKeysException(IManagedEntity entity, string message)
            : base(string.Format(MESSAGE + "\n" + message, entity.GetType(), entity.PrimaryKey))
        { }
    }
}

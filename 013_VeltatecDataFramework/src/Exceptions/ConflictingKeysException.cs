/*
 * Reports an entity whose keys conflict, writing the entity's runtime type and PrimaryKey into the
 * message.
 */
using System;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Exceptions
{
    public class ConflictingKeysException : Exception
    {
        public const string MESSAGE = "Keys with conflict. Type: {0} Key: {1}";

        public ConflictingKeysException(IManagedEntity entity)
            : base(string.Format(MESSAGE, entity.GetType(), entity.PrimaryKey))
        { }

        /// <summary>
        /// The extra message is joined into the format string itself, so any braces in it are read
        /// as format items.
        /// </summary>
        public ConflictingKeysException(IManagedEntity entity, string message)
            : base(string.Format(MESSAGE + "\n" + message, entity.GetType(), entity.PrimaryKey))
        { }
    }
}

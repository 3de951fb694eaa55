/*
 * Reports a foreign key violation, naming the entity's runtime type and PrimaryKey.
 */
using System;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Exceptions
{
    public class ForeignKeyViolationException : Exception
    {
        public const string MESSAGE = "Foreign Key violation.\nType: {0} Key: {1}";

        public ForeignKeyViolationException(IManagedEntity entity)
            : base(string.Format(MESSAGE, entity.GetType(), entity.PrimaryKey))
        { }

        /// <summary>
        /// The message reads: caller text, a blank line, the type and key line, a blank line, then
        /// the inner message. All the parts pass through string.Format together, and ex is not
        /// attached as InnerException. ex must not be null, because ex.Message is read.
        /// </summary>
        public ForeignKeyViolationException(IManagedEntity entity, Exception ex, string message)
            : base(string.Format(message + "\n\n" + MESSAGE + "\n\n" + ex.Message, entity.GetType(), entity.PrimaryKey))
        { }
    }
}

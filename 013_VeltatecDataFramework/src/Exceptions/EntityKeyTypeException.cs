/*
 * Exception that carries only a caller-supplied message and no inner exception.
 */
using System;

namespace Veltatec.Data.Framework.Exceptions
{
    public class EntityKeyTypeException : Exception
    {
        public EntityKeyTypeException(string message)
            : base(message)
        {
        }
    }
}

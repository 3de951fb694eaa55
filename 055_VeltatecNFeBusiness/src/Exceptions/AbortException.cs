/*
 * Marks an operation as aborted, with or without a message, through the standard exception path.
 */
using System;

namespace Veltatec.NFe.Business.Exceptions
{
    public class AbortException : Exception
    {
        public AbortException() : base() { }

        /// <param name="message"></param>
        public AbortException(string message) : base(message) { }
    }
}

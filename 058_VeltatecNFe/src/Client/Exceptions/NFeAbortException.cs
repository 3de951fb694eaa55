/*
 * Exception type with a parameterless and a message constructor, both forwarding to Exception.
 */
using System;

namespace Veltatec.NFe.Client.Exceptions
{
    public class NFeAbortException : Exception
    {
        public NFeAbortException() : base()
        {
        }

        public NFeAbortException(string message) : base(message)
        {
        }
    }
}

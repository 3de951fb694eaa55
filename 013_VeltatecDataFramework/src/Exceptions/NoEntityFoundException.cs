/*
 * Reports that no entity was found, naming only the type's short Name.
 */
using System;

namespace Veltatec.Data.Framework.Exceptions
{
    public class NoEntityFoundException : Exception
    {
        public NoEntityFoundException(Type type)
            : base(string.Format("No entity found. Type: {0}", type.Name))
        { }
    }
}

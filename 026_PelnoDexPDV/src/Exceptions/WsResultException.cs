/*
 * Exception type with the standard constructors plus one that prefixes the message with an entity
 * name and Id.
 */
using System;

namespace PelnoDex.PDV.Exceptions
{
    public class WsResultException : Exception
    {
        public WsResultException()
        {
        }

        public WsResultException(string message) : base(message)
        {
        }

        /// <summary>
        /// ("falhou", "Produto", "7") gives "Entidade: Produto (Id: 7)", then a blank line, then
        /// "falhou".
        /// </summary>
        public WsResultException(string message, string entityName, string id)
            : base("Entidade: " + entityName + " (Id: " + id + ")\n\n" + message)
        {
        }

        public WsResultException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

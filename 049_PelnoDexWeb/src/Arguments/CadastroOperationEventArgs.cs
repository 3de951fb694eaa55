/*
 * Base event data whose one flag lets a handler report whether its operation succeeded.
 */
using System;

namespace PelnoDex.Web.Arguments
{
    public class CadastroOperationEventArgs : EventArgs
    {
        public bool IsOperationOk { get; set; }
    }
}

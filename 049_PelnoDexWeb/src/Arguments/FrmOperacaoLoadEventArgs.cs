using System;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Arguments
{
    /// <summary>
    /// What an operation page gives its master (WMOperacao) when it loads: the title and the entity it
    /// works on, with the entity's serialized key.
    /// </summary>
    public class FrmOperacaoLoadEventArgs : EventArgs
    {
        public string Title { get; set; }

        public PelnoDexEntity EntityInstance { get; set; }

        public string EntityKeyValuesSerialized { get; set; }
    }
}

/*
 * Validation event data: handlers read the operation type and entity manager, and set IsCanceled
 * to reject the form.
 */
using System;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Arguments
{
    public class ValidateFormFieldsEventArgs : EventArgs
    {
        public OperacaoTipoEnum OperacaoTipo { get; set; }  

        public bool IsCanceled { get; set; }

        public IEntityManager EntityManager { get; set; }
    }
}

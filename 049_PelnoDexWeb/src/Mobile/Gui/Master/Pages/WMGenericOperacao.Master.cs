/*
 * Adds the operation type to the master; only subclasses can set it.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using Ext.Net;

namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public class WMGenericOperacao : WMGenericClass
    {
        public OperacaoTipoEnum OperacaoTipoEnum { get; protected set; }
    }
}

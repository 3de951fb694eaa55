/*
 * Carries an operation type and an entity instance to handlers of an unpersisted grid-button
 * event.
 */
using System;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using Ext.Net;

namespace PelnoDex.Web.Arguments
{
    public class CadGridUnpersistentButtonEventArgs : EventArgs
    {
        public OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        public PelnoDexEntity EntityInstance { get; set; }     
    }
}

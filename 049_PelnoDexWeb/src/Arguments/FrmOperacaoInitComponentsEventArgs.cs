/*
 * Event data with a single flag saying whether all buttons are shown.
 */
using System;
using Ext.Net;

namespace PelnoDex.Web.Arguments
{
    public class FrmOperacaoInitComponentsEventArgs : EventArgs
    {
        public bool IsShowAllButtons { get; set; }       
    }
}

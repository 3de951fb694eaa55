/*
 * Event data handing an Ext.Net Toolbar to handlers that configure its buttons.
 */
using System;
using Ext.Net;
namespace PelnoDex.Web.Arguments
{
    public class ConfigureButtonsEventArgs : EventArgs
    {
        public Toolbar Toolbar { get; set; }
    }
}

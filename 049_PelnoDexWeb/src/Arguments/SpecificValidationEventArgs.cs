/*
 * Event data handing a TabPanel to specific-validation handlers.
 */
using System;
using Ext.Net;

namespace PelnoDex.Web.Arguments
{
    public class SpecificValidationEventArgs : EventArgs
    {
        public TabPanel TabPanel { get; set; }
    }
}

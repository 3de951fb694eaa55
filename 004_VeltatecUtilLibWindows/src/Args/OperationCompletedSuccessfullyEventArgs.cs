/*
 * Event payload that carries a web service URL, a status text box, an exception and an application
 * name.
 */
using System;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Args
{
    public class OperationCompletedSuccessfullyEventArgs : EventArgs
    {
        public string WebServiceUrl { get; set; }
        public TextBox TextBoxStatus { get; set; }
        public Exception Exception { get; set; }
        public string ApplicationName { get; set; }
    }
}

using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Lookup of a SearchBox closed; Result is the id chosen, empty when none was.
    /// </summary>
    public class FormSearchCloseEventArgs : EventArgs
    {
        public FormSearchCloseEventArgs(string result)
        {
            Result = result;
        }

        public string Result { get; set; }

        public bool Handled { get; set; }
    }
}

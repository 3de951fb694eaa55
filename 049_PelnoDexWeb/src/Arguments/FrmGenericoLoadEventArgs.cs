/*
 * Base load arguments holding a title, which is virtual so subclasses can redirect it.
 */
using System;
using PelnoDex.Web.Gui.Enumeradores;

namespace PelnoDex.Web.Arguments
{
    public class FrmGenericoLoadEventArgs : EventArgs
    {
        public virtual string Title { get; set; }
    }
}

/*
 * Handler signature that takes a WinConsultaBeforeShowEventArgs and returns nothing.
 */
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;

namespace PelnoDex.Web.UI.Entity.Controls.Delegates
{
    public delegate void WinConsultaBeforeShowEventHandler(WinConsultaBeforeShowEventArgs args);
}

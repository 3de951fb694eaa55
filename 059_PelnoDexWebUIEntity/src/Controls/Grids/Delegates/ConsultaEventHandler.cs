/*
 * Handler signature that takes a ConsultaEventArgs and returns nothing.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Delegates
{
    public delegate void ConsultaEventHandler(ConsultaEventArgs args);
}

/*
 * Delegate type for handlers taking FrmReportLoadEventArgs; it returns void, so results travel
 * through the argument.
 */
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Delegates
{
    public delegate void FrmReportLoadEventHandler(FrmReportLoadEventArgs args);
}

/*
 * Delegate type for handlers taking FrmOperacaoInitComponentsEventArgs; it returns void, so
 * results travel through the argument.
 */
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Delegates
{
    public delegate void FrmOperacaoInitComponentsEventHandler(FrmOperacaoInitComponentsEventArgs args);
}

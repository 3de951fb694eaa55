/*
 * Delegate whose handlers receive a decimal by ref and may change it.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages
{
    public delegate void BeginValidateFormDelegate(ref decimal output);

}

/*
 * Filter kinds numbered from 1, with Vencidas 1, VenceHoje 2 and AVencer 3.
 */
namespace PelnoDex.Web.Enuns
{
    public enum FinanceiroTipoFiltroEnum
    {
        Vencidas = 1,
        VenceHoje, 
        AVencer
    }
}

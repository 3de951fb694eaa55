/*
 * Cookie name keys; members take implicit values 0 to 3 in declaration order.
 */
namespace PelnoDex.Web.Enuns
{
    public enum CookieNameEnum
    {
        UltimaPagina,
        TabPanelPrincipal,
        TabPanelCadastro,
        GridPanelCadastro
    }
}

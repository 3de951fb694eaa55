/*
 * Service kinds 0 to 5, with Outros as the last value.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum ServicoPrestado {
        Telefonia = 0,
        ComunicacaoDados = 1,
        TVAssinatura = 2,
        AcessoInternet = 3,
        Multimidia = 4,
        Outros = 5,
    }
}

using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    /// <summary>
    /// Values follow the numbered list below. There is no zero member, so an unset default(0)
    /// matches no kind.
    /// </summary>
    public enum TipoIntermedioDI
    {
        // 1=Importação por conta própria;
        // 2=Importação por conta e ordem;
        // 3=Importação por encomenda
        [Description("Por Conta Própria")]
        ContaPropria = 1,
        [Description("Por Conta e Ordem")]
        ContaOrdem = 2,
        [Description("Por Encomenda")]
        Encomenda = 3,
    }
}

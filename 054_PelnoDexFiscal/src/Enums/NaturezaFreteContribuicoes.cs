/*
 * Freight nature for contributions with values 0 to 5, then Outras at 9, and no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum NaturezaFreteContribuicoes {
        OperacaoVendaVendedor = 0,
        OperacaoVendaAdquirinte = 1,
        OperacaoCompraCredito = 2,
        OperacaoCompraNaoCredito = 3,
        TransferenciaProdutosAcabados = 4,
        TransferenciaProdutosElaborados = 5,
        Outras = 9,
    }
}

/*
 * Gives each kind of financial operation a fixed number, grouped by range. Some members carry a
 * Portuguese Description for display and the rest carry none, so code reading that attribute finds
 * nothing on members such as Venda or Pix.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Financeiro
{
    /// <summary>
    /// Values are stored and compared as numbers, so never renumber them. Ranges group the kinds:
    /// 0–15 sales and receivables, 101–107 means of payment, 150 returned cheque, 200–203 vouchers,
    /// 498–499 contracts and credit, 501 up purchases and payables.
    /// </summary>
    public enum TipoOperacaoFinanceiraEnum
    {
        /// <summary>
        /// Because Operacao is the zero value, an unset or defaulted field of this type also holds
        /// it.
        /// </summary>
        [Description("Operação")]
        Operacao = 0,
        Venda = 1,
        InclusaoDuplicataReceber = 2,
        InclusaoBoletoReceber = 3,
        InclusaoChequeReceber = 4,
        InclusaoCartaoReceber = 5,
        Recebimento = 6,
        VendaNFe = 7,
        VendaNFCe = 8,
        VendaECF = 9,
        VendaPDV = 10,
        [Description("Nota Fiscal Própria")]
        NFPropria = 11,
        [Description("Nota Fiscal de Devolução")]
        NFPropriaDevolucao = 12,
        [Description("Venda Troco")]
        VendaTroco = 13,
        [Description("Venda Parcial")]
        VendaParcial = 14,
        [Description("Venda Autoatendimento")]
        VendaAutoatendimento = 15,

        /// <summary>
        /// Declaration order does not set the numbers. These two are listed before 101, but
        /// Enum.GetValues sorts members by value, so 498 and 499 come after the vouchers at
        /// 200–203.
        /// </summary>
        ContratoCalsalio = 498,
        AutorizacaoCredito = 499,

        RegistradoraEspecie = 101,
        TesourariaEspecie = 102,
        ContaBancariaEspecie = 103,
        Credito = 104,
        Vale = 105,
        [Description("Crédito de Fornecedor")]
        CreditoFornecedor = 106,
        Pix = 107,
        [Description("Cheque Devolvido")]
        ChequeReceberDevolvido = 150,

        [Description("Vale Manual Venda PDV")]
        ValeManualVendaPDV = 200,
        [Description("Vale Manual")]
        ValeManual = 201,
        PagamentoValeEmDinheiro = 202,
        /// <summary>
        /// A voucher printed again (the voucher page's reprint, logged in ValeCreditoLog).
        /// </summary>
        [Description("Reimpressão de Vale")]
        ReimprimirVale = 203,

        /// <summary>
        /// Payables mirror receivables at an offset of 500: Venda 1 pairs with Compra 501,
        /// InclusaoDuplicataReceber 2 with InclusaoDuplicataPagar 502, and Recebimento 6 with
        /// Pagamento 506.
        /// </summary>
        Compra = 501,
        InclusaoDuplicataPagar = 502,
        InclusaoBoletoPagar = 503,
        InclusaoChequePagar = 504,
        InclusaoCartaoPagar = 505,
        Pagamento = 506,
        [Description("Entrada Estoque")]
        CompraNaoFiscal = 507,
        [Description("Nota Fiscal de Fornecedor")]
        NFFornecedor = 507,
        /// <summary>
        /// Numbers 508 to 513 each give one kind of supplier invoice its own number, and Estorno
        /// follows at 514.
        /// </summary>
        [Description("Nota Fiscal de Energia")]
        NFEnergia = 508,
        [Description("Nota Fiscal de Telecomunicações")]
        NFTelecomunicacoes = 509,
        [Description("Nota Fiscal de Água")]
        NFAgua = 510,
        [Description("Nota Fiscal de Gás")]
        NFGas = 511,
        [Description("Nota Fiscal de Serviço")]
        NFServico = 512,
        [Description("Nota Fiscal de Transporte")]
        NFTransporte = 513,
        [Description("Estorno")]
        Estorno = 514
    }
}

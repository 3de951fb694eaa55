/*
 * Lists cash register entry kinds with explicit numbers from 0 to 35: payment kinds first, then
 * the SANGRIA_ kinds at 20 to 27, then further named kinds up to 35.
 */
namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a cash register entry (non-fiscal receipt, withdrawal, payment kind).
    /// </summary>
    public enum TipoLancamentoEnum
    {
        /// <summary>
        /// Being 0, Normais is the value an unset field of this type holds.
        /// </summary>
        Normais = 0,
        Dinheiro = 1,
        Cheque = 2,
        Cartao = 3,
        CartaoCredito = 4,
        CartaoDebito = 5,
        Prazo = 6,
        Vale = 7,
        Credito = 8,
        Deposito = 9,
        Boleto = 10,
        Pix = 11,
        PixOnline = 12,
        PixQrCodeEstatico = 13,
        PixQrCodeCobranca = 14,
        Credev = 15,
        Carteira = 16,
        Crediario = 17,
        TrocaVales = 18,
        Estorno = 19,
        SANGRIA_DINHEIRO = 20,
        SANGRIA_CHEQUE = 21,
        SANGRIA_CARTAO = 22,
        SANGRIA_VALE = 23,
        SANGRIA_CREDITO = 24,
        SANGRIA_DUPLICATA = 25,
        SANGRIA_BOLETO = 26,
        SANGRIA_PIX = 27,
        OrdinariaCaixaEntregaMalote = 28,
        OrdinariaAutoatendimentoNFCe = 29,
        OrdinariaAutoatendimentoEntregaMalote = 30,
        LiberacaoCaixaEntregaLoja = 31,
        LiberacaoAutoatendimentoEntregaLoja = 32,
        LiberacaoAutoatendimentoBoleto = 33,
        AuditoriaSangriaPix = 34,
        AuditoriaFinalizacao = 35,
        /// <summary>
        /// APrazo is another name for 6, so it equals Prazo and cannot appear beside it as a
        /// separate switch case.
        /// </summary>
        APrazo = Prazo,
    }
}

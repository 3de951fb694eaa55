/*
 * Lists TEF payment modes: eleven canonical modes numbered 0 to 10, four more modes numbered 11 to
 * 14, and alias names equal to a canonical member, so each name the TEF screens use maps onto one
 * value.
 */
namespace PelnoDex.PDV.Business.Enums
{
    public enum ModalidaPagamentoTefEnum
    {
        /// <summary>
        /// Values follow declaration order, so Cheque is 0 and Outros 10; inserting a member shifts
        /// the numbers of all later members.
        /// </summary>
        Cheque,
        Dinheiro,
        CartaoDebitoVista,
        CartaoDebitoPredatado,
        CartaoDebitoParceladoEstabelecimento,
        CartaoCreditoVista,
        CartaoCreditoParceladoEstabelecimento,
        CartaoCreditoParceladoAdministradora,
        CartaoVoucher,
        Pix,
        Outros,

        // The names the TEF screens use: the card answers (AcbrTefHelper) and the administrative
        // answers (PanelMenuAdm).
        CreditoPreDatado,
        CarteraDigital,
        CarteraDigitalCashback,
        Prazo,
        /// <summary>
        /// Each alias has its target's value, for example Debito and CartaoDebitoVista are both 2,
        /// so ToString or Enum.GetName on such a value may return either name.
        /// </summary>
        DESCONHECIDO = Outros,
        OutrasModalidades = Outros,
        ChequeAVista = Cheque,
        Cash = Dinheiro,
        Debito = CartaoDebitoVista,
        DebitoPreDatado = CartaoDebitoPredatado,
        DebitoParcelado = CartaoDebitoParceladoEstabelecimento,
        CreditoAVista = CartaoCreditoVista,
        Vista = CartaoCreditoVista,
        CreditoParceladoemprestimo = CartaoCreditoParceladoAdministradora,
        ParceladoEmissor = CartaoCreditoParceladoAdministradora,
        ParceladoLojista = CartaoCreditoParceladoEstabelecimento,
        Voucher = CartaoVoucher,
        PIX = Pix
    }
}

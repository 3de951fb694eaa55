namespace PelnoDex.PDV.Business.Enums
{
    /// <summary>
    /// Order matters: members take implicit values 0 to 10, so Cheque is 0 and the default.
    /// </summary>
    public enum ModalidaPagamentoTefEnum
    {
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
        Outros
    }
}

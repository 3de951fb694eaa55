namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of a service record (pre-sale, order, quote, open table) received from the back office or made here.
    /// </summary>
    public enum PreVendaTipoEnum
    {
        PreVenda = 0,
        PedidoVenda = 1,
        Orcamento = 2,
        AtendimentoEmAberto = 3,
        Delivery = 4,
        Comanda = 5,
        MesaComanda = 6,
        PreVendaCupom = 7,
        OrcamentoSimplificado = 8,
        Venda = 9,
    }
}

namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Origin of a sale: a plain counter sale or one that comes from a pre-sale, table, delivery or order.
    /// </summary>
    public enum VendaTipoEnum
    {
        Venda = 0,
        PreVenda = 1,
        PedidoVenda = 2,
        OrcamentoVenda = 3,
        AtendimentoGourmet = 4,
        Delivery = 5,
        OrdemServico = 6,
        Comanda = 7,
        ComandaAberta = 8,
        ComandaMesa = 9,
        PreVendaGerada = 10,
        PreVendaWeb = 11,
        RetiradaBalcao = 12,
        FinalizarControleEntrega = 13,
        Vista = Venda,
        Pdv = Venda,
        VENDA_COM_VENDEDOR = Venda,
        Orcamento = OrcamentoVenda,
        OS = OrdemServico,
        ORDEM_SERVICO = OrdemServico,
    }
}

namespace PelnoDex.Domain.Enums.Atendimento.Comanda
{
    /// <summary>
    /// Tipos de impressao da comanda
    /// </summary>
    public enum ImpressaoComandaTipoEnum {
        /// <summary>O Que o atendimento lançou em comanda(198)</summary>
        Comanda = 198,

        /// <summary>Itens novos do pedido: a mesma impressão da comanda (198)</summary>
        Novo = Comanda,

        /// <summary>Itens novos impressos automaticamente ao enviar o pedido: a mesma impressão da comanda (198)</summary>
        Automatica = Comanda,

        /// <summary>Enviado para o setor especifico O Que o atendimento lançou em comanda(236)</summary>
        ComandaIndividual = 236,

        /// <summary>Impressão o que o atendimento lançou em Comanda e foi cancelado(242)</summary>
        ComandaCancelada = 242,

        /// <summary>Comanda apenas do que não foi impresso e confirmado(249)</summary>
        ComandaConferencia = 249,

        /// <summary>Pedido para retirada, impresso ao ser enviado (sem relatório próprio: sai na impressão da comanda)</summary>
        PedidoRetirada,

        /// <summary>Pedido para entrega, impresso ao ser enviado (sem relatório próprio: sai na impressão da comanda)</summary>
        PedidoDelivery
    }
}

using System.ComponentModel;

namespace PelnoDex.Domain.Enums.CRM {
    /// <summary>
    /// Estados de Falta de estoque
    /// </summary>
    public enum ProdutoFaltaEstoqueEstadoEnum {
        /// <summary>Estado aberto da falta de estoque</summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary>Estado encerrado da falta de estoque</summary>
        [Description("Finalizado")] Finalizado = 1,

        /// <summary>Estado cancelado da falta de estoque</summary>
        [Description("Cancelado")] Cancelado = 2
    }

    /// <summary>
    /// Tipos de operação do motivo de desistência
    /// </summary>
    public enum TipoOperacaoDesistenciaMotivoEnum {

        /// <summary>Tipo cancelamento de um atendimento</summary>
        [Description("Cancelamento Atendimento")] CancelamentoAtendimento = 0,

        /// <summary>Tipo justificar um atendimento</summary>
        [Description("Justificar Atendimento")] JustificarAtendimento = 1,

        /// <summary>Tipo cancelamento de produto do atendimento </summary>
        [Description("Cancelamento Atendimento Item")] CancelamentoAtendimentoItem = 2,

        /// <summary>Tipo justificar produto do atendimento </summary>
        [Description("Justificar Atendimento Item")] JustificarAtendimentoItem = 3,

        /// <summary>Tipo de cancelamento de um serviço do atendimento </summary>
        [Description("Cancelamento Serviço Item")] CancelamentoServicoItem = 4,

        /// <summary>Tipo justificar um serviço do atendimento </summary>
        [Description("Justificar Serviço Item")] JustificarServicoItem = 5,

        /// <summary>Tipo cancelamento de produto do Condicional</summary>
        [Description("Cancelamento Atendimento Item Condicional")] CancelamentoAtendimentoItemCondicional = 6
    }
}

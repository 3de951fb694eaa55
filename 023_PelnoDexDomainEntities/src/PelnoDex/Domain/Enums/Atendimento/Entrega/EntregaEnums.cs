using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Atendimento.Entrega
{
    /// <summary>
    /// Starts at 0, so an unset delivery state reads as Incompleto. The order of the numbers is not
    /// the order of the workflow: Cancelado is 3 and SaiuParaEntrega is 4, so comparing states with
    /// greater-than or less-than does not follow the delivery's progress.
    /// </summary>
    public enum EntregaEstadoEnum {

        /// <summary>Estado de Atendimento Incompleto</summary>
        [Description("Incompleto")] Incompleto=0,

        /// <summary>Estado Agendado de uma Entrega </summary>
        [Description("Agendado")] Agendado=1,

        /// <summary>Estado Concluido de uma Entrega</summary>
        [Description("Concluido")] Concluido=2,

        /// <summary>Estado de Cancelada de uma Entrega</summary>
        [Description("Cancelado")] Cancelado=3,

        /// <summary>Estado de Saiu para Entrega de uma Entrega</summary>
        [Description("Saiu para Entrega")] SaiuParaEntrega=4
    }
    /// <summary>
    /// Numbered differently from EntregaEstadoEnum even where the names match: SaiuParaEntrega is 3
    /// here and 4 there, and Incompleto is 4 here and 0 there. Convert between the two by name,
    /// never by number.
    /// </summary>
    public enum EntregaItemEstadoEnum {

        /// <summary>Estado Pendente de um item de uma Entrega </summary>
        [Description("Pendente")] Pendente = 0,

        /// <summary>Estado Cancelado de um item de uma Entrega</summary>
        [Description("Cancelado")] Cancelado = 1,

        /// <summary> Estado Entregue de um item de uma Entrega </summary>
        [Description("Entregue")] Entregue = 2,

        /// <summary>Estado de Saiu para Entrega de um item de uma Entrega</summary>
        [Description("Saiu para Entrega")] SaiuParaEntrega = 3,

        /// <summary>Estado Incompleto de um item de uma Entrega </summary>
        [Description("Incompleto")] Incompleto = 4,

        /// <summary> Item devolvido na entrega </summary>
        [Description("Devolvida")] Devolvida = 5

    }
}

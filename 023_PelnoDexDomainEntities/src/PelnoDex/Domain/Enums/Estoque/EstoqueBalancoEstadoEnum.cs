using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Estoque
{
    /// <summary>
    /// Estados de um Balanco de estoque
    /// </summary>
    public enum EstoqueBalancoEstadoEnum {
        /// <summary> Estado aberto do Balanco </summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary> Estado concluido de uma avaliacao </summary>
        [Description("Concluido")] Concluido = 1,

        /// <summary> Estado revertido de uma avaliacao </summary>
        [Description("Revertido")] Revertido = 2,

        /// <summary> Estado cancelado de uma avaliacao </summary>
        [Description("Cancelado")] Cancelado = 10
    }
}

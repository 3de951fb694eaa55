using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Estoque
{
    /// <summary>
    /// Estados de um Inventario de estoque
    /// </summary>
    public enum EstoqueInventarioEstadoEnum {
        /// <summary> Estado válido do estoque </summary>
        [Description("Válido")] Valido = 1,

        /// <summary> Estado cancelado do inventario </summary>
        [Description("Cancelado")] Cancelado = 10
    }
}

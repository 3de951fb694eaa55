using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Compra {
    /// <summary>
    /// Estados de uma compra não fiscal
    /// </summary>
    public enum CompraNaoFiscalEstadoEnum {

        /// <summary> Estado aberto de uma compra não fiscal </summary>
        [Description("Aberta")] Aberta = 0,

        /// <summary> Estado confirmado de uma compra não fiscal </summary>
        [Description("Confirmada")] Confirmada = 1,

        /// <summary> Estado emitido NFe de uma compra não fiscal </summary>
        [Description("Emitida NFe")] EmitidoNFe = 2,

        /// <summary> Estado cancelada de uma compra não fiscal </summary>
        [Description("Cancelada")] Cancelada = 100,
    }
}

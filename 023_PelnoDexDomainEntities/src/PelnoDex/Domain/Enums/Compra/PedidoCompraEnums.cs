using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Compra
{
    /// <summary>
    /// Estados de um pedido de compra
    /// </summary>
    public enum PedidoCompraEstadoEnum
    {
        /// <summary> Estado aberto do pedido de compra </summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary> Estado em espera do pedido de compra </summary>
        [Description("Em espera")] EmEspera = 1,

        /// <summary> Estado conferido do pedido de compra </summary>
        [Description("Conferido")] Conferido = 2,

        /// <summary> Estado de cancelamento do pedido de compra </summary>
        [Description("Cancelado")] Cancelado = 100
    }

    /// <summary>
    /// Tipos de um pedido de compra item
    /// </summary>
    public enum PedidoCompraItemTipoEnum
    {
        /// <summary> Item com produto cadastrado </summary>
        [Description("")] Cadastrado = 0,
        /// <summary> Item sem produto cadastrado </summary>
        [Description("Sem Cad.")] NaoCadastrado = 1,
    }
}

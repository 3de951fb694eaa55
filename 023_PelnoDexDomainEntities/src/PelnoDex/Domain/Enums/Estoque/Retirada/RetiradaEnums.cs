using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Estoque.Retirada
{
    /// <summary>
    /// Opções de opções de retirada
    /// </summary>
    public enum RetirarItemEnum
    {
        /// <summary>
        /// Zero is the default, so an unset choice withdraws only the remaining products.
        /// </summary>
        [Description("Produtos Restantes")] ProdutosRestantes = 0,
        /// <summary>
        /// Withdraws every product regardless of what was already taken.
        /// </summary>
        [Description("Todos os Produtos")] TodosProdutos = 1
    }

    /// <summary>
    /// Estados de uma operação de retirada
    /// </summary>
    public enum RetiradaOperacaoEnum
    {
        /// <summary>Estado aberto de uma operação de retirada</summary>
        [Description("Aberto")] Aberto = 0,

        /// <summary>Estado confirmado de uma operação de retirada</summary>
        [Description("Confirmado")] Confirmado = 1,

        /// <summary>Estado emitido NFe de uma operação de retirada</summary>
        [Description("Emitida NFe")] EmitidaNFe = 2,

        /// <summary>Estado cancelada a retirada de uma operação de retirada</summary>
        [Description("Cancelado Retirada")] CanceladoRetirada = 10,

        /// <summary>Estado cancelada a venda de uma operação de retirada</summary>
        [Description("Cancelado Venda")] CanceladoVenda = 11,
    }
}

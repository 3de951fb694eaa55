/*
 * Lists the payment menu choices, each with its display text in a Description attribute, with
 * implicit values from Dinheiro at zero to Boleto at ten.
 */
using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Payment menu buttons (their Tag).
    /// </summary>
    public enum MenuPagamentoItemEnum
    {
        [Description("Dinheiro")]
        Dinheiro,
        [Description("Cartão")]
        Cartao,
        [Description("TEF")]
        Tef,
        [Description("Cheque")]
        Cheque,
        [Description("Crédito")]
        Credito,
        [Description("A Prazo")]
        Prazo,
        [Description("Depósito")]
        Deposito,
        [Description("Pix")]
        Pix,
        [Description("Vale")]
        Vale,
        [Description("Troca")]
        Troca,
        /// <summary>
        /// New members go after Boleto so the earlier values do not shift.
        /// </summary>
        [Description("Boleto")]
        Boleto
    }
}

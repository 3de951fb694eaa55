/*
 * Names the three price kinds, stored as 0–2; an unset value reads as Custo.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Financeiro
{
    public enum TipoPrecoEnum
    {
        [Description("Custo")]
        Custo = 0,
        [Description("Compra")]
        Compra = 1,
        [Description("Venda")]
        Venda = 2,
    }
}

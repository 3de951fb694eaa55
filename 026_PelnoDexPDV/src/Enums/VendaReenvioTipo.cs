/*
 * Resend kinds for sales, each tagged with a display description.
 */
using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    public enum VendaReenvioTipo
    {
        [Description("Venda")]
        Venda = 1,

        [Description("Período")]
        Periodo = 2
    }
}

/*
 * Gas-invoice states reuse the numbers 0, 1 and 5 of NotaFiscalPropriaEstado, with nothing between
 * Gerada and Cancelada.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalGasEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Cancelada")]
        Cancelada = 5
    }
}

/*
 * Water-invoice states use the same numbers as NotaFiscalPropriaEstado, so Autorizada is 3 and
 * Cancelada is 5 in both; 2 and 4 are absent.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalAguaEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Autorizada")]
        Autorizada = 3,
        [Description("Cancelada")]
        Cancelada = 5
    }
}

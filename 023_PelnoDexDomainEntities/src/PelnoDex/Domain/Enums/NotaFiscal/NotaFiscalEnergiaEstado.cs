/*
 * Energy-invoice states reuse the NotaFiscalPropriaEstado numbers 0, 1 and 5, so Cancelada is 5
 * here too.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalEnergiaEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Cancelada")]
        Cancelada = 5
    }
}

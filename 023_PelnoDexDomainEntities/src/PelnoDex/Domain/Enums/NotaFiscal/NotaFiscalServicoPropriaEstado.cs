/*
 * Own service-invoice states use the same 0, 1 and 5 numbering; a defaulted field reads as
 * Incompleta.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalServicoPropriaEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Cancelada")]
        Cancelada = 5
    }
}

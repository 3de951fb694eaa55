/*
 * Return states; Cancelado is 10 rather than 2, which leaves 2–9 unused, and an unset value reads
 * as Aberto.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum DevolucaoEstadoEnum
    {
        [Description("Aberto")]
        Aberto = 0,
        [Description("Confirmado")]
        Confirmado = 1,
        [Description("Cancelado")]
        Cancelado = 10
    }
}

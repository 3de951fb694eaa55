/*
 * Daily-closing states 0–3 in sending order, with Nenhum as the default; Rejeitado is 3 here but 4
 * for movements.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Scanntech
{
    public enum ScanntechFechamentoDiarioEstadoEnum
    {
        [Description("Nenhum")]
        Nenhum = 0,
        [Description("Gerado")]
        Gerado = 1,
        [Description("Enviado")]
        Enviado = 2,
        [Description("Enviado e rejeitado")]
        Rejeitado = 3
    }
}

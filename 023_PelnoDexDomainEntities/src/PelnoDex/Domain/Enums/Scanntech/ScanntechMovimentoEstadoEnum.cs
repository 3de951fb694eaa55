/*
 * Holds two enums, one for a movement and one for its cancellation, whose numbers differ for the
 * same word.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Scanntech
{
    public enum ScanntechMovimentoEstadoCancelamentoEnum
    {
        [Description("Nenhum")]
        Nenhum = 0,
        [Description("Cancelado")]
        Cancelado = 1,
        [Description("Enviado")]
        Enviado = 2
    }

    public enum ScanntechMovimentoEstadoEnum
    {
        [Description("Nenhum")]
        Nenhum = 0,
        [Description("Venda")]
        Venda = 1,
        [Description("Cancelado")]
        Cancelado = 2,
        /// <summary>
        /// Enviado is 3 here but 2 in the cancellation enum, so the two must not be compared or
        /// cast by number.
        /// </summary>
        [Description("Enviado")]
        Enviado = 3,
        [Description("Enviado e rejeitado")]
        Rejeitado = 4
    }
}

/*
 * Freight arrangements whose numbers equal the code that opens each Description. They run from 0
 * to 4 and then 9, so 5–8 are not members.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum ModalidadeFreteEnum
    {
        [Description("0 - Contratação por conta Remetente (CIF)")]
        Emitente = 0,
        [Description("1 - Contratação por conta Destinatário (FOB)")]
        Destinatario = 1,
        [Description("2 - Contratação por conta Terceiros")]
        Terceiros = 2,

        [Description("3 - Próprio por conta Remetente")]
        ProprioContaRemente = 3,
        [Description("4 - Próprio por conta Destinatário")]
        ProprioContaDestinatario = 4,

        /// <summary>
        /// SemFrete jumps to 9, so a range check must not assume the values are contiguous.
        /// </summary>
        [Description("9 - Sem Ocorrência de Transporte")]
        SemFrete = 9
    }
}

/*
 * Holds NF-e purposes as 1–4. No member is 0, so a defaulted field holds a value that matches none
 * of them and has no Description.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    // respectivamente, NF-e normal/complementar/de ajuste/devolução de mercadoria
    public enum FinalidadeNFeEnum
    {
        [Description("Normal")]
        Normal = 1,
        [Description("Complementar")]
        Complementar = 2,
        [Description("Ajuste")]
        Ajuste = 3,
        [Description("Devolução/Retorno")]
        Devolucao = 4
    }
}

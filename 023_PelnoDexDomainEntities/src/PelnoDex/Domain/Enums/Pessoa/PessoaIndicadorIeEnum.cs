/*
 * IE indicators stored as 1, 2 and 9; no member is 0, so a defaulted field names none of them.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Pessoa
{
    public enum PessoaIndicadorIeEnum
    {
        [Description("Contribuinte ICMS")]
        ICMSPagamentoAVista = 1,
        [Description("Contribuinte Isento")]
        Isento = 2,
        [Description("Não Contribuinte")]
        NaoContribuinte = 9
    }
}

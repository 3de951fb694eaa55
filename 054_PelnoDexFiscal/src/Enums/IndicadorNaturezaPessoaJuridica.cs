/*
 * Legal-entity nature indicator whose Description gives a two-digit code from "00" to "05". This
 * is the text CampoSpedAttribute.GetDescription prefers, and each code matches the member's
 * integer, so PessoaJuridicaSCP (3) carries "03".
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorNaturezaPessoaJuridica {
        [Description("00")]
        PessoaJuridica = 0,

        [Description("01")]
        SociedadeCooperativa = 1,

        [Description("02")]
        EntidadeSujeitaPisPasep = 2,

        [Description("03")]
        PessoaJuridicaSCP = 3,

        [Description("04")]
        SociedadeCooperativaSCP = 4,

        [Description("05")]
        SociedadeContaParticipacaoSCP = 5
    }
}

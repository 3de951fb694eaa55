/*
 * Consolidates the PIS/PASEP contribution of the period into non-cumulative and cumulative amounts
 * and their grand total, with M205 and M210 child lists. Each total is a plain property that
 * nothing here sums. The caller must derive it from M210, M100 and earlier-period values as the
 * descriptions state.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONSOLIDAÇÃO DA CONTRIBUIÇÃO PARA O PIS/PASEP DO PERÍODO")]
    public class RegistroM200 : Registro
    {
        public RegistroM200() : base()
        {
            this.REG = "M200";
            this.RegistroM205 = new RegistroList<RegistroM205>();
            this.RegistroM210 = new RegistroList<RegistroM210>();
        }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total da Contribuição Não Cumulativa do Período (recuperado do campo 13 do Registro M210, quando o campo “COD_CONT” = 01, 02, 03, 04, 32 e 71)")]
        public decimal VL_TOT_CONT_NC_PER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do Crédito Descontado, Apurado no Próprio Período da Escrituração (recuperado do campo 14 do Registro M100)")]
        public decimal VL_TOT_CRED_DESC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do Crédito Descontado, Apurado em Período de Apuração Anterior (recuperado do campo 13 do Registro 1100)")]
        public decimal VL_TOT_CRED_DESC_ANT { get; set; }

        /// <summary>
        /// Counting REG as field 01, this is VL_TOT_CONT_NC_PER - VL_TOT_CRED_DESC -
        /// VL_TOT_CRED_DESC_ANT. For example, 1000 - 200 - 50 = 750.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total da Contribuição Não Cumulativa Devida (02 – 03 - 04)")]
        public decimal VL_TOT_CONT_NC_DEV { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Retido na Fonte Deduzido no Período")]
        public decimal VL_RET_NC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Outras Deduções no Período")]
        public decimal VL_OUT_DED_NC { get; set; }

        /// <summary>
        /// Continuing the example, 750 minus VL_RET_NC of 30 and VL_OUT_DED_NC of 20 gives 700.
        /// M205 rows with NUM_CAMPO 08 break this amount down by revenue code.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da Contribuição Não Cumulativa a Recolher/Pagar (05 – 06 - 07)")]
        public decimal VL_CONT_NC_REC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total da Contribuição Cumulativa do Período (recuperado do campo 13 do Registro M210, quando o campo “COD_CONT” = 31, 32, 51, 52, 53, 54 e 72)")]
        public decimal VL_TOT_CONT_CUM_PER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Retido na Fonte Deduzido no Período")]
        public decimal VL_RET_CUM { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Outras Deduções no Período")]
        public decimal VL_OUT_DED_CUM { get; set; }

        /// <summary>
        /// Uses VL_TOT_CONT_CUM_PER - VL_RET_CUM - VL_OUT_DED_CUM, so 400 - 10 - 0 = 390.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da Contribuição Cumulativa a Recolher/Pagar (09 - 10 – 11)")]
        public decimal VL_CONT_CUM_REC { get; set; }

        /// <summary>
        /// Sums VL_CONT_NC_REC and VL_CONT_CUM_REC, giving 700 + 390 = 1090 in the running example.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total da Contribuição a Recolher/Pagar no Período (08 + 12)")]
        public decimal VL_TOT_CONT_REC { get; set; }

        [CampoSped]
        public RegistroList<RegistroM205> RegistroM205 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM210> RegistroM210 { get; private set; }
    }
}

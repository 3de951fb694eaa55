/*
 * Holds one M600 record: the COFINS contribution for the period. It splits into a non-cumulative
 * chain (total, credits discounted, amount due, deductions, amount payable) and a cumulative
 * chain, then their sum. It also holds M605 payment details by revenue code and M610 contribution
 * details. The constructor sets REG and creates both child lists empty behind private setters, and
 * no field is computed here.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CONSOLIDAÇÃO DA CONTRIBUIÇÃO PARA O COFINS DO PERÍODO")]
    public class RegistroM600 : Registro
    {
        public RegistroM600()
        {
            REG = "M600";
            RegistroM605 = new RegistroList<RegistroM605>();
            RegistroM610 = new RegistroList<RegistroM610>();
        }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total da Contribuição Não Cumulativa do Período (recuperado do campo 13 do Registro M610, quando o campo “COD_CONT” = 01, 02, 03, 04, 32 e 71)")]
        public decimal VL_TOT_CONT_NC_PER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor do Crédito Descontado, Apurado no Próprio Período da Escrituração (recuperado do campo 14 do Registro M100)")]
        public decimal VL_TOT_CRED_DESC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor do Crédito Descontado, Apurado em Período de Apuração Anterior (recuperado do campo 13 do Registro 1100)")]
        public decimal VL_TOT_CRED_DESC_ANT { get; set; }

        /// <summary>
        /// Counting REG as field 01, fields 02 to 04 are the three properties above: 5000 − 1200 −
        /// 300 gives 3500.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total da Contribuição Não Cumulativa Devida (02 – 03 - 04)")]
        public decimal VL_TOT_CONT_NC_DEV { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Retido na Fonte Deduzido no Período")]
        public decimal VL_RET_NC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Outras Deduções no Período")]
        public decimal VL_OUT_DED_NC { get; set; }

        /// <summary>
        /// Fields 05 to 07 are VL_TOT_CONT_NC_DEV, VL_RET_NC and VL_OUT_DED_NC: 3500 − 200 − 100
        /// gives 3200.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da Contribuição Não Cumulativa a Recolher/Pagar (05 – 06 - 07)")]
        public decimal VL_CONT_NC_REC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total da Contribuição Cumulativa do Período (recuperado do campo 13 do Registro M610, quando o campo “COD_CONT” = 31, 32, 51, 52, 53, 54 e 72)")]
        public decimal VL_TOT_CONT_CUM_PER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Retido na Fonte Deduzido no Período")]
        public decimal VL_RET_CUM { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Outras Deduções no Período")]
        public decimal VL_OUT_DED_CUM { get; set; }

        /// <summary>
        /// Fields 09 to 11 are VL_TOT_CONT_CUM_PER, VL_RET_CUM and VL_OUT_DED_CUM: 1000 − 150 − 50
        /// gives 800.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da Contribuição Cumulativa a Recolher/Pagar (09 - 10 – 11)")]
        public decimal VL_CONT_CUM_REC { get; set; }

        /// <summary>
        /// Field 08 is VL_CONT_NC_REC and field 12 is VL_CONT_CUM_REC, so 3200 + 800 gives 4000.
        /// M605 records break these two fields down by revenue code.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total da Contribuição a Recolher/Pagar no Período (08 + 12)")]
        public decimal VL_TOT_CONT_REC { get; set; }

        [CampoSped]
        public RegistroList<RegistroM605> RegistroM605 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM610> RegistroM610 { get; private set; }
    }
}

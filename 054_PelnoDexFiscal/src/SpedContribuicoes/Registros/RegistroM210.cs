/*
 * Details the PIS/PASEP contribution of the period for one contribution code, from gross revenue
 * through base adjustments and rate to the contribution of the period. M200's descriptions pick
 * these rows by COD_CONT into its non-cumulative or cumulative totals. No code here links or sums
 * them, and every derived amount is a plain property the caller must fill.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("DETALHAMENTO DA CONTRIBUIÇÃO PARA O PIS/PASEP DO PERÍODO")]
    public class RegistroM210 : Registro
    {
        public RegistroM210() : base()
        {
            this.REG = "M210";
        }

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da contribuição social apurada no período, conforme a Tabela 4.3.5")]
        public string COD_CONT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da Receita Bruta")]
        public decimal VL_REC_BRT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da Base de Cálculo da Contribuição")]
        public decimal VL_BC_CONT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do total dos ajustes de acréscimo da base de cálculo da contribuição a que se refere o Campo 04")]
        public decimal VL_AJUS_ACRES_BC_PIS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do total dos ajustes de redução da base de cálculo da contribuição a que se refere o Campo 04")]
        public decimal VL_AJUS_REDUC_BC_PIS { get; set; }

        /// <summary>
        /// Field 04 is VL_BC_CONT, 05 is VL_AJUS_ACRES_BC_PIS and 06 is VL_AJUS_REDUC_BC_PIS, so a
        /// base of 1000 with 50 added and 30 removed gives 1020.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da Base de Cálculo da Contribuição, após os ajustes. (Campo 07 = Campo 04 + Campo 05 - Campo 06)")]
        public decimal VL_BC_CONT_AJUS { get; set; }

        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
        public decimal ALIQ_PIS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Quantidade – Base de cálculo PIS")]
        public decimal QUANT_BC_PIS { get; set; }

        /// <summary>
        /// ALIQ_PIS_QUANT is nullable, so it can be left empty, whereas ALIQ_PIS and QUANT_BC_PIS
        /// default to 0 when unset.
        /// </summary>
        [CampoSped(Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do PIS (em reais)")]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total da contribuição social apurada")]
        public decimal VL_CONT_APUR { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos ajustes de acréscimo")]
        public decimal VL_AJUS_ACRES { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos ajustes de redução")]
        public decimal VL_AJUS_REDUC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da contribuição a diferir no período")]
        public decimal VL_CONT_DIFER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da contribuição diferida em períodos anteriores")]
        public decimal VL_CONT_DIFER_ANT { get; set; }

        /// <summary>
        /// VL_CONT_PER is not derived from the amounts above inside this class. The caller sets it,
        /// and M200's period totals are described as taken from this record.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total da Contribuição do Período (08 + 09 – 10 – 11 + 12)")]
        public decimal VL_CONT_PER { get; set; }
    }
}

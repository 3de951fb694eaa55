/*
 * Holds one M610 record, which details the COFINS contribution for one contribution code. It
 * carries gross revenue, the base and its adjustments, a rate by percentage or by quantity, the
 * amount computed, its adjustments and deferrals, and the resulting period total. The constructor
 * only sets REG to "M610". Every value is a plain property, so the caller fills each derived
 * field.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("DETALHAMENTO DA CONTRIBUIÇÃO PARA O COFINS DO PERÍODO")]
    public class RegistroM610 : Registro
    {
        public RegistroM610()
        {
            REG = "M610";
        }

        /// <summary>
        /// This is a string of exactly two characters, so codes keep their leading zero, e.g. "01"
        /// rather than 1.
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = @"Código da contribuição social apurada no período, conforme a Tabela 4.3.5")]
        public string COD_CONT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da Receita Bruta")]
        public decimal VL_REC_BRT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da Base de Cálculo da Contribuição")]
        public decimal VL_BC_CONT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor do total dos ajustes de acréscimo da base de cálculo da contribuição a que se refere o Campo 04")]
        public decimal VL_AJUS_ACRES_BC_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor do total dos ajustes de redução da base de cálculo da contribuição a que se refere o Campo 04")]
        public decimal VL_AJUS_REDUC_BC_COFINS { get; set; }

        /// <summary>
        /// Counting REG as field 01, fields 04 to 06 are VL_BC_CONT and the two base adjustments
        /// above: 10000 + 500 − 1500 gives 9000.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor da Base de Cálculo da Contribuição, após os ajustes. (Campo 07 = Campo 04 + Campo 05 - Campo 06)")]
        public decimal VL_BC_CONT_AJUS { get; set; }

        /// <summary>
        /// The base can be rated in two ways: ALIQ_COFINS against the value base, or
        /// QUANT_BC_COFINS times ALIQ_COFINS_QUANT per unit. Only the per-unit rate is nullable, so
        /// it alone can be left without a value.
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Alíquota do COFINS (em percentual)")]
        public decimal ALIQ_COFINS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Quantidade – Base de cálculo PIS")]
        public decimal QUANT_BC_COFINS { get; set; }

        [CampoSped(Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Alíquota do PIS (em reais)")]
        public decimal? ALIQ_COFINS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total da contribuição social apurada")]
        public decimal VL_CONT_APUR { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total dos ajustes de acréscimo")]
        public decimal VL_AJUS_ACRES { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total dos ajustes de redução")]
        public decimal VL_AJUS_REDUC { get; set; }

        /// <summary>
        /// Both deferral fields are optional, and as plain decimals they read 0 when not set.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor da contribuição a diferir no período")]
        public decimal VL_CONT_DIFER { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor da contribuição diferida em períodos anteriores")]
        public decimal VL_CONT_DIFER_ANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total da Contribuição do Período (08 + 09 – 10 – 11 + 12)")]
        public decimal VL_CONT_PER { get; set; }
    }
}

/*
 * Holds one M500 record: a COFINS credit of one type for the period, from base, rate and amount
 * through adjustments, deferral, and the split between the part used now and the part carried
 * forward. It also holds the M505 base details and M510 adjustments. The constructor sets REG to
 * "M500" and creates both child lists empty, and their private setters keep those instances in
 * place, so callers add to them. Every amount is a plain property, and nothing here computes or
 * checks the totals the descriptions give.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CRÉDITO DE COFINS RELATIVO AO PERÍODO")]
    public class RegistroM500 : Registro
    {
        public RegistroM500()
        {
            REG = "M500";
            RegistroM505 = new RegistroList<RegistroM505>();
            RegistroM510 = new RegistroList<RegistroM510>();
        }

        [CampoSped(Tamanho = 3, PreencherQuantidadeExata = true, Descricao = @"Código de Tipo de Crédito apurado no período, conforme a Tabela 4.3.6")]
        public string COD_CRED { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = @"Indicador de Crédito Oriundo")]
        public IndicadorCreditoOriundo IND_CRED_ORI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor da Base de Cálculo do Crédito")]
        public decimal VL_BC_COFINS { get; set; }

        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Alíquota do COFINS (em percentual)")]
        public decimal ALIQ_COFINS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Quantidade – Base de cálculo COFINS")]
        public decimal QUANT_BC_COFINS { get; set; }

        /// <summary>
        /// This field is nullable, so it can hold no value, while the other optional decimals here
        /// fall back to 0 when unset.
        /// </summary>
        [CampoSped(Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Alíquota do COFINS (em reais)")]
        public decimal? ALIQ_COFINS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total do crédito apurado no período")]
        public decimal VL_CRED { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total dos ajustes de acréscimo")]
        public decimal VL_AJUS_ACRES { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total dos ajustes de redução")]
        public decimal VL_AJUS_REDUC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor total do crédito diferido no período")]
        public decimal VL_CRED_DIF { get; set; }

        /// <summary>
        /// Counting REG as field 01, declaration order numbers these fields, so 08 to 11 are
        /// VL_CRED, VL_AJUS_ACRES, VL_AJUS_REDUC and VL_CRED_DIF. For example, 1000 + 50 − 30 − 20
        /// gives 1000 here.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Valor Total do Crédito Disponível relativo ao Período (08 + 09 – 10 – 11)")]
        public decimal VL_CRED_DISP { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = @"Indicador de opção de utilização do crédito disponível no período")]
        public IndicadorUtilizacaoCreditoDisponivel IND_DESC_CRED { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = @"Valor do Crédito disponível, descontado da contribuição apurada no próprio período. Se IND_DESC_CRED=0, informar o valor total do Campo 12;")]
        public decimal VL_CRED_DESC { get; set; }

        /// <summary>
        /// Field 12 is VL_CRED_DISP and field 14 is VL_CRED_DESC: with 1000 available and 600 used
        /// this period, 400 goes here.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = @"Saldo de créditos a utilizar em períodos futuros (12 – 14)")]
        public decimal SLD_CRED { get; set; }

        [CampoSped]
        public RegistroList<RegistroM505> RegistroM505 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM510> RegistroM510 { get; private set; }
    }
}

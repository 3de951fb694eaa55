/*
 * Models a PIS/PASEP credit of the period together with its base-detail (M105) and adjustment
 * (M110) child lists. Totals such as the available credit and the remaining balance are plain
 * properties that nothing here derives. The caller must compute them from the other fields and
 * keep them consistent with the formulas in the descriptions.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("CRÉDITO DE PIS/PASEP RELATIVO AO PERÍODO")]
    public class RegistroM100 : Registro
    {
        public RegistroM100() : base()
        {
            this.REG = "M100";
            // Child lists are built in the constructor and exposed with private setters, so they
            // are never null and can only be filled, not swapped.
            this.RegistroM105 = new RegistroList<RegistroM105>();
            this.RegistroM110 = new RegistroList<RegistroM110>();
        }

        [CampoSped(Tamanho = 3, PreencherQuantidadeExata = true, Descricao = "Código de Tipo de Crédito apurado no período, conforme a Tabela 4.3.6")]
        public string COD_CRED { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Indicador de Crédito Oriundo")]
        public IndicadorCreditoOriundo IND_CRED_ORI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da Base de Cálculo do Crédito")]
        public decimal VL_BC_PIS { get; set; }

        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
        public decimal ALIQ_PIS { get; set; }

        [CampoSped(Decimais = 3, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Quantidade – Base de cálculo PIS")]
        public decimal QUANT_BC_PIS { get; set; }

        /// <summary>
        /// ALIQ_PIS_QUANT is nullable, so it can be left empty, whereas the other optional amounts
        /// are plain decimals that default to 0.
        /// </summary>
        [CampoSped(Decimais = 4, Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Alíquota do PIS (em reais)")]
        public decimal? ALIQ_PIS_QUANT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total do crédito apurado no período")]
        public decimal VL_CRED { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos ajustes de acréscimo")]
        public decimal VL_AJUS_ACRES { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos ajustes de redução")]
        public decimal VL_AJUS_REDUC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total do crédito diferido no período")]
        public decimal VL_CRED_DIF { get; set; }

        /// <summary>
        /// Counting REG as field 01, the formula reads VL_CRED + VL_AJUS_ACRES - VL_AJUS_REDUC -
        /// VL_CRED_DIF. For example, 1000 + 50 - 20 - 30 = 1000.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor Total do Crédito Disponível relativo ao Período (08 + 09 – 10 – 11)")]
        public decimal VL_CRED_DISP { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Indicador de opção de utilização do crédito disponível no período")]
        public IndicadorUtilizacaoCreditoDisponivel IND_DESC_CRED { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do Crédito disponível, descontado da contribuição apurada no próprio período. Se IND_DESC_CRED=0, informar o valor total do Campo 12;")]
        public decimal VL_CRED_DESC { get; set; }

        /// <summary>
        /// Field 12 is VL_CRED_DISP and field 14 is VL_CRED_DESC, so an available credit of 1000
        /// with 600 used this period leaves 400.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Saldo de créditos a utilizar em períodos futuros (12 – 14)")]
        public decimal SLD_CRED { get; set; }

        [CampoSped]
        public RegistroList<RegistroM105> RegistroM105 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM110> RegistroM110 { get; private set; }
    }
}

/*
 * Breaks one M110 adjustment down into the operations behind it, giving the value, base, rate, CST
 * and operation date for each. The DET_VALOR_AJ amounts relate to M110's VL_AJ, but nothing here
 * totals or checks them.
 */
using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("AJUSTES DO CRÉDITO DE PIS/PASEP APURADO")]
    public class RegistroM115 : Registro
    {
        public RegistroM115() : base()
        {
            this.REG = "M115";
        }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Detalhamento do valor do crédito reduzido ou acrescido, informado no Campo 03 (VL_AJ) do registro M110")]
        public decimal DET_VALOR_AJ { get; set; }

        [CampoSped(Tamanho = 2, Decimais = 2, Obrigatorio = false, PreencherQuantidadeExata = true, Descricao = "Código de Situação Tributária referente à operação detalhada neste registro")]
        public string CST_PIS { get; set; }

        /// <summary>
        /// DET_BC_CRED carries three decimals and DET_ALIQ four, unlike DET_VALOR_AJ, which has no
        /// Decimais setting.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Decimais = 3, Descricao = "Detalhamento da base de cálculo geradora de ajuste de crédito")]
        public decimal DET_BC_CRED { get; set; }

        [CampoSped(Tamanho = 8, Decimais = 4, Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Detalhamento da alíquota a que se refere o ajuste de crédito")]
        public decimal DET_ALIQ { get; set; }

        /// <summary>
        /// DT_OPER_AJ is a required, non-nullable DateTime, so a record left unset holds
        /// DateTime.MinValue rather than an empty date.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da operação a que se refere o ajuste informado neste registro")]
        public DateTime DT_OPER_AJ { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Descrição da(s) operação(ões) a que se refere o valor informado no Campo 02 (DET_VALOR_AJ)")]
        public string DESC_AJ { get; set; }

        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        [CampoSped(Obrigatorio = false, Descricao = "Informação complementar")]
        public string INFO_COMPL { get; set; }
    }
}

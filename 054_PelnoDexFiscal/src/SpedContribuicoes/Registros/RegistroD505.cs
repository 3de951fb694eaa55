/*
 * Holds one COFINS complement line for an operation as plain properties, each tagged with a
 * CampoSped attribute that gives its width, type, decimals and whether it is required. Nothing
 * here checks or computes values, so callers must fill them consistently.
 */
using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 21 e 22) – COFINS")]
    public class RegistroD505 : Registro
    {
        /// <summary>
        /// REG is assigned in the constructor body after the base constructor runs, so every
        /// instance carries its record code without the caller setting it.
        /// </summary>
        public RegistroD505() : base() => REG = "D505";

        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }

        [CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
        public string NAT_BC_CRED { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal VL_BC_COFINS { get; set; }

        /// <summary>
        /// ALIQ_COFINS is tagged with four decimals, unlike the other amounts, which have no
        /// Decimais setting. An unset decimal stays 0.
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do COFINS(em percentual)")]
        public decimal ALIQ_COFINS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
        public decimal VL_COFINS { get; set; }

        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}

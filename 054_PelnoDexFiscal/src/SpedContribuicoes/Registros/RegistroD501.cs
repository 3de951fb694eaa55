using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 21 e 22) – PIS/PASEP
    /// </summary>
    [Registro("COMPLEMENTO DA OPERAÇÃO (CÓDIGOS 21 e 22) – PIS/PASEP")]
    public class RegistroD501 : Registro
    {
        /// <summary>
        /// Builds an empty D501 with its tag set. Unlike the transport complements in D101 and
        /// D105, it has no freight-nature field, and its NAT_BC_CRED has a length of 2.
        /// </summary>
        public RegistroD501() : base()
        {
            // This tag identifies the PIS/PASEP complement line for communication documents. It is
            // fixed for every instance of the class.
            REG = "D501";
        }
        /// <summary>
        /// Código da Situação Tributária referente ao PIS/PASEP
        /// </summary>
        [CampoSped(Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS/PASEP")]
        public string CST_PIS { get; set; }
        /// <summary>
        /// Valor total dos itens
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total dos itens")]
        public decimal VL_ITEM { get; set; }
        /// <summary>
        /// Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7
        /// </summary>
        [CampoSped(Tamanho = 2, Obrigatorio = false, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7")]
        public string NAT_BC_CRED { get; set; }
        /// <summary>
        /// Valor da base de cálculo do PIS/PASEP
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS/PASEP")]
        public decimal VL_BC_PIS { get; set; }
        /// <summary>
        /// Alíquota do PIS/PASEP (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Decimais = 4, Tipo = TipoCampo.Numerico, Descricao = "Alíquota do PIS/PASEP (em percentual)")]
        public decimal ALIQ_PIS { get; set; }
        /// <summary>
        /// Valor do PIS/PASEP
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS/PASEP")]
        public decimal VL_PIS { get; set; }
        /// <summary>
        /// Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }
    }
}

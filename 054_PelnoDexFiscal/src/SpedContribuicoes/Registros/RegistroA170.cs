using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// REGISTRO A170 – COMPLEMENTO DO DOCUMENTO - ITENS DO DOCUMENTO 
    /// 
    /// Este registro tem por objetivo identificar cada item da nota fiscal inclusive quando da emissão de documento eletrônico.
    /// </summary>
    [Registro("COMPLEMENTO DO DOCUMENTO - ITENS DO DOCUMENTO")]
    public class RegistroA170 : Registro
    {
        /// <summary>
        /// A170 records have no children, so only the record code needs to be set when one is
        /// built.
        /// </summary>
        public RegistroA170()
        {
            // The layout tells A170 lines apart from other records by this code alone, so it has
            // to stay exactly "A170".
            this.REG = "A170";
        }

        /// <summary>
        /// A170 Campo 02 - NUM_ITEM
        /// Número sequencial do item no documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Numerico, Descricao = "Número seqüencial do item no documento fiscal")]
        public int NUM_ITEM { get; set; }

        /// <summary>
        /// A170 Campo 03 - COD_ITEM
        /// Campo 03 - COD_ITEM - Código do item (campo 02 do Registro 0200)
        /// </summary>
        [CampoSped(Tamanho = 60, Descricao = "Código do item (campo 02 do Registro 0200)")]
        public string COD_ITEM { get; set; }

        /// <summary>
        /// Campo 04 - DESCR_COMPL - Descrição complementar do item como adotado no documento fiscal
        /// </summary>
        [CampoSped(Obrigatorio = false, Descricao = "Descrição complementar do item como adotado no documento fiscal")]
        public string DESCR_COMPL { get; set; }

        /// <summary>
        /// Campo 05 - VL_ITEM - Quantidade do item
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Quantidade do item")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// Campo 06 - VL_DESC - Valor do desconto comercial
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do desconto comercial")]
        public decimal VL_DESC { get; set; }

        /// <summary>
        /// Campo 07 - NAT_BC_CRED - Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7, caso seja informado código representativo de crédito no Campo 09 (CST_PIS) ou no Campo 13 (CST_COFINS)
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 2, Descricao = "Código da Base de Cálculo do Crédito, conforme a Tabela indicada no item 4.3.7, caso seja informado código representativo de crédito no Campo 09 (CST_PIS) ou no Campo 13 (CST_COFINS)")]
        public string NAT_BC_CRED { get; set; }

        /// <summary>
        /// Campo 08 - IND_CRED_ORI - Indicador de Crédito Oriundo
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Indicador de Crédito Oriundo")]
        public Enums.IndicadorOrigemCredito IND_CRED_ORI { get; set; }

        /// <summary>
        /// Campo 09 - CST_PIS - Código da Situação Tributária, conforme a Tabela indicada no item 4.3.3.
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao PIS")]
        public string CST_PIS { get; set; }

        /// <summary>
        /// Campo 10 - VL_BC_PIS - Valor da base de cálculo da contribuição social.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do PIS")]
        public decimal VL_BC_PIS { get; set; }

        /// <summary>
        /// Campo 11 - ALIQ_PIS 	Alíquota do PIS (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 2, Obrigatorio = false, Descricao = "Alíquota do PIS")]
        public decimal ALIQ_PIS { get; set; }

        /// <summary>
        /// Campo 12 - VL_PIS - Valor do PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do PIS")]
        public decimal VL_PIS { get; set; }

        /// <summary>
        /// Campo 13 - CST_COFINS - Código da Situação Tributária, conforme a Tabela indicada no item 4.3.3.
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 2, PreencherQuantidadeExata = true, Descricao = "Código da Situação Tributária referente ao COFINS")]
        public string CST_COFINS { get; set; }

        /// <summary>
        /// Campo 14 - VL_BC_COFINS - Valor da base de cálculo da COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor da base de cálculo do COFINS")]
        public decimal VL_BC_COFINS { get; set; }

        /// <summary>
        /// Campo 15 - ALIQ_COFINS - Alíquota da COFINS (em percentual)
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, Decimais = 2, Obrigatorio = false, Descricao = "Alíquota do COFINS")]
        public decimal ALIQ_COFINS { get; set; }

        /// <summary>
        /// Campo 16 - VL_COFINS 	Valor da COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Descricao = "Valor do COFINS")]
        public decimal VL_COFINS { get; set; }

        /// <summary>
        /// Campo 17 - COD_CTA - Código da conta analítica contábil debitada/creditada
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// Campo 18 - COD_CCUS - Código do centro de custos
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código do centro de custos")]
        public string COD_CCUS { get; set; }
    }
}

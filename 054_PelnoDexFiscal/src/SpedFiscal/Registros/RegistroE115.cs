using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E115 : Informações adicionais da apuração
    /// </summary>
    [Registro("Informações adicionais da Apuração - Valores declaratórios")]
    public class RegistroE115 : Registro
    {
        // Construtor: Já inicializa o REG
        public RegistroE115()
        {
            // COD_INF_ADIC must be exactly 8 characters, because PreencherQuantidadeExata is true.
            // VL_INF_ADIC is always written, so an unset value appears as 0,00.
            REG = "E115";
        }

        /// <summary>
        /// Código da informação adicional conforme Tabela a ser definida pelas Secretarias da
        /// Fazenda (Sefaz), conforme a Tabela 5.2.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da informação adicional conforme Tabela a ser definida pelas Secretarias da Fazenda (Sefaz), conforme a Tabela 5.2")]
        public string COD_INF_ADIC { get; set; }

        /// <summary>
        /// Valor referente à informação adicional
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor referente à informação adicional")]
        public decimal VL_INF_ADIC { get; set; }

        /// <summary>
        /// Descrição complementar do ajuste
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar do ajuste")]
        public string DESCR_COMPL_AJ { get; set; }
    }
}

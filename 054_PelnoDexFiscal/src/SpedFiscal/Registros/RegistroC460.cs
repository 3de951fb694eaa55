using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Documento Fiscal Emitido Por ECF (Código 02, 2D e 60) 
    /// Registro que identifica o documento fiscal emitido por ECF.
    /// Deverão ser informados os números cancelados e extraviados do ECF.
    /// O PIS e a COFINS devem ser informados no item, no mínimo no caso das notas extraviadas.
    /// Se na nota extraviada o PIS e a COFINS estiverem na base de cálculo unificada 
    /// informe nos dois registros e ignore o erro apontado pela validação do programa
    /// </summary>
    [Registro("Documento Fiscal Emitido Por ECF (Código 02, 2D e 60)")]
    public class RegistroC460 : Registro
    {
        /// <summary>
        /// Each C460 starts with an empty C470 item list; a cancelled or lost ticket may keep it
        /// empty, while a sold ticket adds its items here.
        /// </summary>
        public RegistroC460()
        {
            // REG must stay "C460", the code that identifies this ticket line in the file.
            REG = "C460";
            // The item list is created up front so the child collection marked below is never null
            // when the record is written.
            RegistroC470 = new RegistroList<RegistroC470>();
        }

        /// <summary>
        /// Código do modelo do documento fiscal, conforme a Tabela 4.1.1. 
        /// Preencher com o código "2D" somente quando tratar-se de Cupom Fiscal cancelado e que não foi emitido.
        /// Preencher com o código “60” somente quando se tratar de Cupom Fiscal Eletrônico.
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do modelo do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Numerico)]
        public string COD_MOD { get; set; }

        /// <summary>
        /// Código da situação do documento fiscal, conforme a tabela indicada no item 4.1.2
        /// Preencher com o valor 02 somente quando tratar-se de Cupom Fiscal cancelado e que não foi
        /// emitido. 
        /// Preencher com o valor 06 quando se tratar de Cupom Fiscal cancelado .
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código de situação do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 2, Tipo = TipoCampo.Numerico)]
        public SituacaoDoctoFiscal COD_SIT { get; set; }

        /// <summary>
        /// Número do documento fiscal (COO)
        /// Deve ser o número atribuído pelo ECF, reiniciando a contagem a cada Redução Z.
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Número do documento fiscal (COO)", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 9, Tipo = TipoCampo.Numerico)]
        public string NUM_DOC { get; set; }

        /// <summary>
        /// Data da emissão do documento fiscal
        /// Para ECF informar a data constante no E01
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Data da emissão do documento fiscal", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 8, Tipo = TipoCampo.Numerico)]
        public DateTime DT_DOC { get; set; }

        /// <summary>
        /// Valor total do documento fiscal
        /// Nos documentos com situação 02 e 06, deve ser igual a zero
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total do documento fiscal", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal VL_DOC { get; set; }

        /// <summary>
        /// Valor do PIS Total do QUADRO D CUPOM FISCAL
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor do PIS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_PIS { get; set; }

        /// <summary>
        /// Valor da COFINS Total do QUADRO D CUPOM FISCAL
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor da COFINS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_COFINS { get; set; }


        /// <summary>
        /// CPF ou CNPJ do adquirente
        /// Preenchimento obrigatório na hipótese de o adquirente ter solicitado a substituição por NF-e. 
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "CPF ou CNPJ do adquirente", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 14, Tipo = TipoCampo.Numerico)]
        public string CPF_CNPJ { get; set; }

        /// <summary>
        /// Nome do adquirente
        /// Preenchimento obrigatório na hipótese de o adquirente ter solicitado a substituição por NF-e
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Nome do adquirente", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 60, Tipo = TipoCampo.Caractere)]
        public string NOM_ADQ { get; set; }

        /// <summary>
        /// This CampoSped member has no size or type because it holds nested C470 item records, not
        /// a field of the C460 line.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC470> RegistroC470 { get; set; }
    }
}

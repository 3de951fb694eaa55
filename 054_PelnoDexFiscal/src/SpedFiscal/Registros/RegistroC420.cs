using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO DOS TOTALIZADORES PARCIAIS DA REDUÇÃO Z (COD 02, 2D e 60) 
    /// Registro que declara os totalizadores parciais constantes do Registro Z
    /// do equipamento ECF em uso referente à respectiva Redução Z. 
    /// Somente deverão ser apresentados registros com totalizadores que possuam registros 
    /// nas tabelas TOTPARC e DET-TOTPAR ou em arquivos MFD, 
    /// na hipótese de emissão de documento fiscal com NF-e
    /// </summary>
    [Registro("REGISTRO DOS TOTALIZADORES PARCIAIS DA REDUÇÃO Z (COD 02, 2D e 60)")]
    public class RegistroC420 : Registro
    {
        /// <summary>
        /// Each C420 starts with an empty C425 child list, so callers can add item summaries at
        /// once; a C420 with no children writes no C425 lines.
        /// </summary>
        public RegistroC420()
        {
            // REG holds the record code that leads the written line, so it must stay "C420" for
            // the file to place this record under its parent Redução Z.
            REG = "C420";
            // The list is created here because the CampoSped-marked property below is read as a
            // child collection, and leaving it null would risk a failure when the children are
            // walked.
            RegistroC425 = new RegistroList<RegistroC425>();
        }

        /// <summary>
        /// Código do totalizador, conforme Tabela 4.3.6 - 
        /// Válido até mudança do tipo do equipamento, exceto para as novas formas. 
        /// Devem ser apresentados o totais dos seguintes códigos: 
        ///     • todos os totalizadores cadastrados na tabela TOTPARC do ECF 
        ///     • apenas os tipos 08 e 09 da totalização DT07 dos arquivos da Memória de Fita-Detalhe do ECF 
        ///     • DT07 de código diferente de tipos 08 e 09 a partir da existência de item com mais de uma CST_ICMS ou alíquota de 
        ///       ICMS, caso em que os resumos de item devem ser informados no Registro C425 (campo CST_ICMS não deve ser informado) 
        /// </summary>
        [CampoSped(Tamanho = 7, Descricao = "Código do totalizador", Decimais = 0, Obrigatorio = true, PreencherQuantidadeExata = false, Tipo = TipoCampo.Caractere)]
        public string COD_TOT_PAR { get; set; }

        /// <summary>
        /// Valor acumulado no totalizador, relativo à respectiva Redução Z.
        /// Para totalizadores diversos do "F1", "F2" e "N1", se o tipo do totalizador for "2" (venda) 
        /// ou "9" (síntese em relação aos meios de pagamento), 
        /// deve ser informado o valor líquido do cancelamento, se existir
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor acumulado no totalizador, relativo à respectiva Redução Z", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal VLR_ACUM_TOT { get; set; }

        /// <summary>
        /// Número do totalizador quando ocorrer mais de uma situação com a mesma carga tributária efetiva. 
        /// Numerar os totalizadores de 01 a 99, sendo a ordem de ocorrência 1, 2, 3, etc. 
        /// Não incluir o número de ocorrências quando o totalizador tratar-se de valor acumulado em função de cancelamento
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Número do totalizador quando ocorrer mais de uma situação com a mesma carga tributária efetiva", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 2, Tipo = TipoCampo.Numerico)]
        public int? NR_TOT { get; set; }

        /// <summary>
        /// Descrição da situação tributária relativa ao totalizador parcial, quando houver mais de um com a mesma carga tributária efetiva
        /// Ex: T1(FF), T1(II), T1(NN) etc na síntese em relação aos meios de pagamento
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Descrição da situação tributária relativa ao totalizador parcial, quando houver mais de um com a mesma carga tributária efetiva", Obrigatorio = false, Tipo = TipoCampo.Caractere)]
        public string DESCR_NR_TOT { get; set; }

        /// <summary>
        /// The bare CampoSped attribute carries no size or type, so this member holds nested C425
        /// records rather than a field of the C420 line itself.
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC425> RegistroC425 { get; set; }
    }
}

using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;


namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// Registro C010 – IDENTIFICAÇÃO DO ESTABELECIMENTO 
    /// 
    /// Este registro visa identificar o estabelecimento ao qual se refere a escrituração. Além disso, 
    /// identifica o tipo de escrituração (completa ou simplificada).
    /// 
    /// A substituição da escrituração simplificada implica a exclusão de todos os registros do arquivo da 
    /// pessoa jurídica ou equiparada durante aquele período. O arquivo enviado deve estar integralmente 
    /// completo.
    /// 
    /// Se ocorrer qualquer mudança no tipo de escrituração da pessoa jurídica durante o mesmo ano-calendário 
    /// em que ocorreu a fase do projeto-piloto, a substituição dos dados do arquivo já entregues será 
    /// obrigatória, nesse caso, a entrega do arquivo deve estar completo.
    /// </summary>
    [Registro("Identificação do Estabelecimento")]
    public class RegistroC010 : Registro
    {
        /// <summary>
        /// All five child lists are created here because their setters are private; a list left out
        /// would stay null, and any code that adds to it or walks it would fail.
        /// </summary>
        public RegistroC010()
        {
            // C010 is the establishment header; every C100, C400, C490, C500 and C600 record for
            // that establishment is written beneath it.
            this.REG = "C010";
            // Goods invoices (C100) for this establishment go in this list.
            this.RegistroC100 = new RegistroList<RegistroC100>();
            this.RegistroC400 = new RegistroList<RegistroC400>();
            this.RegistroC490 = new RegistroList<RegistroC490>();
            // The C500 and C600 lists hold PurchaseInvoiceRecord and
            // DailyOutboundConsolidationRecord; the record type these classes write comes from the
            // classes themselves and not from the property name.
            this.RegistroC500 = new RegistroList<PurchaseInvoiceRecord>();
            // Each child list is created empty, so an establishment with no documents of one kind
            // simply has an empty list.
            this.RegistroC600 = new RegistroList<DailyOutboundConsolidationRecord>();
        }

        /// <summary>
        /// Campo 02 - CNPJ - Número de inscrição do estabelecimento no CNPJ
        /// </summary>
        [CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Número de inscrição do estabelecimento no CNPJ")]
        public string CNPJ { get; set; }

        /// <summary>
        /// Campo 03 - IND_ESCRI - Indicador da apuração das contribuições e créditos, na escrituração das operações por NF-e e ECF, no período:
        /// 
        /// 0 – Escrituração por período de apuração (Prática de operações tributáveis e não tributáveis – composição das parcelas de receita)
        /// 
        /// 1 – Escrituração por item de documento fiscal (operações tributáveis e não tributáveis relacionadas na NF-e)
        /// </summary>
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Indicador da apuração das contribuições e créditos, na escrituração das operações por NF-e e ECF, no período")]
        public IndicadorEscrituracao IND_ESCRI { get; set; }

        #region { Filhos }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC100> RegistroC100 { get; private set; }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC400> RegistroC400 { get; private set; }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroC490> RegistroC490 { get; private set; }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<PurchaseInvoiceRecord> RegistroC500 { get; private set; }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<DailyOutboundConsolidationRecord> RegistroC600 { get; private set; }

        #endregion
    }
}

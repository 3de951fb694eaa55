/*
 * Declares plain data classes for the block 1 fuel-control records, the card and payment totals,
 * the block 1 closing, the block 9 records and the file trailer. Each constructor stamps the
 * record code into REG. Parents that own children create empty RegistroList instances so children
 * can be appended right away: 1310 holds 1320 readings, 1350 holds 1360 seals and 1370 nozzles,
 * and 9001 holds 9900 counters. Length, type, decimals and whether a value is required are
 * declared only in the CampoSped attributes. No method here checks or computes any value, so
 * counts and totals are whatever the caller assigns.
 */
using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    #region REGISTRO_1310
    /// <summary>
    /// Daily movement of one tank; its nozzle readings are kept as child objects in Registro1320
    /// rather than as separate top-level records.
    /// </summary>
    [Registro("Movimentação Diária De Combustíveis Por Tanque")]
    public class Registro1310 : Registro
    {
        public Registro1310()
        {
            // The record code is stamped at construction, so a caller never sets REG for a new
            // instance.
            this.REG = "1310";
            // Starts with an empty list so readings can be appended without a null check; the
            // setter is public, so a caller can still replace the list or set it to null.
            this.Registro1320 = new RegistroList<Registro1320>();
        }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Tanque que armazena o combustível")]
        public String NUM_TANQUE { get; set; }

        /// <summary>
        /// The volume fields share one pattern: required, numeric, three decimal places, and held
        /// as Decimal so litre fractions are stored exactly rather than approximated as binary
        /// floating point would.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Estoque no início do dia (em litros)")]
        public Decimal ESTQ_ABERT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Volume recebino no dia (em litros)")]
        public Decimal VOL_ENTR { get; set; }

        /// <summary>
        /// Nothing ties VOL_DISP to ESTQ_ABERT and VOL_ENTR, or ESTQ_ESCR to VOL_SAIDAS; any
        /// combination is accepted, so keeping these volumes consistent rests with the caller.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Volume disponível (em litros)")]
        public Decimal VOL_DISP { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Volume total das saídas (em litros)")]
        public Decimal VOL_SAIDAS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Estoque escritural (em litros)")]
        public Decimal ESTQ_ESCR { get; set; }

        /// <summary>
        /// Loss and gain are both required and non-nullable, so an unassigned one is the Decimal
        /// default of 0 rather than absent.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Valor da perda (em litros)")]
        public Decimal VAL_AJ_PERDA { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Valor do ganho (em litros)")]
        public Decimal VAL_AJ_GANHO { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Volume aferido no tanque, em litros. Estoque de fechamento físico do tanque")]
        public Decimal FECH_FISICO { get; set; }

        /// <summary>
        /// Declared as exactly six digits, which caps capacities at 999999 litres, while the Int32
        /// type itself accepts larger or negative numbers without any check.
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Capacidade de armazenagem do tanque, em litros")]
        public Int32 CAP_TANQUE { get; set; }

        [CampoSped()]
        public RegistroList<Registro1320> Registro1320 { get; set; }
    }
    #endregion

    #region REGISTRO_1320
    /// <summary>
    /// One nozzle's counter readings for the day, stored in a Registro1310's Registro1320 list;
    /// this record has no children of its own.
    /// </summary>
    [Registro("Volume De Vendas")]
    public class Registro1320 : Registro
    {
        public Registro1320()
        {
            this.REG = "1320";
        }

        /// <summary>
        /// Declared numeric but held as String, so any leading zeros the caller supplies are kept;
        /// no Tamanho is given here, unlike NUM_BICO in Registro1370, which declares 3.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 0, Descricao = "Bico ligado à bomba")]
        public String NUM_BICO { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 0, Descricao = "Número da intervenção")]
        public String NR_INTERV { get; set; }

        [CampoSped(Tamanho = 50, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Motivo da intervenção")]
        public String MOT_INTERV { get; set; }

        [CampoSped(Tamanho = 30, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Nome do interventor")]
        public String NOM_INTERV { get; set; }

        /// <summary>
        /// CNPJ_INTERV and CPF_INTERV declare exact widths of 14 and 11 digits, but the plain
        /// properties keep any value as set, punctuation included.
        /// </summary>
        [CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "CNPJ da empresa responsável pela intervenção")]
        public String CNPJ_INTERV { get; set; }

        [CampoSped(Tamanho = 11, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "CPF do técnico responsável pela intervenção")]
        public String CPF_INTERV { get; set; }

        /// <summary>
        /// Stored as given and never compared with VAL_ABERT, so a closing reading lower than the
        /// opening one is accepted.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = " Valor da leitura final do contador, no fechamento do bico")]
        public Decimal VAL_FECHA { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Valor da leitura inicial do contador, na abertura do bico")]
        public Decimal VAL_ABERT { get; set; }

        /// <summary>
        /// The only nullable number in this record, matching Obrigatorio false: null means no
        /// calibration is reported, which is distinct from 0.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 3, Descricao = "Aferições da bomba (em litros)")]
        public Decimal? VOL_AFERI { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Vendas do bico (em litros)")]
        public Decimal VOL_VENDAS { get; set; }
    }
    #endregion

    #region REGISTRO_1350
    /// <summary>
    /// A pump; its seals and its nozzles go into two separate child lists, both created empty in
    /// the constructor.
    /// </summary>
    [Registro("Bombas")]
    public class Registro1350 : Registro
    {
        public Registro1350()
        {
            this.REG = "1350";
            this.Registro1360 = new RegistroList<Registro1360>();
            this.Registro1370 = new RegistroList<Registro1370>();
        }

        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = true, Decimais = 0, Descricao = "Número de série da bomba")]
        public String SERIE { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Nome do fabricante da bomba")]
        public String FABRICANTE { get; set; }

        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = true, Decimais = 0, Descricao = "Modelo da bomba")]
        public String MODELO { get; set; }

        /// <summary>
        /// A MedicaoFiscal enum declared as an exact one-digit numeric field, so its member values
        /// need to stay within 0 to 9 to fit.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Identificador de medição")]
        public MedicaoFiscal TIPO_MEDICAO { get; set; }

        [CampoSped()]
        public RegistroList<Registro1360> Registro1360 { get; set; }

        [CampoSped()]
        public RegistroList<Registro1370> Registro1370 { get; set; }
    }
    #endregion

    #region REGISTRO_1360
    [Registro("Lacres Da Bomba")]
    public class Registro1360 : Registro
    {
        public Registro1360()
        {
            this.REG = "1360";
        }

        [CampoSped(Tamanho = 20, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número do lacre associado na bomba")]
        public String NUM_LACRE { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unassigned date is DateTime.MinValue rather than absent;
        /// it is declared as exactly eight digits.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data de aplicação do lacre")]
        public DateTime DT_APLICACAO { get; set; }
    }
    #endregion

    #region REGISTRO_1370
    /// <summary>
    /// One nozzle of a pump; NUM_TANQUE refers to a Registro1310 tank only by value, with no object
    /// reference and no check that such a tank exists.
    /// </summary>
    [Registro("Bicos Da Bomba")]
    public class Registro1370 : Registro
    {
        public Registro1370()
        {
            this.REG = "1370";
        }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Número sequencial do bico ligado a bomba")]
        public String NUM_BICO { get; set; }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Código do produto")]
        public String COD_ITEM { get; set; }

        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Tanque que armazena o combustível")]
        public String NUM_TANQUE { get; set; }
    }
    #endregion

    #region REGISTRO_1600
    /// <summary>
    /// Card totals per administrator; nothing here prevents two instances with the same COD_PART.
    /// </summary>
    [Registro("Total Das Operações Com Cartão De Crédito e/ou Débito")]
    public class Registro1600 : Registro
    {
        public Registro1600()
        {
            this.REG = "1600";
        }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "identificação da administradora do cartão de débito/crédito")]
        public String COD_PART { get; set; }

        /// <summary>
        /// Money amounts use two decimals, against three for the litre volumes above.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total das operações realizadas no período referente a Cartão de Crédito")]
        public Decimal TOT_CREDITO { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total das operações realizadas no período referente a Cartão de Débito")]
        public Decimal TOT_DEBITO { get; set; }
    }
    #endregion

    #region REGISTRO_1601
    [Registro("Total Das Operações Com Instrumentos de Pagamentos Eletrônicos")]
    public class Registro1601 : Registro
    {
        public Registro1601()
        {
            this.REG = "1601";
        }

        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Identificação da instituição que efetuou o pagamento")]
        public String COD_PART_IP { get; set; }

        /// <summary>
        /// The only optional field of this record, so null here means no intermediary is reported.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Identificação do intermediador da transação")]
        public String COD_PART_IT { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total bruto das vendas e/ou prestações de serviços no campo de incidência do ICMS, incluindo operações com imunidade do imposto")]
        public Decimal TOT_VS { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total bruto das prestações de serviços no campo de incidência do ISS")]
        public Decimal TOT_ISS { get; set; }

        /// <summary>
        /// Not computed from the other totals; following its description, a gross of 1000.00 with
        /// TOT_VS 600.00 and TOT_ISS 150.00 means the caller sets 250.00.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total de operações deduzido dos valores dos campos TOT_VS e TOT_ISS")]
        public Decimal TOT_OUTROS { get; set; }
    }
    #endregion

    #region REGISTRO_1990
    /// <summary>
    /// Closes block 1; it derives from BlockTotalRecord, and its internal constructor lets only
    /// code in this assembly create one.
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO 1")]
    public class Registro1990 : BlockTotalRecord
    {
        internal Registro1990()
        {
            this.REG = "1990";
        }
    }
    #endregion

    #region REGISTRO_9001
    [Registro("ABERTURA DO BLOCO 9")]
    public class Registro9001 : Registro
    {
        public Registro9001()
        {
            this.REG = "9001";
            // Block 9 opens with ComDados by default, unlike the B and C openings, which default
            // to SemDados.
            this.IND_MOV = IndicadorMovimentoFiscal.ComDados;
            this.Registro9900 = new RegistroList<Registro9900>();
        }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de movimento")]
        public IndicadorMovimentoFiscal IND_MOV { get; set; }

        /// <summary>
        /// The private setter lets outside code change the list's contents but never replace the
        /// list built in the constructor.
        /// </summary>
        [CampoSped()]
        public RegistroList<Registro9900> Registro9900 { get; private set; }
    }
    #endregion

    #region REGISTRO_9900
    /// <summary>
    /// One counter line: REG_BLC names a record code and QTD_REG_BLC the number of lines with it,
    /// for example "1320" with 12 when twelve nozzle readings are written.
    /// </summary>
    [Registro("Registro do Arquivo")]
    public class Registro9900 : Registro
    {
        public Registro9900()
        {
            this.REG = "9900";
            this.Registro9990 = new RegistroList<Registro9990>();
        }

        [CampoSped(Tamanho = 4, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Registro que será totalizado no próximo campo")]
        public String REG_BLC { get; set; }

        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 0, Descricao = "Total de registros do tipo informado no campo anterior")]
        public Int32 QTD_REG_BLC { get; set; }

        public RegistroList<Registro9990> Registro9990 { get; set; }
    }
    #endregion

    #region REGISTRO_9990
    /// <summary>
    /// Closes block 9; it derives from ClosingRecordBase rather than BlockTotalRecord, and only
    /// this assembly can create it.
    /// </summary>
    [Registro("ENCERRAMENTO DO BLOCO 9")]
    public class Registro9990 : ClosingRecordBase
    {
        internal Registro9990()
        {
            this.REG = "9990";
        }
    }
    #endregion

    #region REGISTRO_9999
    [Registro("Encerramento do Arquivo Digital")]
    public class Registro9999 : Registro
    {
        public Registro9999()
        {
            this.REG = "9999";
        }

        /// <summary>
        /// Nothing here counts lines, so this stays 0 unless the caller assigns the total.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 0, Descricao = "Quantidade total de linhas do arquivo digital")]
        public Int32 QTD_LIN { get; set; }
    }
    #endregion
}

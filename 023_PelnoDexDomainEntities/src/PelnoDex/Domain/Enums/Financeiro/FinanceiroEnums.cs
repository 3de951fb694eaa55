using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Financeiro {
    /// <summary>
    /// Tipos de centro de custos
    /// </summary>
    public enum CentroDeCustoTipoEnum {
        /// <summary> Tipo de Centro de custo de receita </summary>
        [Description("Receita")] Receita = 0,

        /// <summary> Tipo de Centro de custo de despesa </summary>
        [Description("Despesa")] Despesa = 1,

        /// <summary> Tipo de Centro de custo de transferência </summary>
        [Description("Transferência")] Transferencia = 2
    }

    /// <summary>
    /// Tipos de documentos (faturamento incorporado)
    /// </summary>
    public enum DocumentoTipoEnum {

        /// <summary> Tipo de documento Duplicata </summary>
        [Description("Duplicata")] Duplicata = 1,

        /// <summary> Tipo de documento Boleto </summary>
        [Description("Boleto")] Boleto = 2,

        /// <summary> Tipo de documento Cheque </summary>
        [Description("Cheque")] Cheque = 3,

        /// <summary> Tipo de documento Cartão </summary>
        [Description("Cartão")] Cartao = 4,

        /// <summary> Tipo de documento Dinheiro </summary>
        [Description("Dinheiro")] Dinheiro = 5,

        /// <summary> Tipo de documento Juros </summary>
        [Description("Juros")] Juros = 6,

        /// <summary> Tipo de documento Multa </summary>
        [Description("Multa")] Multa = 7,

        /// <summary> Tipo de documento ICMS </summary>
        [Description("ICMS")] ICMS = 8,

        /// <summary> Tipo de documento Confissão de Dívida </summary>
        [Description("Confissão de Dívida")] Confissao = 9,

        /// <summary> Tipo de documento Devolução de Crédito </summary>
        [Description("Devolução de Crédito")] DevolucaoCredito = 10,

        /// <summary> Tipo de documento Nota Promissória </summary>
        [Description("Nota Promissória")] NotaPromissoria = 11,

        /// <summary> Tipo de documento Duplicata (704) </summary>
        [Description("Duplicata 704")] Duplicata704 = 12,

        /// <summary> Tipo de documento Nota Promissória (704) </summary>
        [Description("Nota Promissória 704")] NotaPromissoria704 = 13
    }

    /// <summary>
    /// Tipos de documentos (faturamento incorporado)
    /// </summary>
    public enum FaturamentoTipoEnum {
        /// <summary> Tipo de faturamento não mapeado </summary>
        [Description("Tipo Não Mapeado")] NaoMapeado = 0,

        /// <summary> Tipo de faturamento em dinheiro </summary>
        [Description("Dinheiro")] Dinheiro = 1,

        /// <summary> Tipo de faturamento em duplicata </summary>
        [Description("Duplicata")] Duplicata = 2,

        /// <summary> Tipo de faturamento em boleto</summary>
        [Description("Boleto")] Boleto = 3,

        /// <summary> Tipo de faturamento em cheque</summary>
        [Description("Cheque")] Cheque = 4,
                
        /// <summary> Tipo de faturamento em cartão</summary>
        [Description("Cartão")] Cartao = 5,

        /// <summary> Tipo de faturamento em crédito</summary>
        [Description("Crédito")] Credito = 6,
           
        /// <summary> Tipo de faturamento em vale</summary>
        [Description("Vale")] Vale = 7,
           
        /// <summary> Tipo de faturamento pix</summary>
        [Description("Pix")] Pix = 8,

        /// <summary> Tipo de faturamento em transferência </summary>
        [Description("Transferência")] Transferencia = 9,

        /// <summary> Tipo de faturamento em depósito </summary>
        [Description("Depósito")] Deposito = 10,

        /// <summary> Tipo de faturamento em nota promissória </summary>
        [Description("Nota Promissória")] NotaPromissoria = 11,

        /// <summary> Tipo de faturamento em duplicata (704) </summary>
        [Description("Duplicata 704")] Duplicata704 = 12,

        /// <summary> Tipo de faturamento em nota promissória (704) </summary>
        [Description("Nota Promissória 704")] NotasPromissoria704 = 13
    }

    /// <summary>
    /// Tipos de paginação
    /// </summary>
    public enum PaginacaoEnum {

        /// <summary> Paginação normal </summary>
        [Description("Paginação Normal")] PaginacaoNormal = 0,

        /// <summary> Paginação maior </summary>
        [Description("Paginação Maior")] PaginacaoMaior = 1
    }

    /// <summary>
    /// Tipos de impressão do recibo
    /// </summary>
    public enum ReciboImpressaoEnum {

        /// <summary> Documento de pagar </summary>
        [Description("Pagar")] Pagar = 1,

        /// <summary> Documento de receber </summary>
        [Description("Receber")] Receber = 2
    }

    /// <summary>
    /// Tipos de movimentação que uma registradora efetua
    /// </summary>
    public enum RegistradoraTipoMovimentacaoEnum {
        /// <summary> Tipo de movimentação de dinheiro </summary>
        [Description("Espécie")] Especie = 1,

        /// <summary> Tipo de movimentação de documento </summary>
        Documento = 2
    }

    /// <summary>
    /// Tipos de emissão de boleto
    /// </summary>
    public enum TipoEmissaoBoleto {

        /// <summary> Tipo de emissão propria</summary>
        [Description("Própria")] Propria = 0,

        /// <summary> Tipo de emissão online </summary>
        [Description("On-line")] Online = 1,
    }

    /// <summary>
    /// Tipos de movimentação em espécie ou documento (faturamento incorporado)
    /// </summary>
    public enum TipoMovimentacaoEnum {

        /// <summary> Tipo de movimentação de dinheiro </summary>
        [Description("Dinheiro")] Dinheiro = 1,

        /// <summary> Tipo de movimentação de documento </summary>
        [Description("Documento")] Documento = 2
    }

    /// <summary>
    /// Tipos de ocorrência de retorno
    /// </summary>
    public enum TipoOcorrenciaRetornoEnum {

        /// <summary> Tipo de ocorrência </summary>
        [Description("Ocorrência")] Ocorrencia = 0,

        /// <summary> Tipo de motivo </summary>
        [Description("Motivo")] Motivo = 1,
    }
}

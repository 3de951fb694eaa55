using System.ComponentModel;
using System.Xml.Serialization;

namespace Veltatec.NFe.Model.Enums
{
    /// <summary>
    /// Identificação do ambiente (tpAmb).
    /// </summary>
    public enum TipoAmbiente
    {
        [XmlIgnore] Nulo = 0,
        [Description("Produção")] [XmlEnum("1")] Producao = 1,
        [Description("Homologação")] [XmlEnum("2")] Homologacao = 2
    }

    /// <summary>
    /// Unidade da federação pelo código IBGE (cUF, cOrgao, cUFAutor).
    /// </summary>
    public enum Estado
    {
        [Description("Rondônia")] [XmlEnum("11")] RO = 11,
        [Description("Acre")] [XmlEnum("12")] AC = 12,
        [Description("Amazonas")] [XmlEnum("13")] AM = 13,
        [Description("Roraima")] [XmlEnum("14")] RR = 14,
        [Description("Pará")] [XmlEnum("15")] PA = 15,
        [Description("Amapá")] [XmlEnum("16")] AP = 16,
        [Description("Tocantins")] [XmlEnum("17")] TO = 17,
        [Description("Maranhão")] [XmlEnum("21")] MA = 21,
        [Description("Piauí")] [XmlEnum("22")] PI = 22,
        [Description("Ceará")] [XmlEnum("23")] CE = 23,
        [Description("Rio Grande do Norte")] [XmlEnum("24")] RN = 24,
        [Description("Paraíba")] [XmlEnum("25")] PB = 25,
        [Description("Pernambuco")] [XmlEnum("26")] PE = 26,
        [Description("Alagoas")] [XmlEnum("27")] AL = 27,
        [Description("Sergipe")] [XmlEnum("28")] SE = 28,
        [Description("Bahia")] [XmlEnum("29")] BA = 29,
        [Description("Minas Gerais")] [XmlEnum("31")] MG = 31,
        [Description("Espírito Santo")] [XmlEnum("32")] ES = 32,
        [Description("Rio de Janeiro")] [XmlEnum("33")] RJ = 33,
        [Description("São Paulo")] [XmlEnum("35")] SP = 35,
        [Description("Paraná")] [XmlEnum("41")] PR = 41,
        [Description("Santa Catarina")] [XmlEnum("42")] SC = 42,
        [Description("Rio Grande do Sul")] [XmlEnum("43")] RS = 43,
        [Description("Mato Grosso do Sul")] [XmlEnum("50")] MS = 50,
        [Description("Mato Grosso")] [XmlEnum("51")] MT = 51,
        [Description("Goiás")] [XmlEnum("52")] GO = 52,
        [Description("Distrito Federal")] [XmlEnum("53")] DF = 53,
        [Description("Ambiente Nacional")] [XmlEnum("91")] AN = 91,
        [Description("Exterior")] [XmlEnum("99")] EX = 99
    }

    /// <summary>
    /// Situação da NF-e no sistema emissor. The numbers are those of the ERP's
    /// NotaFiscalPropriaEstado, which NotaFiscalPropriaBusiness.GetEstado maps by value.
    /// </summary>
    public enum NFeEstado
    {
        [Description("Não emitida")] NaoEmitida = 0,
        [Description("Gerada")] Gerado = 1,
        [Description("Enviada")] Enviada = 2,
        [Description("Autorizada")] Autorizada = 3,
        [Description("Erro de autorização")] ErroAutorizacao = 4,
        [Description("Cancelada")] Cancelada = 5,
        [Description("Inutilizada")] Inutilizada = 6,
        [Description("Denegada")] Denegada = 11,
        [Description("Erro não catalogado")] ErroNaoCatalogado = 999
    }

    /// <summary>
    /// Pacote de liberação dos schemas (PL) da SEFAZ.
    /// </summary>
    public enum PacoteLiberacao
    {
        [Description("PL_007")] PL_007 = 2,
        [Description("Fase 4")] Fase4 = 4,
        [Description("PL_009g")] PL_009g = 6,
        [Description("PL_009k")] PL_009k = 7,
        [Description("PL_009o")] PL_009o = 8
    }

    /// <summary>
    /// Versão do leiaute de um serviço; a descrição é o atributo versao.
    /// </summary>
    public enum VersaoServico
    {
        [Description("1.00")] [XmlEnum("1.00")] Versao100 = 100,
        [Description("1.01")] [XmlEnum("1.01")] Versao101 = 101,
        [Description("4.00")] [XmlEnum("4.00")] Versao400 = 400
    }

    /// <summary>
    /// Indicador de processamento síncrono do lote (indSinc).
    /// </summary>
    public enum IndicadorSincronizacao
    {
        [XmlEnum("0")] Assincrono = 0,
        [XmlEnum("1")] Sincrono = 1
    }

    /// <summary>
    /// Eventos da manifestação do destinatário; o valor é o tpEvento.
    /// </summary>
    public enum TipoEventoManifestacaoDestinatario
    {
        [Description("Confirmacao da Operacao")] ConfirmacaoOperacao = 210200,
        [Description("Ciencia da Operacao")] Ciencia = 210210,
        [Description("Desconhecimento da Operacao")] Desconhecimento = 210220,
        [Description("Operacao nao Realizada")] OperacaoNaoRealizada = 210240
    }
}

using System;
using System.Data;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.ECF
{
    /// <summary>
    /// R2 record: one Z reduction per company, printer serial and movement day. The unique index
    /// rejects a second reduction for the same triple even when its counters differ.
    /// </summary>
    [NamedIndex(Fields = "cEmpresa, NumeroSerie, DataMovimento", Description = "Chave por Empresa, Número de Série da Impressora e Data", Name = "IDX_cEmpresa_NumeroSerie_DataMovimento_CUSTOM_UNIQUE_INDEX", IsUnique = true)]
    [Table(Name = "TbOpr_PafReducaoZ", Description = "Tipo de Registro R2")]
    public class PafReducaoZVO : PelnoDexEntity
    {
        /// <summary>
        /// Retorna o identificador único do registro.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPafReducaoZ", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Retorna a empresa que a sessão pertence.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Retorna o ECF que a sessão pertence.
        /// </summary>
        [BelongsTo(Name = "cEcfIdentificacao", ForeignKey = "cEcfIdentificacao", Description = "Código da Empresa", Lazy = false)]
        public EcfIdentificacaoVO EcfIdentificacao { get; set; }

        /// <summary>
        /// Retorna o Número de Série 
        /// </summary>
        [Column(Name = "NumeroSerie", Header = "Número de Fabricação", IsNullable = false, Length = 20)]
        public string NumeroSerie { get; set; }

        /// <summary>
        /// Retorna a Data do Movimento
        /// </summary>
        [Column(Name = "DataMovimento", Header = "Data do Movimento", IsNullable = false, IsOnlyDatePart = true)]
        public DateTime DataMovimento { get; set; }

        /// <summary>
        /// Retorna a Data/Hora da Emissão da Redução Z
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsNullable = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Retorna o Número CRZ
        /// </summary>
        [Column(Name = "NumeroCRZ", Header = "Número CRZ", IsNullable = false, Length = 6)]
        public int NumeroCRZ { get; set; }

        /// <summary>
        /// Retorna o Número COO
        /// </summary>
        [Column(Name = "NumeroCOO", Header = "Número COO", IsNullable = false, Length = 6)]
        public int NumeroCOO { get; set; }

        /// <summary>
        /// Retorna o Número CRO
        /// </summary>
        [Column(Name = "NumeroCRO", Header = "Número CRO", IsNullable = false, Length = 6)]
        public int NumeroCRO { get; set; }

        /// <summary>
        /// Retorna a Venda Bruta Diária
        /// </summary>
        [Column(Name = "VendaBrutaDiaria", Header = "Venda Bruta Diária", IsNullable = false)]
        public decimal VendaBrutaDiaria { get; set; }

        /// <summary>
        /// Retorna o Valor do Grande Total
        /// </summary>
        [Column(Name = "ValorGrandeTotal", Header = "Valor Grande Total", IsNullable = false)]
        public decimal ValorGrandeTotal { get; set; }

        /// <summary>
        /// Retorna o Paramentro do Desconto do ISSQN
        /// </summary>
        [Column(Name = "ParametroDescontoISSQN", Header = "Parâmetro Desconto ISSQN", IsNullable = true, Length = 1)]
        public string ParametroDescontoISSQN { get; set; }

        /// <summary>
        /// Estado do processamento no Fisco
        /// </summary>
        [Column(Name = "EstadoProcessamento", Header = "Estado Processamento Fisco", IsNullable = true)]
        public PafReducaoZEstadoProcessamentoEnum? EstadoProcessamento { get; set; }

        /// <summary>
        /// Recibo do Processamento do Governo
        /// </summary>
        [Column(Name = "ReciboProcessamento", Header = "Recibo Processamento Fisco", IsNullable = true, Length = 100)]
        public string ReciboProcessamento { get; set; }

        /// <summary>
        /// Retorna o XML de Redução Z
        /// </summary>
        [Column(Name = "XmlReducaoZ", Header = "XML Redução Z", IsNullable = true, DbType = DbType.AnsiString)]
        public string XmlReducaoZ { get; set; }

        /// <summary>
        /// Retorna o XML de Redução Z que foi transmitido como recibo
        /// </summary>
        [Column(Name = "XmlReducaoZRecibo", Header = "XML Redução Z - Recibo", IsNullable = true, DbType = DbType.AnsiString)]
        public string XmlReducaoZRecibo { get; set; }

        /// <summary>
        /// Shows only the movement date. Reductions of different printers on the same day display
        /// alike.
        /// </summary>
        public override string ToString()
        {
            return FormaterUtils.FormatDate(DataMovimento);
        }
    }
}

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
    /// The unique index allows only one monthly stock record per company and reference date. A
    /// second insert for the same pair fails in the database rather than replacing the first.
    /// </summary>
    [NamedIndex(Fields = "cEmpresa, DataReferencia", Description = "Chave por Empresa e Data", Name = "IDX_cEmpresa_DataReferencia_CUSTOM_UNIQUE_INDEX",
                IsUnique = true)]
    [Table(Name = "TbOpr_PafEstoqueMensal", Description = "Tabela com Informações do Estoque Mensal do Estabelecimento")]
    public class PafEstoqueMensalVO : PelnoDexEntity
    {
        /// <summary>
        /// Retorna o identificador único do registro.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPafEstoqueMensal", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Retorna a empresa que a sessão pertence.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Retorna o Data de Referência
        /// </summary>
        [Column(Name = "DataReferencia", Header = "Data da Refêrencia", IsNullable = false, IsOnlyDatePart = true)]
        public DateTime DataReferencia { get; set; }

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
        /// Retorna o XML de Estoque Mensal
        /// </summary>
        [Column(Name = "XmlEstoqueMensal", Header = "XML Estoque Mensal", IsNullable = true, DbType = DbType.AnsiString)]
        public string XmlEstoqueMensal { get; set; }

        /// <summary>
        /// Retorna o XML de Estoque Mensal que foi transmitido como recibo
        /// </summary>
        [Column(Name = "XmlEstoqueMensalRecibo", Header = "XML Estoque Mensal - Recibo", IsNullable = true, DbType = DbType.AnsiString)]
        public string XmlEstoqueMensalRecibo { get; set; }
        
        /// <summary>
        /// Shows only the reference date, so lists and combos identify a record by its month date
        /// alone.
        /// </summary>
        public override string ToString() 
        {
            return FormaterUtils.FormatDate(DataReferencia);
        }
    }
}

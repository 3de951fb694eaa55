/*
 * Records one pending ficha print in TbOpr_ImpressaoPendenteComandaFicha, belonging to an
 * ImpressaoPendenteComandaVO through cImpressaoPendenteComanda. It carries the same tracking
 * fields as that parent: a required creation time, a nullable print time, an attempt counter and a
 * length-limited error message.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_ImpressaoPendenteComandaFicha", Description = "Tabela de Impressões Pendentes de Fichas de Comandas")]
    public class ImpressaoPendenteComandaFichaVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cImpressaoPendenteComandaFicha", Header = "Código")]
        public Double? Id { get; set; }

        [BelongsTo(Name = "cImpressaoPendenteComanda", ForeignKey = "cImpressaoPendenteComanda")]
        public ImpressaoPendenteComandaVO ImpressaoPendenteComanda { get; set; }

        [Column(Name = "DataCriacao", Header = "Data Criação", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// Nullable, unlike DataCriacao, which has no IsNullable and so must always be given.
        /// </summary>
        [Column(Name = "DataImpressao", Header = "Data Impressão", IsNullable = true, DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime? DataImpressao { get; set; }

        /// <summary>
        /// The column default is 0, so a new row counts no attempts until code sets it.
        /// </summary>
        [Column(Name = "Tentativas", Header = "Tentativas", Description = "Tentativas", Default = 0)]
        public int Tentativas { get; set; }

        /// <summary>
        /// The column length is 1000, so error text longer than that does not fit.
        /// </summary>
        [Column(Name = "MessagemErro", Header = "Messagem de Erro", Description = "Messagem de Erro", Length = 1000, IsNullable = true)]
        public string MessagemErro { get; set; }

    }
}

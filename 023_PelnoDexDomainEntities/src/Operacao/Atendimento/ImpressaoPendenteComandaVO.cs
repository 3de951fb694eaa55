/*
 * Queues a comanda print job in TbOpr_ImpressaoPendenteComanda, tied to an attendance and a
 * comanda printer, and optionally to a table order or a single item. Tracking fields hold the
 * creation time, print time, attempts, an error message and the printed quantity. Tipo and the two
 * flags set how the print is made. ImpressaoPendenteComandaFichaVO rows point back here through
 * cImpressaoPendenteComanda.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento.Comanda;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_ImpressaoPendenteComanda", Description = "Tabela de Impressões Pendentes de Comandas")]
    public class ImpressaoPendenteComandaVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cImpressaoPendenteComanda", Header = "Código")]
        public Double? Id { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendimento")]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// AtendimentoMesaPedido and AtendimentoItem are nullable, whereas Atendimento and
        /// ImpressoraComanda carry no IsNullable and must be set.
        /// </summary>
        [BelongsTo(Name = "cAtendimentoMesaPedido", ForeignKey = "cAtendimentoMesaPedido", Description = "Atendimento Mesa Pedido", IsNullable = true)]
        public AtendimentoMesaPedidoVO AtendimentoMesaPedido { get; set; }

        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", IsNullable = true)]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        [BelongsTo(Name = "cImpressoraComanda", ForeignKey = "cImpressoraComanda")]
        public ImpressoraComandaVO ImpressoraComanda { get; set; }

        /// <summary>
        /// The column default is ImpressaoComandaTipoEnum.Comanda, so a job is of that type unless
        /// another is chosen.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Default = ImpressaoComandaTipoEnum.Comanda)]
        public ImpressaoComandaTipoEnum Tipo { get; set; }

        [Column(Name = "DataCriacao", Header = "Data Criação", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// Nullable while DataCriacao is required, so a job can exist without a print time.
        /// </summary>
        [Column(Name = "DataImpressao", Header = "Data Impressão", IsNullable = true, DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime? DataImpressao { get; set; }

        [Column(Name = "Tentativas", Header = "Tentativas", Description = "Tentativas", Default = 0)]
        public int Tentativas { get; set; }

        [Column(Name = "MessagemErro", Header = "Messagem de Erro", Description = "Messagem de Erro", Length = 1000, IsNullable = true)]
        public string MessagemErro { get; set; }

        /// <summary>
        /// Defaults to false in the column.
        /// </summary>
        [Column(Name = "IsFichaIndividual", Header = "IsFichaIndividual", Default = false)]
        public bool IsFichaIndividual { get; set; }

        /// <summary>
        /// Coluna do banco usada para diferenciar se a impressão será feita respeitando ou não o PDV da estação do atendimento
        /// </summary>
        [Column(Name = "IsRespeitaPontoVenda", Header = "IsRespeitaPontoVenda", Default = false)]
        public bool IsRespeitaPontoVenda { get; set; }

        /// <summary>
        /// Counts printed copies apart from Tentativas, which counts attempts; both start at 0 by
        /// column default.
        /// </summary>
        [Column(Name = "QtdImpressa", Header = "IsFichaIndividual", Default = 0)]
        public int QtdImpressa { get; set; }

    }
}

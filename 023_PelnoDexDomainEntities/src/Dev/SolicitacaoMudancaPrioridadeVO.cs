/*
 * Records one priority change of a change request: the request, the priority-change event it
 * belongs to, the old and new order positions, a manipulated flag and a note, each mapped to a
 * column by its attribute.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Dev;


namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_SolicitacaoMudancaPrioridade", Description = "Tabela de Solicitação de Mudança")]
    public class SolicitacaoMudancaPrioridadeVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cSolicitacaoMudancaHistorico", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cSolicitacaoMudanca", ForeignKey = "cSolicitacaoMudanca")]
        public SolicitacaoMudancaVO Solicitacao { get; set; }

        /// <summary>
        /// Links the entry to the priority-change event that produced it; unlike the order columns,
        /// it has no IsNullable flag.
        /// </summary>
        [BelongsTo(Name = "cSolicitacaoMudancaAlteracaoPrioridade", ForeignKey = "cSolicitacaoMudancaAlteracaoPrioridade")]
        public SolicitacaoMudancaAlteracaoPrioridadeVO SolicitacaoMudancaAlteracaoPrioridade { get; set; }

        /// <summary>
        /// Both order positions are nullable, so an entry may lack the old position, the new one,
        /// or both.
        /// </summary>
        [Column(Name = "PrioridadeOrdemAnterior", Header = "Ordem Anterior", IsNullable = true)]
        public int? PrioridadeOrdemAnterior { get; set; }

        [Column(Name = "PrioridadeOrdemNova", Header = "Ordem Nova", IsNullable = true)]
        public int? PrioridadeOrdemNova { get; set; }

        /// <summary>
        /// The column defaults to false when no value is given.
        /// </summary>
        [Column(Name = "IsManipulada", Header = "Manipulada", Default = false)]
        public bool IsManipulada { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = true)]
        public string Observacao { get; set; }
    }
}

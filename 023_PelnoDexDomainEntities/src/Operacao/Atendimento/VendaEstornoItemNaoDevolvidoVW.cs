/*
 * Maps a read-only view of sale-return items whose quantity is not fully returned; it inherits
 * every service item column and adds the outstanding quantity.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "VwOpr_VendaEstornoItemNaoDevolvido", Description = "View de Itens não estornados de venda", IsView = true, Resource = "View.VwOpr_VendaEstornoItemNaoDevolvido.sql")]
    public class VendaEstornoItemNaoDevolvidoVW : AtendimentoItemVO, IPersisted, IManagedEntity
    {
        [Column(Name = "QuantidadeNaoDevolvida", Header = "QuantidadeNaoDevolvida")]
        public Decimal QuantidadeNaoDevolvida { get; set; }
    }
}

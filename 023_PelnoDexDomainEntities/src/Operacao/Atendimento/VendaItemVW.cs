/*
 * Maps a read-only view of service items that also exposes the sale each item belongs to, as a
 * required link.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "VwOpr_VendaItem", Description = "Tabela de Itens de Atendimento", IsView = true, Resource = "View.VwOpr_VendaItem.sql")]
    public class VendaItemVW : AtendimentoItemVO
    {
        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = false)]
        public VendaVO Venda { get; set; }
    }
}

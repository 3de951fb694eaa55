/*
 * Ties a sale item to the fuelling it sold, mapped to TbOpr_VendaItemAbastecimento.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaItemAbastecimento", Description = "Abastecimentos dos Itens de Venda")]
    public class VendaItemAbastecimentoVO : PdvEntity
    {
        /// <summary>
        /// The key is the VendaItem reference itself, declared non-nullable, so a row needs its
        /// sale item; Abastecimento may stay null.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cVendaItem", ForeignKey = "cVendaItem", IsNullable = false, Lazy = false)]
        public VendaItemVO VendaItem { get; set; }

        [BelongsTo(Name = "cAbastecimento", ForeignKey = "cAbastecimento", Header = "Abastecimento", IsNullable = true, Lazy = false)]
        public AbastecimentoVO Abastecimento { get; set; }
    }
}

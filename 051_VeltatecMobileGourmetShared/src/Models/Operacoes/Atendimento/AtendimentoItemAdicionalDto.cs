/*
 * Records one add-on applied to an order item: its quantity, value, total and kind, plus two
 * category-item DTOs for the chosen option and its modifier. ValorTotal is a plain field that
 * nothing here computes from Quantidade and Valor.
 */
using Veltatec.Mobile.Gourmet.Shared.Enums.Cadastros.Produto;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto;

namespace Veltatec.Mobile.Gourmet.Shared.Models.Operacoes.Atendimento
{
    public class AtendimentoItemAdicionalDto : Contracts.Entity
    {
        public double? Id { get; set; }
        public double? AtendimentoItemId { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorTotal { get; set; }
        public ProdutoAdicionalTipo ProdutoAdicionalTipo { get; set; }
        public decimal QtdeEmbalagem { get; set; }
        public decimal QtdeEmbalagemModificador { get; set; }
        public ProdutoAdicionalCategoriaItemDto ProdutoAdicionalCategoriaItem { get; set; }
        public ProdutoAdicionalCategoriaItemDto ProdutoAdicionalCategoriaItemModificador { get; set; }

        /// <summary>
        /// Both nested DTOs start as empty instances, so callers can set their properties without
        /// null checks. By default Newtonsoft fills these existing instances when deserializing.
        /// </summary>
        public AtendimentoItemAdicionalDto()
        {
            ProdutoAdicionalCategoriaItem = new ProdutoAdicionalCategoriaItemDto();
            ProdutoAdicionalCategoriaItemModificador = new ProdutoAdicionalCategoriaItemDto();
        }

        public override string ToString()
        {
            // Because the constructor sets this, it is null only after a caller assigns null; on a
            // fresh instance it falls through to the nested item's null Id, which yields an empty
            // string.
            if (ProdutoAdicionalCategoriaItem != null)
            {
                return ProdutoAdicionalCategoriaItem.ToString();
            }
            return base.ToString();
        }
    }
}

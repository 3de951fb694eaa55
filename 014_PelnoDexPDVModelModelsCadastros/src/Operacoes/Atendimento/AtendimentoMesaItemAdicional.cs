/*
 * Data record of one add-on line of an ordered item, with two groups of fields: the add-on itself
 * and an optional modifier, each with its own ids, description and package quantity. The modifier
 * ids are nullable, so an add-on without a modifier leaves them null.
 */
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An add-on, remover or modifier of an ordered item (ProdutoAdicionalTipoId 0, 1 or 2).
    /// </summary>
    public class AtendimentoMesaItemAdicional : Entity
    {
        public double ProdutoAdicionalCategoriaItemId { get; set; }
        public double? ProdutoAdicionalId { get; set; }
        public string ProdutoAdicionalDescricao { get; set; }
        public double? ProdutoBaseId { get; set; }
        public decimal QtdeEmbalagem { get; set; }
        public double? ProdutoAdicionalCategoriaItemModificadorId { get; set; }
        public double? ProdutoAdicionalModificadorId { get; set; }
        public string ProdutoAdicionalModificadorDescricao { get; set; }
        public double? ProdutoModificadorId { get; set; }
        public decimal QtdeEmbalagemModificador { get; set; }
        public int ProdutoAdicionalTipoId { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from Quantidade and Valor.
        /// </summary>
        public decimal ValorTotal { get; set; }
    }
}

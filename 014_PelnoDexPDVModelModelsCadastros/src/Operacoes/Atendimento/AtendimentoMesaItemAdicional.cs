namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// An add-on of an order item: the add-on category item and its base package, the modifier
    /// that replaces it when one was chosen, the add-on type (0 extra, 1 removal, 2 modifier), the
    /// quantity and the value per unit and in total (negative for a discount).
    /// </summary>
    public class AtendimentoMesaItemAdicional
    {
        public double ProdutoAdicionalCategoriaItemId { get; set; }
        public double ProdutoAdicionalId { get; set; }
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
        public decimal ValorTotal { get; set; }
    }
}

/*
 * Value type listing a product with its sale price, promotion price and quantity; ToString uses
 * the description unless it is null or empty.
 */
namespace PelnoDex.PDV.Business.BusinessResult
{
    public struct PromocaoProdutoPlanoNaoPermitidoResult
    {
        public double ProdutoId { get; set; }
        public string Descricao { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoPromocao { get; set; }
        public decimal Quantidade { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.Descricao) ? base.ToString() : this.Descricao;
        }
    }
}

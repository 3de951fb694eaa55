/*
 * Bundles a product identifier with a new current stock quantity, passed together as one
 * value-type argument.
 */
namespace PelnoDex.PDV.Business.BusinessArgs
{
    public struct ProdutoAlteraEstoqueAtualBusinessArgs
    {
        public double Id { get; set; }
        public decimal EstoqueAtual { get; set; }

        /// <summary>
        /// Sets both properties at once.
        /// </summary>
        public ProdutoAlteraEstoqueAtualBusinessArgs(double id, decimal estoqueAtual)
        {
            Id = id;
            EstoqueAtual = estoqueAtual;
        }        
    }    
}

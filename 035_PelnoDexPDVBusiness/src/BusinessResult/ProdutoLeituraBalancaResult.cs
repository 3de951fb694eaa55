/*
 * Holds a scale-label read: product, quantity, unit price and the label's product code. Internal
 * constructors limit creation to this assembly; the one taking a code leaves Produto null, and
 * ToString then shows that code instead of the product Id.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using System;

namespace PelnoDex.PDV.Business.BusinessResult
{
    public class ProdutoLeituraBalancaResult
    {
        #region declarations
        public ProdutoVW Produto { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoUnitario { get; set; }
        public string CodigoProdutoEtiquetaBalanca { get; set; }
        #endregion

        internal ProdutoLeituraBalancaResult()
        {

        }

        internal ProdutoLeituraBalancaResult(string codigoProdutoEtiquetaBalanca)
        {
            this.CodigoProdutoEtiquetaBalanca = codigoProdutoEtiquetaBalanca;
        }

        public override string ToString()
        {
            return this.Produto != null ? Convert.ToString(Produto.Id) : this.CodigoProdutoEtiquetaBalanca;
        }
    }
}

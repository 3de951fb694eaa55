/*
 * Plain data holder with only auto-properties and no logic: a string key, four nullable double
 * identifiers for company, product packaging, customer and seller, a description, and stock and
 * quantity as decimals. Any identifier left unset reads as null, while Estoque and Quantidade are
 * non-nullable and read 0.
 */
using PelnoDex.Web.Presentation.Generic;

namespace PelnoDex.Web.Presentation.Cadastros.CRM
{
    public class ProdutoFaltaEstoquePrimaryKeyPresentation
    {
        /// <summary>
        /// PrimaryKey da ProdutoFaltaEstoque
        /// </summary>
        public string ProdutoFaltaEstoquePrimaryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Empresa
        /// </summary>
        public double? EmpresaId
        {
            // Identifiers are nullable double rather than integer, so code reading them must
            // handle null before converting or comparing.
            get;
            set;
        }

        /// <summary>
        /// Produto
        /// </summary>
        public double? ProdutoEmbalagemId
        {
            get;
            set;
        }

        /// <summary>
        /// Cliente
        /// </summary>
        public double? ClienteId
        {
            get;
            set;
        }

        /// <summary>
        /// Vendedor
        /// </summary>
        public double? VendedorId
        {
            get;
            set;
        }

        /// <summary>
        /// DESCRICAO
        /// </summary>
        public string Descricao
        {
            get;
            set;
        }
        
        /// <summary>
        /// ESTOQUE
        /// </summary>
        public decimal Estoque
        {
            // Being a non-nullable decimal, an unset stock value cannot be told apart from an
            // explicit zero.
            get;
            set;
        }

        /// <summary>
        /// Quantidade
        /// </summary>
        public decimal Quantidade
        {
            get;
            set;
        }
    }
}

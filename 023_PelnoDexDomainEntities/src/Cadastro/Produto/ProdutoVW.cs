/*
 * Reads products through the VwCad_Produto view, declared with the resource
 * View.VwCad_Produto.sql. It inherits every ProdutoVO column and adds an optional fuel tank link
 * through cPostoTanque.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_Produto", Description = "Tabela de Cadastro de Produtos", IsView = true, Resource = "View.VwCad_Produto.sql")]
    public class ProdutoVW : ProdutoVO
    {
        /// <summary>
        /// Posto Combustivel Tanque
        /// </summary>
        [BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", IsNullable = true)]
        public PostoCombustivelTanqueVO Tanque { get; set; }
    }
}

/*
 * Reuses every column and display member of ProdutoEstoqueVO but reads them from the
 * VwCad_ProdutoEstoque view defined by its SQL resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "VwCad_ProdutoEstoque", Description = "View de Estoque de Produtos", IsView = true, Resource = "View.VwCad_ProdutoEstoque.sql")]
public class ProdutoEstoqueVW : ProdutoEstoqueVO
{
}

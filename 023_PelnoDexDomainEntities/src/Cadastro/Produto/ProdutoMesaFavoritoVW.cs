/*
 * Lists product packagings with a Quantidade value, read from the SQL resource of the
 * VwCad_ProdutoMesaFavorito view. Rows are keyed by the packaging alone, giving one row per
 * packaging.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "VwCad_ProdutoMesaFavorito", Description = "View de Consulta de Produtos", IsView = true, Resource = "View.VwCad_ProdutoMesaFavorito.sql")]
public class ProdutoMesaFavoritoVW : PelnoDexEntity
{
    #region Propriedades

    [CompositeKeyPart]
    [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
    public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
    /// <summary>
    /// Quantidade is a double, unlike the decimal quantities of ProdutoEstoqueVO, and is zero by
    /// default.
    /// </summary>
    [Column(Name = "Quantidade", Header = "Quantidade", Default = 0)]
    public double Quantidade { get; set; }

    #endregion Propriedades
}

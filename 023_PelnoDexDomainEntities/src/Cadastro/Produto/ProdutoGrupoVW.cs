/*
 * Reads product groups from the VwCad_ProdutoGrupo view. Each group's Id and description come with
 * an optional upload reference and the file bytes as a binary column. Unlike ProdutoGrupoVO, its
 * Id has a public setter, and it carries no gourmet, commission or emoji columns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Upload;
using System.Data;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "VwCad_ProdutoGrupo", Description = "View de grupo de Produtos", IsView = true, Resource = "View.VwCad_ProdutoGrupo.sql")]
public class ProdutoGrupoVW : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    [IncrementalKey]
    [Column(Name = "cProdutoGrupo", Header = "Código", Description = "Código do Grupo do Produto")]
    public double? Id { get; set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo do Produto", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    #endregion Campos

    #region Referências

    /// <summary>
    /// The reference is nullable through cArquivo, so a group with no upload keeps it null.
    /// </summary>
    [BelongsTo(Name = "cArquivo", ForeignKey = "cArquivo", IsNullable = true)]
    public ArquivoUploadVO ArquivoUpload { get; set; }

    /// <summary>
    /// IsMax with DbType.Binary allows unbounded binary content, so each row read can carry a whole
    /// file in this array.
    /// </summary>
    [Column(Name = "Arquivo", Header = "Arquivo", IsMax = true, DbType = DbType.Binary)]
    public byte[] Arquivo { get; set; }

    #endregion Referências

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// Returns Descricao even when it is null, with no fallback to the base text.
    /// </summary>
    public override string DefaultText => Descricao;

    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => Id,
        () => Descricao
    }.ToList();

    #endregion Métodos
}

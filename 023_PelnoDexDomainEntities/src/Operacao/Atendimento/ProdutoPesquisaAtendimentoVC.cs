/*
 * Extends the product lookup view with an AtendimentoItem reference, marked app-computed and
 * nullable, while the table attribute flags the view with IsNotDefinition.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento;

[Table(Name = "VwCad_ProdutoConsulta", Description = "View de Consulta de Produtos", IsNotDefinition = true)]
public class ProdutoPesquisaAtendimentoVC : ProdutoConsultaVW
{
    #region Properties

    [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", IsAppComputed = true, IsNullable = true)]
    public AtendimentoItemVO AtendimentoItem { get; set; }

    #endregion
}

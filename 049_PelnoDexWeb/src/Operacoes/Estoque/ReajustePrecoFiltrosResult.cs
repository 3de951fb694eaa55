/*
 * Holds a set of filter selections as settable properties with no logic of its own, so nothing
 * here checks the values or keeps them consistent with DetachedCriteria.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public class ReajustePrecoFiltrosResult
    {
        /// <summary>
        /// Every property starts as null until a caller sets it.
        /// </summary>
        public TabelaPrecoVO TabelaPreco { get; set; }
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        public ProdutoVO Produto { get; set; }
        public EfdNcmVO Ncm { get; set; }
        // filtros produto
        public ProdutoMarcaVO Marca { get; set; }
        public ProdutoGrupoVO Grupo { get; set; }
        public ProdutoSubGrupoVO SubGrupo { get; set; }
        public ProdutoSecaoVO Secao { get; set; }
        public ProdutoFamiliaVO Familia { get; set; }
        public ProdutoLinhaVO Linha { get; set; }
        /// <summary>
        /// Referencia is the one filter held as plain text rather than a value object.
        /// </summary>
        public string Referencia { get; set; }
        // fim filtros produto
        // filtros grade
        public GradeVO Grade { get; set; }
        /// <summary>
        /// Unlike the other grade fields, this holds a product packaging type.
        /// </summary>
        public ProdutoEmbalagemVO GradeEmbalagemBase { get; set; }
        public GradeLinhaVO GradeLinha { get; set; }
        public GradeColunaVO GradeColuna { get; set; }
        // fim filtros grade
        // detachedcriteria gerado pelos filtros
        public DetachedCriteria DetachedCriteria { get; set; }
    }
}

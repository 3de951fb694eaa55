/*
 * Maps price formation to TbCad_FormacaoPreco, with the overridden TabelaPreco and
 * ProdutoEmbalagem together forming its composite key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class FormacaoPreco
    /// 
    /// </summary>
    [Table(Name = "TbCad_FormacaoPreco", Description = "Tabela de Formação de Preços")]
    public class FormacaoPrecoVO : FormacaoPrecoBaseVO
    {

        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela de Preço")]
        public override TabelaPrecoVO TabelaPreco { get; set; }
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public override ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        /// <summary>
        /// Optional link to a price adjustment. FormacaoPrecoHistoricoVO declares a property of the
        /// same name that hides this one.
        /// </summary>
        [BelongsTo(Name = "cReajustePreco", ForeignKey = "cReajustePreco", IsNullable = true)]
        public ReajustePrecoOperacaoVO ReajustePreco { get; set; }

        /// <summary>
        /// Reads ProdutoEmbalagem.Descricao directly, so it throws if no package is set.
        /// </summary>
        public override string DefaultText => ProdutoEmbalagem.Descricao;
    }
}

using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    /// <summary>
    ///     Tabela: TbCad_ReclassificacaoFiscalProduto
    ///     Schema: PUBLIC
    ///     Descricao: Tabela de Reclassificação Fiscal Produto
    /// </summary>
    [Table(Name = "TbCad_ReclassificacaoFiscalProduto", Description = "Tabela de Reclassificação Fiscal Produto")]
    public class ReclassificacaoFiscalProdutoVO : PelnoDexEntity
    {
        #region Properties

        /// <summary>
        ///     Coluna: cReclassificacaoFiscal
        ///     Cabeçalho: Reclassificação Fiscal
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao:
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cReclassificacaoFiscal", ForeignKey = "cReclassificacaoFiscal")]
        public ReclassificacaoFiscalVO ReclassificacaoFiscal { get; set; }

        /// <summary>
        ///     Coluna: cProdutoEmbalagem
        ///     Cabeçalho: Produto Embalagem
        ///     Tamanho: (0,0)
        ///     Nulo: NO
        ///     Chave: FK
        ///     Descricao:
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        ///     Coluna: Proporcao
        ///     Cabeçalho: Proporção
        ///     Tamanho: (15,2)
        ///     Nulo:
        ///     Chave:
        ///     Padrao:
        ///     Descricao: Proporção de ajuste na base de cálculo do imposto. Usado para ajustar o valor correto dos produtos caso
        ///     seja necessário. Ex: Composição de Produto.
        /// </summary>
        [Column(Name = "Proporcao", Header = "Proporção")]
        public decimal Proporcao { get; set; }

        #endregion

        /// <summary>
        /// Walks ProdutoEmbalagem and then Produto with no null checks. If either is not loaded or
        /// is null, reading the text throws NullReferenceException. This entity has no Id of its
        /// own; its key is the pair of reclassification and package.
        /// </summary>
        public override string DefaultText { get { return ProdutoEmbalagem.Produto.Descricao; } }
    }
}

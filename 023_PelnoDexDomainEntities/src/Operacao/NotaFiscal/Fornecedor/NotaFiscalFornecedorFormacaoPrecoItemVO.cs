/*
 * Maps one price-formation line of a supplier invoice, holding the previous sale price and the
 * primary key of the invoice item it came from. A line is keyed by its parent price formation,
 * product packaging and price table, so each packaging has one line per price table. The two
 * overrides exist to add key and foreign-key attributes to members inherited from
 * FormacaoPrecoBaseVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorFormacaoPrecoItem", Description = "Tabela de Items de Formação de Preço de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorFormacaoPrecoItemVO : FormacaoPrecoBaseVO
    {
        #region Relationships

        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero")]
        public NotaFiscalFornecedorFormacaoPrecoVO NotaFiscalFornecedorFormacaoPreco { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public override ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco")]
        public override TabelaPrecoVO TabelaPreco { get; set; }

        #endregion

        #region Atributos

        [Column(Name = "PrecoVendaAnterior", Header = "Pr. Venda Anterior")]
        public decimal PrecoVendaAnterior { get; set; }

        [Column(Name = "NotaFiscalFornecedorItemPrimaryKey")]
        public string NotaFiscalFornecedorItemPrimaryKey { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Requires ProdutoEmbalagem and its Produto to be loaded; if either is null, reading this
        /// throws NullReferenceException.
        /// </summary>
        public override string DefaultText =>ProdutoEmbalagem.Produto.Descricao; 

        #endregion
    }
}

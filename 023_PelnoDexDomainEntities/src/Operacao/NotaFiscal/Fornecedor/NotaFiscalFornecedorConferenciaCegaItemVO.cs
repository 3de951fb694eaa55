/*
 * Maps one item of a blind check of a supplier invoice to its table. It pairs a product packaging
 * with an expected quantity, a registered quantity and a divergence flag, and it ties the item to
 * its parent check through the cOperacao column.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorConferenciaCegaItem", Description = "Tabela de Itens da Conferência Cega de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorConferenciaCegaItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Marked as an incremental key, and the protected setter leaves assigning it to this class
        /// or its subclasses.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cConferenciaCegaItem", Header = "Código", Description = "Código do Item da Conferência Cega")]
        public Double? Id { get; protected set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public NotaFiscalFornecedorConferenciaCegaVO NotaFiscalFornecedorConferenciaCega { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// The expected and registered quantities both default to 0, so an item saved without them
        /// starts with no quantity on either side.
        /// </summary>
        [Column(Name = "QuantidadeEsperada", Header = "Quantidade Esperada", Description = "Quantidade Esperada", Default = 0)]
        public Decimal QuantidadeEsperada { get; set; }

        [Column(Name = "QuantidadeRegistrada", Header = "Quantidade Registrada", Description = "Quantidade Registrada", Default = 0)]
        public Decimal QuantidadeRegistrada { get; set; }

        /// <summary>
        /// Stored as given, because nothing in this class derives it from the two quantities.
        /// </summary>
        [Column(Name = "IsDivergente", Header = "IsDivergente")]
        public Boolean IsDivergente { get; set; }

        /// <summary>
        /// Passes the product description from the packaging, or null when either the packaging or
        /// its product is not loaded, together with Id.
        /// </summary>
        public override String DefaultText => base.GetDefaultTex(this.ProdutoEmbalagem?.Produto?.Descricao, Id);
    }
}

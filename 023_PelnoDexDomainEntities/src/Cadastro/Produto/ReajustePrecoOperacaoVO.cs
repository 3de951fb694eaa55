/*
 * Describes one price adjustment tied to an OperacaoVO and a TabelaPrecoVO. It carries fixed
 * purchase, sale and wholesale prices, the same three as percentages, and cost, commission,
 * profit, wholesale profit and markup percentages. Optional references to product catalogue
 * entities (packaging, product, NCM, brand, group, subgroup, section, family, line) sit alongside
 * them, and ReajusteTipoOperacao holds the kind of operation.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Produto;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbOpr_ReajustePreco", Description = "Tabela de Operações de Reajuste de Preços")]
    public class ReajustePrecoOperacaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Nullable, so the key is null on a new instance until assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cReajustePreco", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Precision 20 with Scale 4 leaves 16 digits before the point and 4 after, for example
        /// 1234.5678; the declared Default is 0.
        /// </summary>
        [Column(Name = "PrecoCompra", Header = "Pr. Compra", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoCompra { get; set; }

        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoAtacado", Header = "Pr. Atacado", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoAtacado { get; set; }

        /// <summary>
        /// Percentage counterparts of the three prices, with the same precision, scale and default.
        /// </summary>
        [Column(Name = "PrecoCompraPercentual", Header = "Pr. Compra Percentual", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoCompraPercentual { get; set; }

        [Column(Name = "PrecoVendaPercentual", Header = "Pr. Venda Percentual", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoVendaPercentual { get; set; }

        [Column(Name = "PrecoAtacadoPercentual", Header = "Pr. Atacado Percentual", Precision = 20, Scale = 4, Default = 0)]
        public decimal PrecoAtacadoPercentual { get; set; }

        /// <summary>
        /// These four percentages share their column names with TabelaPrecoVO but set no Precision,
        /// Scale or Default here, unlike the price columns above.
        /// </summary>
        [Column(Name = "CustoFuncionalPercentual", Header = "CustoFuncionalPercentual")]
        public decimal CustoFuncionalPercentual { get; set; }

        [Column(Name = "ComissaoPercentual", Header = "ComissaoPercentual")]
        public decimal ComissaoPercentual { get; set; }

        [Column(Name = "LucroPercentual", Header = "Lucro(%)")]
        public decimal LucroPercentual { get; set; }

        [Column(Name = "LucroAtacadoPercentual", Header = "Lucro Atacado(%)")]
        public decimal LucroAtacadoPercentual { get; set; }

        /// <summary>
        /// The only one of the five percentage columns from here on that declares a Default of 0.
        /// </summary>
        [Column(Name = "MarkUpPercentual", Header = "Mark Up(%)", Default = 0)]
        public decimal MarkUpPercentual { get; set; }

        /// <summary>
        /// Required, like Operacao, whereas all nine references after it are marked IsNullable.
        /// </summary>
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela de Preço")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        /// <summary>
        /// Each of these references may be null, so a row can name none, one or several of them at
        /// once.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", IsNullable = true)]
        public ProdutoVO Produto { get; set; }

        [BelongsTo(Name = "cNCM", ForeignKey = "cNCM", Description = "NCM", IsNullable = true)]
        public EfdNcmVO NCM { get; set; }

        [BelongsTo(Name = "cProdutoMarca", ForeignKey = "cProdutoMarca", Description = "Código da Marca do Produto", IsNullable = true)]
        public ProdutoMarcaVO Marca { get; set; }

        [BelongsTo(Name = "cProdutoGrupo", ForeignKey = "cProdutoGrupo", Description = "Código do Grupo do Produto", IsNullable = true)]
        public ProdutoGrupoVO Grupo { get; set; }

        [BelongsTo(Name = "cProdutoSubgrupo", ForeignKey = "cProdutoSubgrupo", Description = "Código do Subgrupo do Produto", IsNullable = true)]
        public ProdutoSubGrupoVO SubGrupo { get; set; }

        [BelongsTo(Name = "cProdutoSecao", ForeignKey = "cProdutoSecao", Description = "Código da Seção do Produto", IsNullable = true)]
        public ProdutoSecaoVO Secao { get; set; }

        [BelongsTo(Name = "cProdutoFamilia", ForeignKey = "cProdutoFamilia", Description = "Código da Família do Produto", IsNullable = true)]
        public ProdutoFamiliaVO Familia { get; set; }

        [BelongsTo(Name = "cProdutoLinha", ForeignKey = "cProdutoLinha", Description = "Código da Linha do Produto", IsNullable = true)]
        public ProdutoLinhaVO Linha { get; set; }

        [Column(Name = "ReajusteTipoOperacao", Header = "Tipo Operação", IsNullable = true)]
        public ReajusteTipoOperacaoEnum ReajusteTipoOperacao { get; set; }
    }
}

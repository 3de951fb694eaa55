/*
 * Describes a product packaging record: its owning product, Ean, unit, QtdeEmbalagem, prices, tax
 * rule, GradeColuna and GradeLinha, and status flags, each tied to a column or foreign key by
 * attributes. Two properties, Referencia and Tributavel, are marked as subqueries whose builders
 * are named through SubQueryFuncName: ReferenciaQuery and TributavelQuery. Each builder receives
 * the outer query and an access path used to reach the outer row's keys. Display text comes from
 * Descricao, falling back to the base class, and DefaultTextExpressions lists five property paths
 * for display.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoEmbalagem", Description = "Tabela de Embalagens de Produto")]
    public class ProdutoEmbalagemVO : PelnoDexEntity
    {
        /// <summary>
        /// Nullable, so a new instance carries no key until one is set through the setter or SetId.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagem", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "Código do Produto", Lazy = true, IsNullable = false)]
        public ProdutoVO Produto { get; set; }

        [Index]
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = true, Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Declared as a unique, required index of up to 14 characters, across all packagings
        /// regardless of product.
        /// </summary>
        [Index(IsUnique = true)]
        [Column(Name = "Ean", Header = "Ean", Description = "Ean do Produto", IsNullable = false, Length = 14)]
        public string Ean { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto", Lazy = true)]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        [Column(Name = "QtdeEmbalagem", Header = "Qtd. Embalagem", Description = "Quantidade de Unidades do Produto na Embalagem", Precision = 15, Scale = 4)]
        public decimal QtdeEmbalagem { get; set; }

        [Column(Name = "IsDecomposicao", Header = "Decomposição?", Default = false)]
        public bool IsDecomposicao { get; set; }

        [BelongsTo(Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", IsNullable = true)]
        public RegraTributariaVO RegraTributaria { get; set; }

        [Column(Name = "PrecoCompra", Header = "Preço Compra", Default = 0, Scale = 4)]
        public decimal PrecoCompra { get; set; }

        [Column(Name = "Comissao", Header = "Comissão", Default = 0)]
        public decimal Comissao { get; set; }

        [Column(Name = "IsControlaDataVencimento", Header = "", Default = false)]
        public bool IsControlaDataVencimento { get; set; }

        [Column(Name = "IsIgnoraEanImportacao", Header = "", Default = false)]
        public bool IsIgnoraEanImportacao { get; set; }

        [Index]
        [Column(Name = "IsInativo", Header = "Inativo?", Default = false)]
        public bool IsInativo { get; set; }

        [Column(Name = "IsTributavel", Header = "Tributável?", IsAppComputed = true)]
        public bool IsTributavel { get; set; }

        [Column(Name = "IsAdicional", Header = "Adicional?", Default = false)]
        public bool IsAdicional { get; set; }

        /// <summary>
        /// The initializer repeats the attribute Default of 100, so a newly constructed object
        /// already holds 100 before anything is loaded or saved.
        /// </summary>
        [Column(Name = "Fator", Header = "Fator", Default = 100, Precision = 15, Scale = 4)]
        public decimal Fator { get; set; } = 100;

        [Column(Name = "DataInativo", Header = "Data Inativo", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataInativo { get; set; }

        /// <summary>
        /// Column cUsuarioInativo points at the cUsuario key; UsuarioGrade points at the same key
        /// from cUsuarioGrade, so the two can name different users.
        /// </summary>
        [BelongsTo(Name = "cUsuarioInativo", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioInativo { get; set; }

        [Column(Name = "Referencia", Header = "Referência", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "ReferenciaQuery")]
        public string Referencia { get; set; }

        /// <summary>
        /// Builds the subquery for Referencia over ProdutoReferenciaVO, selecting Descricao and
        /// applying Max(1) to the result.
        /// </summary>
        public QueryCommand ReferenciaQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Both fresh instances exist only so the lambdas can name typed property paths; none
            // of their values are read.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            var produtoReferencia = new ProdutoReferenciaVO();

            var query = QueryCommand.OfSub(produtoReferencia)
                .Select(() => produtoReferencia.Descricao)
                .Max(1);

            // Two conditions go into one DetachedCriteria: the reference's packaging Id must equal
            // the outer row's Id, reached through fatherQuery and accessPathReference, and the
            // reference must have Padrao set to true. A packaging with no such reference has no
            // row to select.
            query = query.Where(DetachedCriteria.New(
                () => query.EqProperty(produtoReferencia, produtoReferencia.ProdutoEmbalagem.Id, fatherQuery, accessPathReference, produtoEmbalagem.Id),
                () => query.EqProperty(produtoReferencia, produtoReferencia.Padrao, true)));

            query.IsNotPrintOrderBy = false;

            return query;
        }

        [Index]
        [Column(Name = "IsEstoqueFracionado", Header = "Estoque Fracionado?", Default = false)]
        public bool IsEstoqueFracionado { get; set; }

        [Index]
        [Column(Name = "IsFichaIndividual", Header = "Ficha Individual?", Default = false)]
        public bool IsFichaIndividual { get; set; }

        [BelongsTo(Name = "cProdutoAdicionalCategoria", ForeignKey = "cProdutoAdicionalCategoria", IsNullable = true)]
        public ProdutoAdicionalCategoriaVO ProdutoAdicionalCategoria { get; set; }

        /// <summary>
        /// Points back at another row of this same table through the cProdutoEmbalagem key, stored
        /// in column cProdutoEmbalagemGradeBase.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagemGradeBase", ForeignKey = "cProdutoEmbalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagemGradeBase { get; set; }

        [BelongsTo(Name = "cGradeColuna", ForeignKey = "cGradeColuna", IsNullable = true)]
        public GradeColunaVO GradeColuna { get; set; }

        [BelongsTo(Name = "cGradeLinha", ForeignKey = "cGradeLinha", IsNullable = true)]
        public GradeLinhaVO GradeLinha { get; set; }

        [Column(Name = "DataGrade", Header = "Data Grade", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataGrade { get; set; }

        [BelongsTo(Name = "cUsuarioGrade", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioGrade { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagemEquivalencia", ForeignKey = "cProdutoEmbalagemEquivalencia", IsNullable = true)]
        public ProdutoEmbalagemEquivalenciaVO ProdutoEmbalagemEquivalencia { get; set; }

        /// <summary>
        /// nameof keeps the column name and header equal to the property name if the property is
        /// renamed.
        /// </summary>
        [Column(Name = nameof(HasRegraTributariaAppComputed), Header = nameof(HasRegraTributariaAppComputed), IsAppComputed = true)]
        public bool? HasRegraTributariaAppComputed { get; set; }

        /// <summary>
        /// Shares the cRegraTributaria foreign key with RegraTributaria but is stored in its own
        /// column, cRegraTributariaModuloCalreLia.
        /// </summary>
        [BelongsTo(Name = "cRegraTributariaModuloCalreLia", ForeignKey = "cRegraTributaria", IsNullable = true)]
        public RegraTributariaVO RegraTributariaModuloCalreLia { get; set; }

        [Index]
        [Column(Name = "CalreLiaProdutoId", IsNullable = true)]
        public string CalreLiaProdutoId { get; set; }

        [Column(Name = "ZeDeliveryProdutoId", Header = "Cód. Zé", Description = "Código Zé Delivery", IsNullable = true, Length = 15)]
        public string ZeDeliveryProdutoId { get; set; }

        /// <summary>
        /// Holds a packaging Id, not a flag: TributavelQuery selects the owning product's
        /// ProdutoEmbalagemTributavel.Id.
        /// </summary>
        [Column(Name = "Tributavel", Header = "Tributável", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "TributavelQuery")]
        public int? Tributavel { get; set; }

        /// <summary>
        /// Correlates ProdutoVO with the outer row by comparing the product's cProduto column,
        /// named here as a string, with the outer row's Produto.Id; for example, an outer packaging
        /// of product 7 yields product 7's ProdutoEmbalagemTributavel.Id.
        /// </summary>
        public QueryCommand TributavelQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var produto = new ProdutoVO();
            var produtoEmbalagem = new ProdutoEmbalagemVO();

            var query = QueryCommand.OfSub(produto)
                .Select(() => produto.ProdutoEmbalagemTributavel.Id)
                .Max(1);

            query = query.Where(DetachedCriteria.New(
                () => query.EqProperty(produto, "cProduto", fatherQuery, accessPathReference, produtoEmbalagem.Produto.Id)));

            query.IsNotPrintOrderBy = false;

            return query;
        }

        [Column(Name = "PesoConferencia", Header = "Peso Conferência", Description = "Peso da Embalagem", Scale = 3, IsNullable = true)]
        public decimal PesoConferencia { get; set; }

        [Column(Name = "IsPesquisaAutoatendimento", Header = "Permite Pesquisa no Autoatendimento?", Default = false)]
        public bool IsPesquisaAutoatendimento { get; set; }

        /// <summary>
        /// Sets Id through a method call; passing null clears the key.
        /// </summary>
        public void SetId(double? id)
        {
            Id = id;
        }

        /// <summary>
        /// Captures this rather than a new instance, so the expressions point at the current
        /// object; five paths are given, the last two through references, ProdutoUnidade.Sigla and
        /// Produto.Marca.Descricao.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var produtoEmbalagem = this;

                var expressions = new Expression<Func<object>>[]
                {
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Descricao,
                    () => produtoEmbalagem.Ean,
                    () => produtoEmbalagem.ProdutoUnidade.Sigla,
                    () => produtoEmbalagem.Produto.Marca.Descricao
                };

                return expressions;
            }
        }

        public override string DefaultText
        {
            get
            {
                // Only null falls back to the base text; an empty Descricao is returned as it is.
                return this.Descricao ?? base.DefaultText;
            }
        }

        public override string ToString()
        {
            // Returns the same value as DefaultText, including the base fallback.
            return DefaultText;
        }
    }
}

/*
 * Holds one line of an energy invoice: the invoice it belongs to, the energy product, CFOP, unit,
 * quantity, and gross, discount, expense and net amounts. It then holds a CST, base, rate and
 * value for each of ICMS, PIS and COFINS, and an optional ledger account. Each figure is a plain
 * stored property, and nothing here derives totals or taxes from the others, so whatever fills the
 * line must keep them consistent. The invoice reference is part of the composite key alongside the
 * incremental Id.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia
{
    [TableAttribute(Name = "TbOpr_NotaFiscalEnergiaProdutoItem", Description = "Tabela de Produto de Notas Fiscais de Fornecedores")]
    public class NotaFiscalEnergiaProdutoItemVO : PelnoDexPersistableEntity
    {
        #region Propriedades

        /// <summary>
        /// Incremental key with a protected setter; together with the invoice reference marked
        /// below, it identifies the line.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalEnergiaProdutoItem", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Marked as a composite key part, tying each line to its parent invoice through the Numero
        /// foreign key.
        /// </summary>
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        [CompositeKeyPart]
        public NotaFiscalEnergiaVO NotaFiscalEnergia { get; set; }

        /// <summary>
        /// Links to the energy product entry, while the line keeps its own CFOP, description, unit
        /// and tax fields, which nothing here copies from the product, so they may differ from it.
        /// </summary>
        [BelongsTo(Name = "cEnergiaProduto", ForeignKey = "cEnergiaProduto", Description = "Produto Energia")]
        public EnergiaProdutoVO EnergiaProduto { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Nullable here, while the product's own description is not marked nullable.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Only the unit value uses scale 10; the other amounts keep the framework's default
        /// precision.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        #region ICMS

        /// <summary>
        /// When no CST is given, the mapping default is the code "000"; PIS and COFINS below
        /// default to "98".
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS", Default = "000")]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        /// <summary>
        /// Tax rates use precision 15 and scale 8, so a rate keeps up to eight decimal places.
        /// </summary>
        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual", Precision = 15, Scale = 8)]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        [Column(Name = "NaturezaBaseCalculo", Header = "NaturezaBaseCalculo", IsNullable = true)]
        public string NaturezaBaseCalculo { get; set; }

        #endregion

        #region PIS

        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS", Default = "98")]
        public EfdCstPisVO CstPis { get; set; }

        /// <summary>
        /// The PIS and COFINS bases default to 0, while the ICMS base carries no default.
        /// </summary>
        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0)]
        public decimal BaseCalculoPis { get; set; }

        [Column(Name = "PisPercentual", Header = "PisPercentual", Precision = 15, Scale = 8)]
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }

        #endregion

        #region COFINS

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS", Default = "98")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0)]
        public decimal BaseCalculoCofins { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual", Precision = 15, Scale = 8)]
        public decimal CofinsPercentual { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        #endregion

        // Conta contábil
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }
        #endregion
    }
}

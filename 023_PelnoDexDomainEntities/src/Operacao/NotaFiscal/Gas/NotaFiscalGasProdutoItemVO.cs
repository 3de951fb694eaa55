/*
 * Maps one product line of a gas invoice. The row points to its invoice, the gas product and its
 * own CFOP, unit, CST and ledger-account references. It stores quantity, gross and net amounts,
 * expenses, discount and the ICMS, PIS and COFINS bases, rates and values as separate columns. The
 * class computes none of these amounts; every total and tax figure is whatever the caller assigns
 * before saving.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas
{
    [Table(Name = "TbOpr_NotaFiscalGasProdutoItem", Description = "Tabela de Produto de Notas Fiscais de Gás")]
    public class NotaFiscalGasProdutoItemVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// The row carries both an incremental key here and a composite key part on the invoice
        /// reference below, so its identity involves both the generated number and the invoice.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalGasProdutoItem", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The invoice link is part of the item's key, so an item is tied to one invoice through
        /// the Numero column.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalGasVO NotaFiscalGas { get; set; }

        [BelongsTo(Name = "cGasProduto", ForeignKey = "cGasProduto", Description = "Produto Gás")]
        public GasProdutoVO GasProduto { get; set; }

        /// <summary>
        /// The CFOP, unit and situation codes are held in the item's own columns, apart from the
        /// matching references on GasProduto, so an item can hold values that differ from its
        /// product's.
        /// </summary>
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Declared nullable, unlike the product's own description, so an item may be saved without
        /// text of its own.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Same precision and scale as the product's unit price: at most five integer digits and
        /// ten decimals.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// Gross and net totals are independent columns; nothing here ties them to Quantidade times
        /// ValorUnitarioBruto or to the discount and expense fields, so callers must keep them
        /// consistent.
        /// </summary>
        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "OutrasDespesasPercentual", Header = "Produto Outras Despesas Percentual", IsNullable = true)]
        public decimal OutrasDespesasPercentual { get; set; }

        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        /// <summary>
        /// Both the percentage and the absolute discount are stored, and the class does not derive
        /// one from the other.
        /// </summary>
        [Column(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS")]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// Free-text column, nullable, kept as a string rather than a reference to a code table.
        /// </summary>
        [Column(Name = "NaturezaBaseCalculo", Header = "NaturezaBaseCalculo", IsNullable = true)]
        public string NaturezaBaseCalculo { get; set; }

        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", IsNullable = true)]
        public decimal BaseCalculoPis { get; set; }

        [Column(Name = "PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", IsNullable = true)]
        public decimal BaseCalculoCofins { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// The only nullable reference on the item, so a line can be saved without a ledger
        /// account.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }
    }
}

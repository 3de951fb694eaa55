/*
 * Describes one product line of a telecommunication invoice as a record of the
 * TbOpr_NotaFiscalTelecomunicacaoProdutoItem table. Each property carries either a Column
 * attribute for a plain value or a BelongsTo attribute for a link to another entity through the
 * named foreign key column. An item is tied to its invoice header, product, CFOP, unit and ledger
 * account. It stores quantity, gross and net totals, extra charges and discount, plus separate
 * base, rate and value groups for ICMS, PIS and COFINS. Nothing is computed here: totals and taxes
 * are kept exactly as they are assigned.
 */
using Veltatec.Base;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao
{
    [Table(Name = "TbOpr_NotaFiscalTelecomunicacaoProdutoItem", Description = "Tabela de Produto de Notas Fiscais de Telecomunicação")]
    public class NotaFiscalTelecomunicacaoProdutoItemVO : PelnoDexPersistableEntity
    {
        #region Fields

        /// <summary>
        /// Incremental key with a protected setter, so only this class, a subclass or
        /// reflection-based code can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalTelecomunicacaoProdutoItem", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Marked as part of a composite key and joined on the Numero column, which ties each item
        /// to its parent invoice as well as to its own Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalTelecomunicacaoVO NotaFiscalTelecomunicacao { get; set; }

        [BelongsTo(Name = "cTelecomunicacaoProduto", ForeignKey = "cTelecomunicacaoProduto", Description = "Produto Telecomunicação")]
        public TelecomunicacaoProdutoVO TelecomunicacaoProduto { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Precision 15 with scale 10 leaves five digits before the decimal point, so a unit price
        /// such as 12345.0123456789 fits while 123456.0 does not.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "OutrasDespesasPercentual", Header = "Produto Outras Despesas Percentual", IsNullable = true)]
        public decimal OutrasDespesasPercentual { get; set; }

        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// ICMS group: the CST link plus base, rate and value. The PIS and COFINS groups below
        /// repeat the same pattern.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS")]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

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
        /// The only link declared nullable, so an item may be saved without a ledger account.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }

        #endregion
    }
}

/*
 * Maps one product line of a water invoice to TbOpr_NotaFiscalAguaProdutoItem. It hangs off its
 * invoice through the Numero column and links the water product, CFOP, unit and an optional ledger
 * account. It stores quantity, gross and net values, other expenses, discount, and the ICMS, PIS
 * and COFINS bases, rates and amounts, each with its own CST code. The type only holds values:
 * nothing in it computes or checks totals, so the code that builds the line must fill the amounts
 * and keep them consistent.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua
{
    [Table(Name = "TbOpr_NotaFiscalAguaProdutoItem", Description = "Tabela de Produto de Notas Fiscais de Água")]
    public class NotaFiscalAguaProdutoItemVO : PelnoDexPersistableEntity
    {
        #region Properties

        /// <summary>
        /// The setter is protected, so outside code cannot assign the incremental code. Together
        /// with NotaFiscalAgua it forms the row key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalAguaProdutoItem", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The link to the parent invoice is stored only in the Numero column, so items are matched
        /// to their invoice by that number alone.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(
            Name = "Numero", ForeignKey = "Numero",
            Description = "Nota Fiscal de Entrada")]
        public NotaFiscalAguaVO NotaFiscalAgua { get; set; }
        
        [BelongsTo(
            Name = "cAguaProduto", ForeignKey = "cAguaProduto",
            Description = "Produto Água")]
        public AguaProdutoVO AguaProduto { get; set; }

        [BelongsTo(
            Name = "cCfop", ForeignKey = "cCfop",
            Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }
        
        [BelongsTo(
            Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade",
            Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Precision 15 with scale 10 keeps up to ten decimal places and five integer digits, e.g.
        /// 1.2345678901 per unit.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "OutrasDespesasPercentual", Header = "Produto Outras Despesas Percentual", IsNullable = true)]
        public decimal OutrasDespesasPercentual { get; set; }

        [Column(Name = "OutrasDespesas", Header = "Outras Despesas")]
        public decimal OutrasDespesas { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }


        /// <summary>
        /// The ICMS group pairs its CST code with base, rate and value, and nothing here derives
        /// one of them from the others.
        /// </summary>
        [BelongsTo(
            Name = "cCstIcms", ForeignKey = "cCstIcms",
            Description = "Código do CST ICMS")]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        [Column(Name = "NaturezaBaseCalculo", Header = "NaturezaBaseCalculo", IsNullable = true)]
        public string NaturezaBaseCalculo { get; set; }


        /// <summary>
        /// PIS and COFINS follow the same layout as ICMS: a CST link, then base, rate and amount.
        /// </summary>
        [BelongsTo(
            Name = "cCstPis", ForeignKey = "cCstPis",
            Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", IsNullable = true)]
        public decimal BaseCalculoPis { get; set; }

        [Column(Name = "PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }


        [BelongsTo(
            Name = "cCstCofins", ForeignKey = "cCstCofins",
            Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", IsNullable = true)]
        public decimal BaseCalculoCofins { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// Optional ledger account link. The other links on this line carry no IsNullable setting.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }

        #endregion Properties
    }
}

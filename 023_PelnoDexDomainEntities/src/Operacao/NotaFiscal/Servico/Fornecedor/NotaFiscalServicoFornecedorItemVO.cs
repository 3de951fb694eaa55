/*
 * Maps one line of a supplier service invoice to the table TbOpr_NotaFiscalServicoFornecedorItem
 * through attributes alone. The class has no methods, so every quantity, price, discount and tax
 * figure is stored exactly as assigned. The item links to its parent invoice, the service, the
 * CFOP, the ISSQN, PIS and COFINS tax codes and an optional ledger account through
 * BelongsToAttribute references. Each reference names the foreign-key column that holds the
 * related code.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Fornecedor
{
    [TableAttribute(Name = "TbOpr_NotaFiscalServicoFornecedorItem", Description = "Tabela de Serviços de Notas Fiscais de Serviço")]
    public class NotaFiscalServicoFornecedorItemVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Surrogate key marked as incremental; it is declared double? so an item can carry null
        /// here before a value is assigned.
        /// </summary>
        [IncrementalKeyAttribute]
        [ColumnAttribute(Name = "cNotaFiscalServicoFornecedorItem", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// The parent-invoice reference is this item's composite key part and is joined on the
        /// column Numero, which ties each item to the invoice with that number.
        /// </summary>
        [CompositeKeyPartAttribute]
        [BelongsToAttribute(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Serviço Fornecedor")]
        public NotaFiscalServicoFornecedorVO NotaFiscalServicoFornecedor { get; set; }

        [BelongsToAttribute(Name = "cServico", ForeignKey = "cServico", Description = "Serviço")]
        public ServicoVO Servico { get; set; }

        [BelongsToAttribute(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [ColumnAttribute(Name = "Descricao", Header = "Descrição", Length=500, IsNullable = true)]
        public string Descricao { get; set; }

        [ColumnAttribute(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Read as an SQL decimal(15,10), precision 15 with scale 10 leaves five digits before the
        /// decimal point: 99999.9999999999 fits, 100000 does not. The other monetary columns in
        /// this class set no precision.
        /// </summary>
        [ColumnAttribute(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// Gross total, net total, other expenses and the two discount fields are independent
        /// columns, and nothing in this class derives one from another, so whoever fills the item
        /// sets each value separately.
        /// </summary>
        [ColumnAttribute(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        [ColumnAttribute(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }


        [ColumnAttribute(Name = "OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [ColumnAttribute(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [ColumnAttribute(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        #region Impostos

        /// <summary>
        /// Each tax block pairs a CST reference with base, rate and value columns; as with the
        /// totals, the tax value is stored as given and is not computed here from base and rate.
        /// </summary>
        [BelongsToAttribute(Name = "cCstIssqn", ForeignKey = "cCstIssqn", Description = "Código do CST Issqn")]
        public EfdCstIssqnVO CstIssqn { get; set; }

        [ColumnAttribute(Name = "BaseCalculoIssqn", Header = "BaseCalculoIssqn", IsNullable = true)]
        public decimal BaseCalculoIssqn { get; set; }

        [ColumnAttribute(Name = "IssqnPercentual", Header = "IssqnPercentual")]
        public decimal IssqnPercentual { get; set; }

        [ColumnAttribute(Name = "IssqnValor", Header = "IssqnValor")]
        public decimal IssqnValor { get; set; }

        [ColumnAttribute(Name = "NaturezaBaseCalculo", Header = "NaturezaBaseCalculo", IsNullable = true)]
        public string NaturezaBaseCalculo { get; set; }



        [BelongsToAttribute(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [ColumnAttribute(Name = "BaseCalculoPis", Header = "BaseCalculoPis", IsNullable = true)]
        public decimal BaseCalculoPis { get; set; }

        [ColumnAttribute(Name = "PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        [ColumnAttribute(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }



        [BelongsToAttribute(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [ColumnAttribute(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", IsNullable = true)]
        public decimal BaseCalculoCofins { get; set; }

        [ColumnAttribute(Name = "CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        [ColumnAttribute(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        #endregion Impostos

        [BelongsToAttribute(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }
    }
}

/*
 * Maps one service line of an own-issued service invoice to the TbOpr_NotaFiscalServicoPropriaItem
 * table through the framework's attributes, and holds no logic of its own. Each row has its own
 * incremental code and, as a key part, the parent invoice reached through its Numero column. It
 * also links to the service, the CFOP, a CST table for each tax and an optional ledger account. It
 * stores quantity, gross and net totals, discounts and, for each of ISSQN, PIS and COFINS, a base,
 * a rate and a value.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Propria
{
    [Table("TbOpr_NotaFiscalServicoPropriaItem", Description = "Tabela de Serviços de Notas Fiscais de Serviço")]
    public class NotaFiscalServicoPropriaItemVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// This incremental code and the CompositeKeyPart on NotaFiscalServicoPropria are the two
        /// key attributes on this class.
        /// </summary>
        [IncrementalKey]
        [Column("cNotaFiscalServicoPropriaItem", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Links to the parent invoice through the Numero column and is part of the key, so the
        /// invoice is part of an item's identity.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo("Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Serviço Própria")]
        public NotaFiscalServicoPropriaVO NotaFiscalServicoPropria { get; set; }

        [BelongsTo("cServico", ForeignKey = "cServico", Description = "Serviço")]
        public ServicoVO Servico { get; set; }

        [BelongsTo("cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column("Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }

        [Column("Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Precision 15 with Scale 10 leaves five digits before the decimal point, for example
        /// 12345.0123456789. The other money columns here declare no precision.
        /// </summary>
        [Column("ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        [Column("ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Shown under the header ValorTotal although the property holds the net total. Nothing in
        /// this class derives it from the gross total, discount or other-expense columns, so
        /// callers set each value themselves.
        /// </summary>
        [Column("ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        [Column("OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [Column("DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        [Column("DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// ISSQN, PIS and COFINS each follow the same group: a CST reference, then base, rate and
        /// value columns. None of these columns is computed from the others here.
        /// </summary>
        [BelongsTo("cCstIssqn", ForeignKey = "cCstIssqn", Description = "Código do CST Issqn")]
        public EfdCstIssqnVO CstIssqn { get; set; }

        [Column("BaseCalculoIssqn", Header = "BaseCalculoIssqn", IsNullable = true)]
        public decimal BaseCalculoIssqn { get; set; }

        [Column("IssqnPercentual", Header = "IssqnPercentual")]
        public decimal IssqnPercentual { get; set; }

        [Column("IssqnValor", Header = "IssqnValor")]
        public decimal IssqnValor { get; set; }

        [BelongsTo("cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [Column("BaseCalculoPis", Header = "BaseCalculoPis", IsNullable = true)]
        public decimal BaseCalculoPis { get; set; }

        [Column("PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        [Column("PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }

        [BelongsTo("cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column("BaseCalculoCofins", Header = "BaseCalculoCofins", IsNullable = true)]
        public decimal BaseCalculoCofins { get; set; }

        [Column("CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        [Column("CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// This is the only reference in the class marked nullable, so an item can be stored
        /// without a ledger account.
        /// </summary>
        [BelongsTo("cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }
    }
}

/*
 * Maps per-company settings of a payment plan to TbCad_FinanceiroFormaPagamentoEmpresa; the plan
 * and the company together form a composite key, so each pair has at most one row, holding
 * percentage discount and surcharges that all default to 0.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;


namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroFormaPagamentoEmpresa", Description = "Tabela de Cadastro de Plano de Pagamento")]
    public class FinanceiroFormaPagamentoEmpresaVO: PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name="cFormaPagamento", ForeignKey="cFormaPagamento", Description="Código da Forma de Pagamento")]
        public FinanceiroFormaPagamentoVO FinanceiroFormaPagamento { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name= "cEmpresa", ForeignKey= "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [Column(Name="DescontoPercentual", Header="Desconto(%)", Default=0)]
        public decimal DescontoPercentual { get; set; }

        [Column(Name= "AcrescimoPercentual", Header= "Acréscimo(%)", Default=0)]
        public decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// A per-instalment surcharge, kept separate from the flat AcrescimoPercentual.
        /// </summary>
        [Column(Name = "AcrescimoPorParcelaPercentual", Header = "Acréscimo por Parcela(%)", Default = 0)]
        public decimal AcrescimoPorParcelaPercentual { get; set; }
    }
}

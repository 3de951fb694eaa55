/*
 * Maps a payment plan to TbCad_FinanceiroFormaPagamento. It holds the payment means the plan uses,
 * its instalment count and the days between instalments, its card brand and network, its cost
 * centre and bearer, and flags that say where the plan may be used. Most of the flags are bool
 * columns that are indexed and default to false. A new plan is therefore not released for sale,
 * purchase, mobile or the other uses until the matching flag is set. MeioPagamento and RedeCartao
 * are declared Lazy, while the other references are not.
 */
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;


namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Objeto de Valor com o mapeamento da tabela "TbCad_FinanceiroFormaPagamento"
    /// </summary>
    [Table(Name = "TbCad_FinanceiroFormaPagamento", Description = "Tabela de Cadastro de Plano de Pagamento")]
    public class FinanceiroFormaPagamentoVO: PelnoDexEntity
    {
        /// <summary>
        /// Key column cFormaPagamento. Unlike FinanceiroMeioPagamentoVO.Id, its setter is public,
        /// so any code can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name="cFormaPagamento", Header="Código", Description="Código do Plano de Pagamento")]
        public double? Id { get; set; }

        [BelongsTo(Name="cMeioPagamento", ForeignKey="cMeioPagamento", Description="Código do Meio de Pagamento", Lazy=true)]
        public FinanceiroMeioPagamentoVO MeioPagamento { get; set; }
        
        [Index]
        [Column(Name="Descricao", Header="Descrição", Description="Descrição do Plano de Pagamento", IsNullable=false)]
        public string Descricao { get; set; }

        [Column(Name= "Carencia", Header= "Carência", Description= "Dias de Carência do Plano de Pagamento", IsNullable=true)]
        public int Carencia { get; set; }

        /// <summary>
        /// The property maps to the column QtdeParcelas, so SQL written against the table must use
        /// that name. A plan of 3 instalments every 30 days stores 3 here and 30 in
        /// DiasEntreParcelas.
        /// </summary>
        [Column(Name="QtdeParcelas", Header="Parcelas", Description="Quantidade de Parcelas do Plano de Pagamento", IsNullable=false)]
        public int QuantidadeParcelas { get; set; }

        [Column(Name="DiasEntreParcelas", Header="Dias", Description="Dias Entre Parcelas do Plano de Pagamento", IsNullable=false)]
        public int DiasEntreParcelas { get; set; }

        /// <summary>
        /// Indexed flag for the monthly due-date rule given in the column description; defaults to
        /// false.
        /// </summary>
        [Index]
        [Column(Name="Mensal", Header="Mensal", Description="Plano usa regra de vencimento mensal, mesmo dia todo mês", IsNullable=false, Default=false)]
        public bool Mensal { get; set; }

        /// <summary>
        /// Optional free-text formula for the instalment days. No Length is declared for it.
        /// </summary>
        [Column(Name= "Formula", Header= "Formula", Description= "Formula de Dias das Parcelas do Plano de Pagamento", IsNullable= true)]
        public string Formula { get; set; }

        [BelongsTo(Name= "cBandeiraCartao", ForeignKey= "cBandeiraCartao", Description= "Código da Bandeira do Cartão", IsNullable= true)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao{ get; set; }

        /// <summary>
        /// Optional card network, joined through cOperadoraCartao, the key column of
        /// FinanceiroRedeCartaoVO. The card brand above it is also optional but is not declared
        /// Lazy.
        /// </summary>
        [BelongsTo(Name= "cOperadoraCartao", ForeignKey= "cOperadoraCartao", Description= "Código da Operadora do Cartão", IsNullable= true, Lazy= true)]
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        /// <summary>
        /// A required flag with no declared Default. A new object still holds false, the C# default
        /// for bool.
        /// </summary>
        [Column(Name="UsaMaxParcelas", Header="Usa Max. Parcelas", Description="Plano permite usar número de parcelas flexíveis, tendo um máximo de parcelas", IsNullable=false)]
        public bool UsaMaxParcelas { get; set; }

        /// <summary>
        /// Commission is a decimal that defaults to 0, as does ValorMinimoParcela further down.
        /// </summary>
        [Column(Name="ComissaoPorcentagem", Header="Comissão(%)", Description="Valor Comissão", Default=0)]
        public decimal ComissaoPorcentagem { get; set; }

        /// <summary>
        /// Venda, Compra, Mobile, IsCentralCredito, IsConvenio, IsComissionado and IsRestrito are
        /// each indexed, required and default to false. A plan is released for a given use only
        /// once its flag is set.
        /// </summary>
        [Index]
        [Column(Name="Venda", Header="Venda", Description="Plano liberado para uso na venda", IsNullable=false, Default=false)]
        public bool Venda { get; set; }

        [Index]
        [Column(Name="Compra", Header="Compra", Description="Plano liberado para uso na compra", IsNullable=false, Default=false)]
        public bool Compra { get; set; }

        [Index]
        [Column(Name="Mobile", Header="Mobile", IsNullable=false, Default=false)]
        public bool Mobile { get; set; }

        [Index]
        [Column(Name="IsCentralCredito", Header="Central de Crédito?", Description="Plano liberado para uso na central de crédito?", IsNullable=false, Default=false)]
        public bool IsCentralCredito { get; set; }

        [Index]
        [Column(Name="IsConvenio", Header="Convênio?", IsNullable=false, Default=false)]
        public bool IsConvenio { get; set; }

        [Index]
        [Column(Name="IsComissionado", Header="Comissionado?", IsNullable=false, Default=false)]
        public bool IsComissionado { get; set; }

        [Index]
        [Column(Name="IsRestrito", Header="Restrito?", IsNullable=false, Default=false)]
        public bool IsRestrito { get; set; }

        [Column(Name="ValorMinimoParcela", Header="Parcela Mínima", Description="Valor mínimo da parcela", Default=0)]
        public decimal ValorMinimoParcela { get; set; }

        [BelongsTo(Name= "cCentroCusto", ForeignKey= "cCentroCusto", Description= "Código do Centro de Custo", IsNullable= true)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Optional bearer, joined through cFinanceiroPortador, the key column of
        /// FinanceiroPortadorVO.
        /// </summary>
        [BelongsTo(Name= "cFinanceiroPortador", ForeignKey= "cFinanceiroPortador", Description= "Código do Portador", IsNullable= true)]
        public FinanceiroPortadorVO Portador { get; set; }

        /// <summary>
        /// Negative flag, the opposite of Ativo on the bank account: false, the default, leaves the
        /// plan in use.
        /// </summary>
        [Index]
        [Column(Name= "IsInativo", Header= "Inativo?", Description= "Forma de Pagamento Inativa?", Default=false)]
        public bool IsInativo { get; set; }

        [Column(Name="IsPedirSenhaSupervisor", Header= "Pedir Senha de Supervisor?", Description= "Pedir Senha de Supervisor?", Default=false)]
        public bool IsPedirSenhaSupervisor { get; set; }

        #region Default

        /// <summary>
        /// Falls back to the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Copies this into a local that the lambdas capture, then returns expressions for
                // Id and Descricao in that order.
                var entityInstance = this;
                return Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion
    }
}

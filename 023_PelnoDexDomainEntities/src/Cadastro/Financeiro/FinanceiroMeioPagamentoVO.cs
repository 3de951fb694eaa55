/*
 * Maps a payment means to TbCad_FinanceiroMeioPagamento. It holds a description plus one required
 * bool marker for each kind of means: cash, term, card, TEF, cheque, voucher, boleto, credit and
 * Pix. Dinheiro, Prazo, Cartao, Cheque and Vale declare no Default, while TEF, Boleto, Credito and
 * Pix default to false. Payment plans in FinanceiroFormaPagamentoVO refer to a means through
 * cMeioPagamento.
 */
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;


namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// Objeto de Valor com o mapeamento da tabela "TbCad_FinanceiroMeioPagamento"
    /// </summary>
    [Table(Name = "TbCad_FinanceiroMeioPagamento", Description = "Tabela de Cadastro de Meio de Pagamento")]
    public class FinanceiroMeioPagamentoVO: PelnoDexEntity
    {
        /// <summary>
        /// Key column cMeioPagamento with a protected setter, so only this class and its subclasses
        /// can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name="cMeioPagamento", Header="Código", Description="Código do Meio de Pagamento")]
        public double? Id { get; protected set; }

        [Column(Name="Descricao", Header="Descrição", Description="Descrição do Meio de Pagamento", IsNullable=false)]
        public string Descricao { get; set; }

        /// <summary>
        /// The markers are independent bools, and nothing here stops more than one of them from
        /// being true at the same time.
        /// </summary>
        [Column(Name="Dinheiro", Header="Dinheiro", Description="Marcador de Meio de Pagamento Dinheiro", IsNullable=false)]
        public bool Dinheiro { get; set; }

        [Column(Name= "Prazo", Header= "Prazo", Description= "Marcador de Meio de Pagamento Prazo", IsNullable=false)]
        public bool Prazo { get; set; }

        [Column(Name="Cartao", Header="Cartão", Description="Marcador de Meio de Pagamento Cartão", IsNullable=false)]
        public bool Cartao { get; set; }

        [Column(Name = "TEF", Header = "TEF", Description = "Marcador de Meio de Pagamento TEF", IsNullable = false, Default=false)]
        public bool TEF { get; set; }

        [Column(Name="Cheque", Header="Cheque", Description="Marcador de Meio de Pagamento Cheque", IsNullable=false)]
        public bool Cheque { get; set; }

        [Column(Name="Vale", Header="Vale", Description="Marcador de Meio de Pagamento Vale", IsNullable=false)]
        public bool Vale { get; set; }

        [Column(Name="Boleto", Header="Boleto", Description="Marcador de Meio de Pagamento Boleto", IsNullable=false, Default=false)]
        public bool Boleto { get; set; }

        [Column(Name="Credito", Header="Crédito", Description="Marcador de Meio de Pagamento Crédito", IsNullable=false, Default=false)]
        public bool Credito { get; set; }

        [Column(Name = "Pix", Header = "Pix", Description = "Marcador de Meio de Pagamento Pix", IsNullable = false, Default = false)]
        public bool Pix { get; set; }

        #region Default

        /// <summary>
        /// Falls back to the base text when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The local lets the lambdas capture this instance. The list references Id and
                // then Descricao.
                var entityInstance = this;
                return Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

        #endregion
    }
}

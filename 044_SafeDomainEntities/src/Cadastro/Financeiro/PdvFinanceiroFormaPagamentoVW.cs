/*
 * Maps the database view VwPlanosPDV, defined by the View.VwPlanosPDV.sql resource, to payment
 * plans with their payment method loaded eagerly. Each plan carries an instalment count, the days
 * between instalments, a formula, an interest percentage and two permission flags.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    /// <summary>
    /// Terminal payment plans view.
    /// </summary>
    [Table(Name = "VwPlanosPDV", Description = "Planos de Pagamento", IsView = true, Resource = "View.VwPlanosPDV.sql")]
    public class PdvFinanceiroFormaPagamentoVW : SafeEntity
    {

        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Código")]
        public double Id { get; set; }

        /// <summary>
        /// Lazy = false loads the PdvFinanceiroMeioPagamentoVW together with the plan, through the
        /// PlanoECF column. Because IsNullable = true, a plan without that value has a null
        /// MeioPagamento.
        /// </summary>
        [BelongsTo(Name = "PlanoECF", ForeignKey = "Codigo", IsNullable = true, Lazy = false)]
        public PdvFinanceiroMeioPagamentoVW MeioPagamento { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        /// <summary>
        /// The property names differ from the columns: Qtd maps to QuantidadeParcelas, and Dias
        /// below maps to DiasEntreParcelas.
        /// </summary>
        [Column(Name = "Qtd", Header = "Parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "Dias", Header = "Dias")]
        public int DiasEntreParcelas { get; set; }

        [Column(Name = "DiasFormula", Header = "Formula")]
        public string Formula { get; set; }

        /// <summary>
        /// The header marks this value as a percentage rather than a fraction.
        /// </summary>
        [Column(Name = "Juros", Header = "Juros em percentual")]
        public decimal Juros { get; set; }

        [Column(Name = "PedirSenhaSuper", Header = "Requer Senha Supervisor")]
        public bool RequerSenhaSuper { get; set; }

        [Column(Name = "PermitePrecoAtacadoPDV", Header = "Permite Venda Preço Atacado?")]
        public bool PermitePrecoAtacadoPDV { get; set; }

        public override string DefaultText
        {
            get
            {
                return Descricao ?? base.DefaultText;
            }
        }
    }

}

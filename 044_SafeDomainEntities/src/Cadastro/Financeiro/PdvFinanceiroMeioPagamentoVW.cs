/*
 * Maps the database view VwMeiosPagamentoPDV, defined by the View.VwMeiosPagamentoPDV.sql
 * resource, to payment methods. Each method has a description and eight boolean flags marking its
 * kind. PdvFinanceiroFormaPagamentoVW loads these rows as its MeioPagamento.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "VwMeiosPagamentoPDV", IsView = true, Resource = "View.VwMeiosPagamentoPDV.sql")]
    public class PdvFinanceiroMeioPagamentoVW : SafeEntity
    {

        /// <summary>
        /// The key is an int, unlike the double keys of the other entities in this namespace.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Codigo", Header = "Código")]
        public int Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        /// <summary>
        /// Each flag is mapped on its own, and nothing in this class stops several of them from
        /// being true at once.
        /// </summary>
        [Column(Name = "Dinheiro", Header = "Dinheiro")]
        public bool Dinheiro { get; set; }

        [Column(Name = "Prazo", Header = "Prazo")]
        public bool Prazo { get; set; }

        [Column(Name = "Cartao", Header = "Cartão")]
        public bool Cartao { get; set; }

        [Column(Name = "Cheque", Header = "Cheque")]
        public bool Cheque { get; set; }

        [Column(Name = "Vale", Header = "Vale")]
        public bool Vale { get; set; }

        [Column(Name = "Credito", Header = "Crédito")]
        public bool Credito { get; set; }

        [Column(Name = "Pix", Header = "Pix")]
        public bool Pix { get; set; }

        [Column(Name = "Troca", Header = "Troca")]
        public bool Troca { get; set; }


        public override string DefaultText
        {
            get
            {
                // Uses the base text when Descricao is null; an empty string is returned as is.
                return Descricao ?? base.DefaultText;
            }
        }
    }

}

/*
 * Describes a means of payment, mapped to TbCad_FinanceiroMeioPagamento, as a code, a description
 * and a set of kind flags such as Dinheiro, Cartao, TEF and Pix. The flags are independent
 * columns, so one record may carry several of them or none, and nothing in the class picks one
 * over another.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroMeioPagamento", Description = "Meios de Pagamento")]
    public class FinanceiroMeioPagamentoVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cMeioPagamento", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Each flag from here down to Troca stands on its own; for example, setting Cartao does
        /// not set TEF or any other flag.
        /// </summary>
        [Column(Name = "Dinheiro", Header = "Dinheiro")]
        public bool Dinheiro { get; set; }

        [Column(Name = "Prazo", Header = "Prazo")]
        public bool Prazo { get; set; }

        [Column(Name = "Cartao", Header = "Cartao")]
        public bool Cartao { get; set; }

        [Column(Name = "TEF", Header = "T E F")]
        public bool TEF { get; set; }

        [Column(Name = "Cheque", Header = "Cheque")]
        public bool Cheque { get; set; }

        [Column(Name = "Vale", Header = "Vale")]
        public bool Vale { get; set; }

        [Column(Name = "Credito", Header = "Credito")]
        public bool Credito { get; set; }

        [Column(Name = "Boleto", Header = "Boleto")]
        public bool Boleto { get; set; }

        [Column(Name = "Pix", Header = "Pix")]
        public bool Pix { get; set; }

        [Column(Name = "Deposito", Header = "Deposito")]
        public bool Deposito { get; set; }

        [Column(Name = "Troca", Header = "Troca")]
        public bool Troca { get; set; }

        /// <summary>
        /// The code the e-commerce side gives this means of payment; the terminal's data does not
        /// carry it.
        /// </summary>
        public string CodigoMeioPagamentoEcommerce { get; set; }

        /// <summary>
        /// Only a null Descricao falls back to the base text.
        /// </summary>
        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}

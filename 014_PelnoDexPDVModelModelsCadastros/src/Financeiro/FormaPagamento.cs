/*
 * Describes one payment option per company: an int link to a payment means, instalment count and
 * spacing, a surcharge percentage, and flags for supervisor password, wholesale price and debit or
 * credit card use. ToString shows Descricao, or the base text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    public class FormaPagamento : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cFormaPagamento")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// This link to cMeioPagamento is an int, while MeioPagamento.Id is a double, so only whole
        /// ids fit here.
        /// </summary>
        [Column("cMeioPagamento")]
        public int MeioPagamentoId { get; set; }
        public int QtdeParcelas { get; set; }
        public int DiasEntreParcelas { get; set; }
        public bool Mensal { get; set; }
        public string Formula { get; set; }
        public bool UsaMaxParcelas { get; set; }
        public decimal AcrescimoPercentual { get; set; }
        public bool RequerSenhaSuper { get; set; }
        public bool PermitePrecoAtacado { get; set; }
        public bool CartaoDebito { get; set; }
        public bool CartaoCredito { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}

using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A customer's current credit position: limit, credit balance, open receivables with their
    /// first and last due dates, and the customer state.
    /// </summary>
    public class ClienteFinanceiro : Entity
    {
        public double Id { get; set; }
        public decimal Limite { get; set; }
        public decimal Credito { get; set; }
        public decimal ValorTitulosEmAberto { get; set; }
        public DateTime? PrimeiroVencimento { get; set; }
        public DateTime? UltimoVencimento { get; set; }
        public int Estado { get; set; }
    }
}

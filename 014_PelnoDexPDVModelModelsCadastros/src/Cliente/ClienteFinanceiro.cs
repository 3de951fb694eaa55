using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A customer's credit situation in the back office: limit, credit, open titles and their due dates.
    /// </summary>
    public class ClienteFinanceiro : Entity
    {
        [Column("cCliente")]
        public double Id { get; set; }
        public decimal Limite { get; set; }
        public decimal Credito { get; set; }
        public decimal ValorTitulosEmAberto { get; set; }
        public DateTime? PrimeiroVencimento { get; set; }
        public DateTime? UltimoVencimento { get; set; }
        public int Estado { get; set; }
    }
}

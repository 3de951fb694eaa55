using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale
{
    /// <summary>
    /// A voucher's issue date, value and what is left of it.
    /// </summary>
    public class ValeDetalheResponse : Entity
    {
        public string ControleId { get; set; }
        public DateTime Emissao { get; set; }
        public decimal ValorVale { get; set; }
        public decimal ValorRestante { get; set; }
    }
}

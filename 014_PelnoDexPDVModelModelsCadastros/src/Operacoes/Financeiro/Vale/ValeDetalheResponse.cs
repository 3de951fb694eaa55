using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale
{
    /// <summary>
    /// A voucher's issue date, value and remaining value. Its text is the control number.
    /// </summary>
    public class ValeDetalheResponse : Entity
    {
        public DateTime Emissao { get; set; }
        public string ControleId { get; set; }
        public decimal ValorVale { get; set; }
        public decimal ValorRestante { get; set; }

        public override string ToString() => this.ControleId;
    }
}

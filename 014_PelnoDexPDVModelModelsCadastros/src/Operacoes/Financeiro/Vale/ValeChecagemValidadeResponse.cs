using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale
{
    /// <summary>
    /// A voucher still valid in the back office and what is left of it.
    /// </summary>
    public class ValeChecagemValidadeResponse : Entity
    {
        public string ControleId { get; set; }
        public decimal ValorRestante { get; set; }
    }
}

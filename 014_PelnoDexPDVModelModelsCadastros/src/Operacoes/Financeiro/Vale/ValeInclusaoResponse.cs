
namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale
{
    /// <summary>
    /// The voucher the back office made for a sale's change, and its balance.
    /// </summary>
    public class ValeInclusaoResponse
    {
        public string ControleId { get; set; }
        public decimal Saldo { get; set; }
    }
}

using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The NF-e series and number the back office reserved for a sale.
    /// </summary>
    public class NFeIniciadaResult : Entity
    {
        public string Serie { get; set; }
        public double? Numero { get; set; }
    }
}

using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria
{
    /// <summary>
    /// Invoices of one model and series issued at the PDVs that the back office still waits for, and how old the oldest is.
    /// </summary>
    public class NFePendenteDtoResult : Entity
    {
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public int QuantidadeNotas { get; set; }
        public int TotalDias { get; set; }
    }
}

using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria
{
    /// <summary>
    /// Invoices of one model and series still pending in the back office: how many, and for how
    /// many days.
    /// </summary>
    public class NFePendenteDtoResult : Entity
    {
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public int QuantidadeNotas { get; set; }
        public int TotalDias { get; set; }
    }
}

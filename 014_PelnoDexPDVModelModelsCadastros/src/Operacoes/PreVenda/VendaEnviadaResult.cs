using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The back office's answer to a sale sent by the PDV: the PDV's sale id and the id the back
    /// office gave it.
    /// </summary>
    public class VendaEnviadaResult : Entity
    {
        public double? VendaPdvId { get; set; }
        public double? VendaGestorId { get; set; }
    }
}

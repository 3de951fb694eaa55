using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Supervisao
{
    /// <summary>
    /// A PDV operator's request that a supervisor release an operation remotely: who asks, why,
    /// and the credential the operation needs.
    /// </summary>
    public class LiberacaoRemotaSupervisorDtoRequest : Entity
    {
        public double OperadorId { get; set; }
        public string OperadorNome { get; set; }
        public string Motivo { get; set; }
        public string Observacao { get; set; }
        public int SupervisorCredencialId { get; set; }
        public string Value { get; set; }
    }
}


namespace PelnoDex.PDV.Model.Models.Operacoes.Supervisao
{
    /// <summary>
    /// An operator's request that a supervisor grant a permission from the back office.
    /// </summary>
    public class LiberacaoRemotaSupervisorDtoRequest
    {
        public double OperadorId { get; set; }
        public string OperadorNome { get; set; }
        public string Motivo { get; set; }
        public string Observacao { get; set; }
        public int SupervisorCredencialId { get; set; }
        public string Value { get; set; }
    }
}

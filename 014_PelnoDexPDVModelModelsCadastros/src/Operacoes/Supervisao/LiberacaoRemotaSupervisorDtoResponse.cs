using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Model.Enums;

namespace PelnoDex.PDV.Model.Models.Operacoes.Supervisao
{
    /// <summary>
    /// The state of a remote release request and the supervisor who answered it.
    /// </summary>
    public class LiberacaoRemotaSupervisorDtoResponse : Entity
    {
        public LiberacaoRemotaSupervisorSituacaoEnum Situacao { get; set; }
        public double? SupervisorId { get; set; }
        public string SupervisorNome { get; set; }
    }
}

using PelnoDex.PDV.Model.Enums;

namespace PelnoDex.PDV.Model.Models.Operacoes.Supervisao
{
    /// <summary>
    /// Where a remote supervisor request stands, and who answered it.
    /// </summary>
    public class LiberacaoRemotaSupervisorDtoResponse
    {
        public LiberacaoRemotaSupervisorSituacaoEnum Situacao { get; set; }
        public double? SupervisorId { get; set; }
        public string SupervisorNome { get; set; }
    }
}

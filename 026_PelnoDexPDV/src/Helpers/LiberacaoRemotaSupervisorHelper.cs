/*
 * Two thin wrappers that pass remote supervisor-release requests to DataSyncHelper. One sends a
 * new request and returns a double, which the other takes as the request id to check. Both pass
 * 5000 and a lambda that builds the failure message.
 */
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;

namespace PelnoDex.PDV.Helpers
{
    public static class LiberacaoRemotaSupervisorHelper
    {
        public static double GerarNovaSolicitacaoLiberacaoRemotaSupervisor(LiberacaoRemotaSupervisorDtoRequest liberacaoRemotaSupervisorSolicitacaoRequest)
            => DataSyncHelper.Send(x => x.GerarNovaSolicitacaoLiberacaoRemotaSupervisor(liberacaoRemotaSupervisorSolicitacaoRequest), 5000, () => "Falha ao gerar nova solicitação de liberação remota de supervisor no Sistema Gestor");

        /// <summary>
        /// Uses Receive, where the first wrapper uses Send, and returns the response object for the
        /// given id.
        /// </summary>
        public static LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacaoLiberacaoRemotaSupervisor(double solicitacaoLiberacaoRemotaId)
            => DataSyncHelper.Receive(x => x.ChecarSolicitacaoLiberacaoRemotaSupervisor(solicitacaoLiberacaoRemotaId), 5000, () => "Falha ao checar solicitação de liberação remota de supervisor no Sistema Gestor");
    }
}

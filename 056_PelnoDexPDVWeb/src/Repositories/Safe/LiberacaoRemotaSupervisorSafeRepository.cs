/*
 * Handles remote supervisor approval as two calls to SafeIntegratorBusiness, both scoped to the
 * current EmpresaId. GerarSolicitacao creates a request and returns its numeric id.
 * ChecarSolicitacao takes that id and returns the request's current state, so a caller has to
 * create a request before it can check one.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class LiberacaoRemotaSupervisorSafeRepository : SafeRepository, ILiberacaoRemotaSupervisorRepository
    {
        public double GerarSolicitacao(LiberacaoRemotaSupervisorDtoRequest solicitacaoDto)
        {
            var solicitacaoLiberacaoRemotaId = IntegratorBusiness.SafeIntegratorBusiness.
                GerarSolicitacaoLiberacaoRemotaSupervisor(EmpresaId, solicitacaoDto);

            return solicitacaoLiberacaoRemotaId;
        }

        public LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacao(double solicitacaoLiberacaoRemotaId)
        {
            var solicitacao = IntegratorBusiness.SafeIntegratorBusiness.
                ChecarSolicitacaoLiberacaoRemotaSupervisor(EmpresaId, solicitacaoLiberacaoRemotaId);

            return solicitacao;
        }
    }
}

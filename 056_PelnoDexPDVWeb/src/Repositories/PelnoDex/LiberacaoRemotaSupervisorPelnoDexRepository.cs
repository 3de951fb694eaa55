/*
 * Forwards remote supervisor authorization to the integrator business layer, scoped to the current
 * company. GerarSolicitacao creates a request and returns its numeric id. The caller later passes
 * that id to ChecarSolicitacao to read the request's state.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class LiberacaoRemotaSupervisorPelnoDexRepository : PelnoDexRepository, ILiberacaoRemotaSupervisorRepository
    {
        public Double GerarSolicitacao(LiberacaoRemotaSupervisorDtoRequest solicitacaoDto)
        {
            return PelnoDexIntegratorBusiness.GerarSolicitacaoLiberacaoRemotaSupervisor(EmpresaId, solicitacaoDto);
        }

        public LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacao(Double solicitacaoLiberacaoRemotaId)
        {
            return PelnoDexIntegratorBusiness.ChecarSolicitacaoLiberacaoRemotaSupervisor(EmpresaId, solicitacaoLiberacaoRemotaId);
        }
    }
}

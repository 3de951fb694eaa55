/*
 * Extends IRepository with a remote supervisor release. GerarSolicitacao returns a numeric id, and
 * ChecarSolicitacao takes that id to read the response.
 */
using System;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface ILiberacaoRemotaSupervisorRepository : IRepository, IDisposable
    {
        double GerarSolicitacao(LiberacaoRemotaSupervisorDtoRequest solicitacaoDto);

        LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacao(double solicitacaoLiberacaoRemotaId);
    }
}

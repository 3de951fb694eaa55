/*
 * Extends IRepository with one parameterless check that returns the system release status.
 */
using System;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface ILiberacaoSistemaRepository : IRepository, IDisposable
    {
        LiberacaoSistemaDtoResponse ChecarLiberacao();
    }
}

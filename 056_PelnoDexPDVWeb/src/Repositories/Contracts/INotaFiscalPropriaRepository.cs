/*
 * Extends IRepository with the last number used for a model and series, and a list of pending NF-e
 * for a model.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface INotaFiscalPropriaRepository : IRepository, IDisposable
    {
        double UltimoNumero(string modelo, string serie);
        IList<NFePendenteDtoResult> NFesPendentes(string modelo);
    }
}

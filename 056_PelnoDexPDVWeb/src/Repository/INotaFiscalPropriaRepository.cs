/*
 * Disposable contract for NotaFiscalPropria reads. UltimoNumero returns a double for a modelo and
 * serie pair. NFesPendentes lists pending-NFe result DTOs for one modelo.
 */
using PelnoDex.PDV.Model.Models.Operacoes.MovimentoDiario;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface INotaFiscalPropriaRepository : IDisposable
    {
        double UltimoNumero(string modelo
                          , string serie
                          );

        IList<NFePendenteDtoResult> NFesPendentes(string modelo);
    }
}

/*
 * Extends IRepository with voucher lookups by control id: a validity check, details for several
 * ids, and the balance as a decimal.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IValeRepository : IRepository, IDisposable
    {
        ValeChecagemValidadeResponse ChecarValidade(string controleId);
        IList<ValeDetalheResponse> Detalhes(IList<string> controleIds);
        decimal Saldo(string controleId);
    }
}

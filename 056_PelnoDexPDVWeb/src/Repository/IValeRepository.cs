/*
 * Disposable contract for Vale lookups keyed by controleId strings: a validity check, details for
 * several ids at once, and a Decimal saldo.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IValeRepository : IDisposable
    {
        ValeChecagemValidadeDTOResult ChecarValidade(string controleId);

        IList<ValeDetalheDTOResult> Detalhes(IList<string> controleIds);

        Decimal Saldo(string controleId);

    }
}

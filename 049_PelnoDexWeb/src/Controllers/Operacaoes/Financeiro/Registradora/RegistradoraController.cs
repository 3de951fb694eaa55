/*
 * Serves the Registradora movement grid together with totals. Before the query runs,
 * RegistradoraBeforeExecuteQuery rejects any request that has neither an opening filter nor a
 * complete date range of at most three days. After the query runs, ProcessRegistradoraEntityList
 * reuses the query's criteria to compute balances per type plus credit and debit totals. It then
 * writes a running balance into each returned row.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.ViewModels.Generic;
using PelnoDex.Web.ViewModels.Operacoes.Registradora;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Operacaoes.Financeiro.Registradora
{
    public class RegistradoraController : UcGridPanelBaseController
    {
        [HttpPost]
        public IHttpActionResult GetRegistradoraData(UcGridPanelPresentation requestPresentation)
        {
            var responseViewModel = GetEntityQuery<RegistradoraResumoUcGridPanelViewModel>(requestPresentation,
                null,
                ProcessRegistradoraEntityList,
                null,
                null,
                null,
                RegistradoraBeforeExecuteQuery);

            return Json(responseViewModel);
        }

        private void ProcessRegistradoraEntityList(UcGridPanelPresentation ucGridPanelPresentation, RegistradoraResumoUcGridPanelViewModel responseViewModel, IList<Veltatec.Domain.Contracts.Contracts.IEntity> entityList, QueryCommand query)
        {
            // A separate entity manager runs the totals queries and is disposed at the end of the
            // block.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var empresa = Empresa;
                var dc = query.Criteria;
                // This is applied to the criteria object shared with the grid query, before each
                // business call reuses it.
                DetachedCriteria.SetPrintTableNameAsAlias(dc);

                responseViewModel.SaldoTipoDinheiro = RegistradoraBusiness.GetSaldoTipoDinheiro(em, dc);
                responseViewModel.SaldoTipoDuplicata = RegistradoraBusiness.GetSaldoTipoDuplicata(em, dc);
                responseViewModel.SaldoTipoBoleto = RegistradoraBusiness.GetSaldoTipoBoleto(em, dc);
                responseViewModel.SaldoTipoCheque = RegistradoraBusiness.GetSaldoTipoCheque(em, dc);
                responseViewModel.SaldoTipoCartao = RegistradoraBusiness.GetSaldoTipoCartao(em, dc);
                responseViewModel.SaldoTipoCredito = RegistradoraBusiness.GetSaldoTipoCredito(em, dc);
                responseViewModel.SaldoTipoVale = RegistradoraBusiness.GetSaldoTipoVale(em, dc);
                responseViewModel.SaldoTipoPix = RegistradoraBusiness.GetSaldoTipoPix(em, dc);

                responseViewModel.SaldoCredito = RegistradoraBusiness.GetTotalCredito(em, dc);
                responseViewModel.SaldoDebito = RegistradoraBusiness.GetTotalDebito(em, dc);
                // For example, credits of 500 and debits of 120 give a SaldoTotal of 380.
                responseViewModel.SaldoTotal = responseViewModel.SaldoCredito - responseViewModel.SaldoDebito;
            }

            if (entityList.Count > 0)
            {
                // The running balance starts at zero and follows the rows of entityList in their
                // returned order. For example, saldos of 100, -30 and 50 become 100, 70 and 120.
                decimal saldoAcumulado = 0;
                // Every row must be a RegistradoraMovimentacaoVW, or the foreach cast throws.
                foreach (RegistradoraMovimentacaoVW item in entityList)
                {
                    saldoAcumulado += item.Saldo;
                    item.SaldoAcumulado = saldoAcumulado;
                }
            }
        }

        private void RegistradoraBeforeExecuteQuery(UcGridPanelPresentation ucGridPanelPresentation)
        {
            var registradoraTurnoFilter = GetFilterValue<string>(ucGridPanelPresentation.Filters, "RegistradoraAbertura");
            var dataInicialFilter = GetFilterValue<object>(ucGridPanelPresentation.Filters, "Data", 0);
            var dataFinalFilter = GetFilterValue<object>(ucGridPanelPresentation.Filters, "Data", 1);

            // A non-empty RegistradoraAbertura filter skips all four date checks. Otherwise both
            // ends of the Data filter (indices 0 and 1) are required, and the checks run in order
            // so the message names what is missing.
            if (dataInicialFilter == null && dataFinalFilter == null && registradoraTurnoFilter.IsEmpty())
            {
                throw new Exception("É necessário definir um intervalo de datas de até no máximo três dias.");
            }
            if (dataInicialFilter == null && registradoraTurnoFilter.IsEmpty())
            {
                throw new Exception("É necessário definir uma data inicial.");
            }
            if (dataFinalFilter == null && registradoraTurnoFilter.IsEmpty())
            {
                throw new Exception("É necessário definir uma data final.");
            }
            // TimeSpan.Days counts whole days. The 1st to the 4th gives 3 and passes, the 1st to
            // the 5th gives 4 and throws, and 3 days 23 hours still counts as 3.
            if (registradoraTurnoFilter.IsEmpty() && dataInicialFilter != null && dataFinalFilter != null
                && (dataFinalFilter.ToDateTime() - dataInicialFilter.ToDateTime()).Days > 3)
            {
                throw new Exception("Não é possível filtrar um intervalo maior que três dias.");
            }
        }
    }
}

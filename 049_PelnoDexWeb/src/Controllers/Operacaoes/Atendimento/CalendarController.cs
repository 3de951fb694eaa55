/*
 * Returns the days that have active agenda appointments around the month of the posted date. It
 * reads only each appointment's id and start date, then turns every start date into a
 * day-month-year dictionary key with a null value, so appointments sharing a day end up as one
 * key.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento {
    public class CalendarController : BaseAuthenticatedApiController {
        [HttpPost]
        public Dictionary<string, string> GetAgendaCompromissos(CalendarRequest requestData) {
            DateTime date = requestData.DateTime;
            int ano = date.Year;
            int mes = date.Month;

            AgendaCompromissoVO reg = new AgendaCompromissoVO();
            // The window runs from 15 days before the 1st to 15 days after the month's last day,
            // so it also covers days of the neighbouring months.
            IList<AgendaCompromissoVO> lista = reg.GetAll<AgendaCompromissoVO>(
                ExpressionList.New(
                    () => reg.Id,
                    () => reg.DataInicio),
                DetachedCriteria.New(
                    () => reg.DataInicio >= new DateTime(ano, mes, 1).AddDays(-15),
                    () => reg.DataInicio <= new DateTime(ano, mes, DateTimeUtils.GetLastDay(ano, mes)).AddDays(15),
                    () => reg.IsInativo == false
                    ));

            if (lista.Count < 1)
                return new Dictionary<string, string>();

            Dictionary<string, string> listaReg = new Dictionary<string, string>();

            foreach (AgendaCompromissoVO objComp in lista) {
                DateTime data = ConvertibleUtils.ToDateTime(objComp.DataInicio);
                // Keys are not zero-padded: day 5 of month 3 yields a key beginning "5-3-".
                DictionaryUtils.AddUnique(listaReg, string.Format("{0}-{1}-{2}", data.Day, data.Month, data.Year), null);
            }

            return listaReg;
        }
    }
}

/*
 * Turns appointment entities into calendar events serialized as JSON, and loads one user's active
 * appointments for one company within a date window. The single-item ToEventJson wraps its item in
 * an array and hands it to the list form. The list form maps each item through GetEvent into an
 * EventCollection and serializes the collection with JSON.AltConverters. GetEvent can first refill
 * the fields it maps. GetCompromissos opens its own entity manager and disposes it once the list
 * is returned.
 */
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Agenda
{
    public static class AgendaBusiness
    {
        public static String ToEventJson(this AgendaCompromissoVO agendaCompromisso, Boolean fill = false)
        {
            if (agendaCompromisso == null)
                return null;

            // Wrapping the item in a one-element array keeps a single mapping and serialization
            // path for both overloads.
            return ToEventJson(new AgendaCompromissoVO[] { agendaCompromisso }, fill);
        }

        public static String ToEventJson(this IEnumerable<AgendaCompromissoVO> agendaCompromissoList, Boolean fill = false)
        {
            // A null or empty input gives null rather than an empty JSON array, so callers must
            // handle null.
            if (agendaCompromissoList == null ||
                !agendaCompromissoList.Any())
                return null;

            EventCollection evento = new EventCollection();
            foreach (var agendaCompromisso in agendaCompromissoList)
                evento.Add(GetEvent(agendaCompromisso, fill));

            return JSON.Serialize(evento, JSON.AltConverters);
        }

        public static Event GetEvent(AgendaCompromissoVO agendaCompromisso, Boolean fill)
        {
            if (fill)
            {
                var agendaCompromissoVO = new AgendaCompromissoVO();
                // When fill is set, the passed instance is replaced by the result of FillEntity
                // over the six listed fields. These are every field the mapping below reads except
                // Id.
                agendaCompromisso = EntityUtils.FillEntity(agendaCompromisso
                    , ExpressionList.New(
                          () => agendaCompromissoVO.AgendaId
                        , () => agendaCompromissoVO.Titulo
                        , () => agendaCompromissoVO.DataInicio
                        , () => agendaCompromissoVO.DataFinal
                        , () => agendaCompromissoVO.IsDiaTodo
                        , () => agendaCompromissoVO.Observacao
                    )
                );
            }

            // Both ids go through ConvertibleUtils.ToInteger because the event expects integer
            // ids. Titulo, dates, IsDiaTodo and Observacao are copied unchanged.
            Event evento = new Event
            {
                EventId = ConvertibleUtils.ToInteger(agendaCompromisso.Id),
                CalendarId = ConvertibleUtils.ToInteger(agendaCompromisso.AgendaId),
                Title = agendaCompromisso.Titulo,
                StartDate = agendaCompromisso.DataInicio,
                EndDate = agendaCompromisso.DataFinal,
                IsAllDay = agendaCompromisso.IsDiaTodo,
                Notes = agendaCompromisso.Observacao,
            };

            return evento;
        }

        public static IList<AgendaCompromissoVO> GetCompromissos(EmpresaVO empresa, UsuarioVO usuario, DateTime? start, DateTime? end)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var agendaCompromissoVO = new AgendaCompromissoVO();
                // Only the listed columns are selected. The criteria keep inactive appointments
                // out and require the whole appointment to lie inside the window. For a window
                // from day 1 to day 31, an appointment running from day 30 into the next month is
                // left out because its DataFinal is past the end.
                IList<AgendaCompromissoVO> compromissoList = em.GetAllList(agendaCompromissoVO

                    , ExpressionList.New(
                          () => agendaCompromissoVO.Id
                        , () => agendaCompromissoVO.DataInicio
                        , () => agendaCompromissoVO.DataFinal
                        , () => agendaCompromissoVO.AgendaId
                        , () => agendaCompromissoVO.Empresa.Id
                        , () => agendaCompromissoVO.IsDiaTodo
                        , () => agendaCompromissoVO.Titulo
                        , () => agendaCompromissoVO.Usuario.Id
                        , () => agendaCompromissoVO.Observacao
                    )

                    , DetachedCriteria.New(
                          () => agendaCompromissoVO.Empresa.Id == empresa.Id
                        , () => agendaCompromissoVO.Usuario.Id == usuario.Id
                        , () => agendaCompromissoVO.IsInativo == false
                        , () => agendaCompromissoVO.DataInicio >= start
                        , () => agendaCompromissoVO.DataFinal <= end
                    )
                );

                // The list is returned from inside the using block, so the manager is disposed
                // right after the query.
                return compromissoList;
            }
        }
    }
}

using System;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento
{
    /// <summary>
    /// The date the calendar shows, posted to GetAgendaCompromissos.
    /// </summary>
    public class CalendarRequest
    {
        public DateTime DateTime { get; set; }
    }
}

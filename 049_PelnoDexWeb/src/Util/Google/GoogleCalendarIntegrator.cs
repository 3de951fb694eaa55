/*
 * Reads a user's Google Calendar data through the Calendar API. The constructor hands the calendar
 * scope and the user to the base integrator, GetService builds a CalendarService from the
 * resulting credential and stores it, and the three read methods use that stored service. Each
 * read method returns either the API result or the caught Exception, so callers must check the
 * runtime type of what comes back.
 */
using static Google.Apis.Auth.OAuth2.Web.AuthorizationCodeWebApp;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Entities.Sistema.Google;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Serialization.Serializers;

namespace PelnoDex.Web.Util.Google
{
    public class GoogleCalendarIntegrator : GoogleIntegrator
    {
        public CalendarService CalendarService { get; set; }

        public GoogleCalendarIntegrator(UsuarioVO usuario)
            : base(new[] { CalendarService.Scope.Calendar }, usuario)
        {
        }

        /// <summary>
        /// Keeps the service in CalendarService as well as returning it; the read methods
        /// dereference that property, so this must have run before any of them.
        /// </summary>
        protected override BaseClientService GetService(AuthResult authorization, UsuarioVO usuario)
        {
            CalendarService = new CalendarService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = authorization.Credential,
                ApplicationName = ApplicationName
            });

            return CalendarService;
        }

        public Object GetCalendarList()
        {
            try
            {
                CalendarListResource.ListRequest request = CalendarService.CalendarList.List();

                return request.Execute();
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        public Object GetCalendar(string calendarId)
        {
            try
            {
                // Blocking on .Result wraps failures in an AggregateException, so the exception
                // returned here is that wrapper, unlike GetCalendarList, which calls Execute
                // directly.
                return CalendarService.CalendarList.Get(calendarId).ExecuteAsync().Result;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        public Object GetEvents(string calendarId, DateTime? timeMin = null, DateTime? timeMax = null)
        {
            try
            {
                var result = new List<Event>();

                string pageToken = null;

                EventsResource.ListRequest list = CalendarService.Events.List(calendarId);


                if (timeMin != null) list.TimeMin = (DateTime)timeMin;
                if (timeMax != null) list.TimeMax = (DateTime)timeMax;

                // Pages through the events: the first request goes out with a null token, and the
                // loop stops when a response has no NextPageToken. For example, pages of 250 and
                // 40 events yield one list of 290. A failure on any page returns the exception and
                // drops the events gathered so far.
                do
                {
                    list.PageToken = pageToken;
                    var execute = list.ExecuteAsync().Result;
                    execute.Items.ToList().ForEach(e => result.Add(e));
                    pageToken = execute.NextPageToken;
                } while (pageToken != null);

                return result;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}

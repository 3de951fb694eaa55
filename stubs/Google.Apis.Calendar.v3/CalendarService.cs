// Stand-in for the Google Calendar API v3 client: the service, its calendar list and events
// resources. Requests read a local store instead of Google's servers: a folder (app setting
// "GoogleCalendarStore", by default "google-calendar" under the temporary folder) holding
// calendarList.json and one <calendarId>.json of events per calendar.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService : BaseClientService
    {
        public CalendarService(Initializer initializer) : base(initializer)
        {
            Events = new EventsResource(this);
            CalendarList = new CalendarListResource(this);
        }

        public EventsResource Events { get; }

        public CalendarListResource CalendarList { get; }

        public override string Name => "calendar";

        public override string BaseUri => "https://www.googleapis.com/calendar/v3/";

        public override string BasePath => "calendar/v3/";

        public override IList<string> Features => new string[0];

        public static class Scope
        {
            public const string Calendar = "https://www.googleapis.com/auth/calendar";
        }

        internal static string Pasta => ConfigurationManager.AppSettings["GoogleCalendarStore"] ?? Path.Combine(Path.GetTempPath(), "google-calendar");

        internal static T Ler<T>(string arquivo) where T : new()
        {
            string caminho = Path.Combine(Pasta, arquivo);
            return File.Exists(caminho) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(caminho)) : new T();
        }
    }

    public class EventsResource
    {
        private readonly CalendarService service;

        public EventsResource(CalendarService service)
        {
            this.service = service;
        }

        public ListRequest List(string calendarId) => new ListRequest(calendarId);

        public class ListRequest
        {
            public enum OrderByEnum
            {
                StartTime,
                Updated
            }

            private const int TamanhoPagina = 250;

            public ListRequest(string calendarId)
            {
                CalendarId = calendarId;
            }

            public string CalendarId { get; }
            public DateTime? TimeMin { get; set; }
            public DateTime? TimeMax { get; set; }
            public bool? ShowDeleted { get; set; }
            /// <summary>
            /// SingleEvents is kept but not applied: recurring events are returned as stored. The
            /// Google service expands them into their single instances when this is true.
            /// </summary>
            public bool? SingleEvents { get; set; }
            public OrderByEnum? OrderBy { get; set; }
            public string PageToken { get; set; }

            /// <summary>
            /// The calendar's events overlapping [TimeMin, TimeMax), cancelled ones only when
            /// ShowDeleted, in pages of 250 whose token is the next item's index.
            /// </summary>
            public Events Execute()
            {
                IEnumerable<Event> itens = CalendarService.Ler<Events>(CalendarId + ".json").Items ?? new List<Event>();

                itens = itens.Where(e => ShowDeleted == true || e.Status != "cancelled")
                    .Where(e => TimeMax == null || Inicio(e) < TimeMax)
                    .Where(e => TimeMin == null || Fim(e) > TimeMin);

                // Ordering by Updated leaves the events in file order. StartTime is accepted even
                // without SingleEvents, whereas the Google service rejects that request.
                if (OrderBy == OrderByEnum.StartTime)
                    itens = itens.OrderBy(Inicio);

                int inicio = string.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
                var lista = itens.ToList();
                var pagina = lista.Skip(inicio).Take(TamanhoPagina).ToList();

                return new Events
                {
                    Items = pagina,
                    NextPageToken = inicio + pagina.Count < lista.Count ? (inicio + pagina.Count).ToString() : null
                };
            }

            /// <summary>
            /// The read runs on the calling thread and an already finished task is returned,
            /// whereas the client library sends an HTTP request.
            /// </summary>
            public Task<Events> ExecuteAsync() => Task.FromResult(Execute());

            private static DateTime Inicio(Event e) => e.Start?.DateTime ?? DateTime.Parse(e.Start?.Date ?? DateTime.MinValue.ToString("yyyy-MM-dd"));

            private static DateTime Fim(Event e) => e.End?.DateTime ?? DateTime.Parse(e.End?.Date ?? DateTime.MaxValue.ToString("yyyy-MM-dd"));
        }
    }

    public class CalendarListResource
    {
        private readonly CalendarService service;

        public CalendarListResource(CalendarService service)
        {
            this.service = service;
        }

        public ListRequest List() => new ListRequest();

        public GetRequest Get(string calendarId) => new GetRequest(calendarId);

        public class ListRequest
        {
            public CalendarList Execute() => CalendarService.Ler<CalendarList>("calendarList.json");
        }

        public class GetRequest
        {
            public GetRequest(string calendarId)
            {
                CalendarId = calendarId;
            }

            public string CalendarId { get; }

            /// <summary>
            /// The calendar of the id; an unknown id fails as the service's 404 does.
            /// </summary>
            public Task<CalendarListEntry> ExecuteAsync()
            {
                var entrada = (CalendarService.Ler<CalendarList>("calendarList.json").Items ?? new List<CalendarListEntry>()).FirstOrDefault(c => c.Id == CalendarId);
                if (entrada == null)
                {
                    var falha = new TaskCompletionSource<CalendarListEntry>();
                    // The failure is an InvalidOperationException, not the GoogleApiException with
                    // status 404 that the client library raises for an unknown calendar.
                    falha.SetException(new InvalidOperationException("Calendar not found: " + CalendarId));
                    return falha.Task;
                }

                return Task.FromResult(entrada);
            }
        }
    }
}

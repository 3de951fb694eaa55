// Stand-in for the Google Calendar API v3 data classes the ERP reads: events, their start and
// end, and the calendar list.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
    public class EventDateTime
    {
        [JsonProperty("dateTime")]
        public DateTime? DateTime { get; set; }

        /// <summary>
        /// The day of an all-day event, as yyyy-MM-dd.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }
    }

    public class Event
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("start")]
        public EventDateTime Start { get; set; }

        [JsonProperty("end")]
        public EventDateTime End { get; set; }
    }

    public class Events
    {
        [JsonProperty("items")]
        public IList<Event> Items { get; set; }

        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
    }

    public class CalendarListEntry
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }
    }

    public class CalendarList
    {
        [JsonProperty("items")]
        public IList<CalendarListEntry> Items { get; set; }
    }
}

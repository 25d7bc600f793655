using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// The site's log (table Log), filled by LogTraceListener with what the site traces.
    /// </summary>
    public partial class LogService
    {
        private readonly Database database;

        public LogService(Database database)
        {
            this.database = database;
        }

        public void AddLogEntry(TraceEventType eventType, int eventId, string source, string message)
        {
            // The time is stored as round-trip ("o") text so FindLogEntries can parse it back as
            // UTC with RoundtripKind.
            database.Execute("INSERT INTO Log (TimeUtc, EventType, EventId, Source, Message) VALUES (@p0, @p1, @p2, @p3, @p4)",
                DateTime.UtcNow.ToString("o"), (int)eventType, eventId, source, message);
        }

        /// <summary>
        /// One page (from 0) of the entries, newest first, whose message contains the phrase and whose event type
        /// (TraceEventType) is the given one; a null or empty filter selects all.
        /// </summary>
        public List<LogEntry> FindLogEntries(int pageLength, int? page, string phrase, int? eventType)
        {
            // A NULL @p0 or @p1 turns its filter off. instr on lowered text is a case-insensitive
            // substring match where % and _ have no special meaning. Page 2 with pageLength 20
            // gives OFFSET 40.
            return database.Query("SELECT TimeUtc, EventType, EventId, Source, Message FROM Log"
                    + " WHERE (@p0 IS NULL OR instr(lower(Message), lower(@p0)) > 0) AND (@p1 IS NULL OR EventType = @p1)"
                    + " ORDER BY Id DESC LIMIT @p2 OFFSET @p3",
                reader => new LogEntry
                {
                    TimeUtc = DateTime.Parse(reader.GetString(0), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    EventType = (TraceEventType)reader.GetInt32(1),
                    EventId = reader.GetInt32(2),
                    Source = reader.GetString(3),
                    Message = reader.GetString(4)
                },
                string.IsNullOrEmpty(phrase) ? null : phrase, eventType, pageLength, (page ?? 0) * pageLength);
        }
    }

    public class LogEntry
    {
        public DateTime TimeUtc { get; set; }
        public TraceEventType EventType { get; set; }
        public int EventId { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Writes the traces of a TraceSource into the site's log (configured for source Pulse.Web.UI in Web.config).
    /// </summary>
    public class LogTraceListener : TraceListener
    {
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Entries are dropped while the backend or its database is not yet set.
            if (Pulse.Web.Backend.Current != null && Pulse.Web.Backend.Current.Database != null)
                Pulse.Web.Backend.Current.Logs.AddLogEntry(eventType, id, source, message);
        }

        public override void Write(string message)
        {
            // Plain writes become Information events with id 0 and an empty source.
            TraceEvent(null, "", TraceEventType.Information, 0, message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
        }
    }
}

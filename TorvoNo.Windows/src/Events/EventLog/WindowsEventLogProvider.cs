/*
 * Reads Windows event log records inside a time window, across channels, into SystemEvent records.
 * GetEvents builds one XPath time filter, reads each channel in turn with EventLogReader, and maps
 * every record through Map. It stops once MaxEvents results are collected in total, not per
 * channel. Errors on a channel or on a single record are swallowed, so the remaining ones are
 * still read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using TorvoNo.Contracts;
using TorvoNo.Windows.Events.Security;
using EventLevel = TorvoNo.Contracts.EventLevel;

namespace TorvoNo.Windows.Events.EventLog;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class WindowsEventLogProvider : IEventProvider
{
    public IReadOnlyList<SystemEvent> GetEvents(EventQuery query)
    {
        var results = new List<SystemEvent>();
        // Null Channels means System, then Application. Because the cap is shared, earlier
        // channels can fill it; later channels are then opened but yield nothing.
        foreach (var channel in query.Channels ?? new[] { "System", "Application" })
        {
            try
            {
                var xpath = BuildXPath(query);
                using var reader = new EventLogReader(new EventLogQuery(channel, PathType.LogName, xpath));
                EventRecord? record;
                while (results.Count < query.MaxEvents && (record = reader.ReadEvent()) != null)
                {
                    // The record is disposed whether mapping succeeded or not, and a record that
                    // fails to map is skipped.
                    try { results.Add(Map(record, channel)); }
                    catch { }
                    finally { record.Dispose(); }
                }
            }
            catch { }
        }
        return results;
    }

    private static string BuildXPath(EventQuery query)
    {
        // Both bounds are converted to UTC in round-trip ("o") form, and the range includes both
        // ends.
        var from = query.From.UtcDateTime.ToString("o");
        var to = query.To.UtcDateTime.ToString("o");
        return $"*[System[TimeCreated[@SystemTime>='{from}' and @SystemTime<='{to}']]]";
    }

    private static SystemEvent Map(EventRecord record, string channel)
    {
        return new SystemEvent
        {
            EventId = record.Id,
            Provider = record.ProviderName ?? string.Empty,
            Channel = record.LogName ?? channel,
            Level = MapLevel(record.Level),
            Timestamp = record.TimeCreated.HasValue
                ? new DateTimeOffset(record.TimeCreated.Value.ToUniversalTime(), TimeSpan.Zero)
                : DateTimeOffset.UtcNow,
            MachineName = record.MachineName ?? string.Empty,
            User = record.UserId?.Value,
            ProcessId = record.ProcessId,
            Message = TryFormat(record),
            RawXml = record.ToXml()
        };
    }

    private static string TryFormat(EventRecord record)
    {
        // A throw or a null description both give an empty message, so one bad record doesn't lose
        // the rest of its fields.
        try { return record.FormatDescription() ?? string.Empty; }
        catch { return string.Empty; }
    }

    private static EventLevel MapLevel(byte? level)
    {
        // Standard log levels run from 1 to 5; 0 and null fall back to Informational.
        return level switch
        {
            1 => EventLevel.Critical,
            2 => EventLevel.Error,
            3 => EventLevel.Warning,
            4 => EventLevel.Informational,
            5 => EventLevel.Verbose,
            _ => EventLevel.Informational
        };
    }
}

/*
 * Listens in-process to EventSource events and forwards each one as a SystemEvent to the callback
 * given to Start. Start enables every existing source at Informational level, and
 * OnEventSourceCreated enables any source created later. MapLevel translates the level into the
 * contract's enum. Stop disposes the listener, which ends delivery.
 */
using System;
using System.Diagnostics.Tracing;
using TorvoNo.Contracts;
using TorvoNo.Windows.Events.Security;

namespace TorvoNo.Windows.Events.ETW;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class EtwProvider : EventListener, IEtwProvider
{
    private Action<SystemEvent>? _callback;

    public void Start(Action<SystemEvent> onEvent)
    {
        _callback = onEvent;
        foreach (var eventSource in EventSource.GetSources())
        {
            EnableEvents(eventSource, System.Diagnostics.Tracing.EventLevel.Informational);
        }
    }

    public void Stop()
    {
        Dispose();
    }

    /// <summary>
    /// Events that arrive before Start sets the callback are dropped by the null check. The
    /// timestamp is the time of capture in UTC, not the event's own time. The machine name is
    /// always the local one, and a null message becomes empty.
    /// </summary>
    protected override void OnEventWritten(EventWrittenEventArgs eventData)
    {
        _callback?.Invoke(new SystemEvent
        {
            EventId = eventData.EventId,
            Provider = eventData.EventSource.Name,
            Channel = "ETW",
            Level = MapLevel(eventData.Level),
            Timestamp = DateTimeOffset.UtcNow,
            MachineName = Environment.MachineName,
            Message = eventData.Message ?? string.Empty
        });
    }

    protected override void OnEventSourceCreated(EventSource eventSource)
    {
        EnableEvents(eventSource, System.Diagnostics.Tracing.EventLevel.Informational);
    }

    /// <summary>
    /// Each of the five named levels maps to its namesake; anything else, such as LogAlways,
    /// becomes Informational.
    /// </summary>
    private static Contracts.EventLevel MapLevel(System.Diagnostics.Tracing.EventLevel level)
    {
        return level switch
        {
            System.Diagnostics.Tracing.EventLevel.Critical => Contracts.EventLevel.Critical,
            System.Diagnostics.Tracing.EventLevel.Error => Contracts.EventLevel.Error,
            System.Diagnostics.Tracing.EventLevel.Warning => Contracts.EventLevel.Warning,
            System.Diagnostics.Tracing.EventLevel.Informational => Contracts.EventLevel.Informational,
            System.Diagnostics.Tracing.EventLevel.Verbose => Contracts.EventLevel.Verbose,
            _ => Contracts.EventLevel.Informational
        };
    }
}

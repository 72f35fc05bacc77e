/*
 * Reads events through its own WindowsEventLogProvider, keeps those whose level is at least
 * Informational in the EventLevel enum's ordering, then normalizes the survivors into a list.
 */
using System.Collections.Generic;
using System.Linq;
using TorvoNo.Contracts;
using TorvoNo.Windows.Events.Normalization;
using TorvoNo.Windows.Events.EventLog;

namespace TorvoNo.Windows.Events;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class WindowsEventProvider : IEventProvider
{
    private readonly WindowsEventLogProvider _log;
    public WindowsEventProvider() { _log = new WindowsEventLogProvider(); }
    public IReadOnlyList<SystemEvent> GetEvents(EventQuery query)
        => EventNormalizer.NormalizeAll(_log.GetEvents(query).Where(e => e.Level >= EventLevel.Informational));
}

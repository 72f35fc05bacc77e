/*
 * Makes copies of events with the message trimmed and the provider and channel lower-cased.
 * Invariant casing keeps results the same in every locale. NormalizeAll builds the list eagerly.
 */
using System.Collections.Generic;
using System.Linq;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Events.Normalization;

public static class EventNormalizer
{
    public static SystemEvent Normalize(SystemEvent e) => e with
    {
        Message = e.Message.Trim(),
        Provider = e.Provider.ToLowerInvariant(),
        Channel = e.Channel.ToLowerInvariant()
    };

    public static IReadOnlyList<SystemEvent> NormalizeAll(IEnumerable<SystemEvent> events)
        => events.Select(Normalize).ToList();
}

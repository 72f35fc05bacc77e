/*
 * Keeps events whose channel name contains "Security" in any case, or whose ID is in a fixed set,
 * whatever their channel. The case-insensitive match means lower-cased normalized channel names
 * still pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Events.Security;

public static class SecurityEventFilter
{
    private static readonly HashSet<long> CriticalEventIds = new()
    {
        4624,4625,4634,4648,4672,4688,4697,4698,4720,4726,
        4740,4776,7045
    };

    public static bool IsSecurityRelevant(SystemEvent e)
        => e.Channel.Contains("Security", StringComparison.OrdinalIgnoreCase)
           || CriticalEventIds.Contains(e.EventId);

    public static IReadOnlyList<SystemEvent> Filter(IEnumerable<SystemEvent> events)
        => events.Where(IsSecurityRelevant).ToList();
}

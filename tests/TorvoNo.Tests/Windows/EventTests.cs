/*
 * Tests the event path: the ETW provider that turns live events into SystemEvent records, the
 * normalizer, and the filter that picks security-relevant events.
 */
using System.Diagnostics.Tracing;
using TorvoNo.Contracts;
using TorvoNo.Windows.Events.ETW;
using TorvoNo.Windows.Events.Normalization;
using TorvoNo.Windows.Events.Security;
using EventLevel = TorvoNo.Contracts.EventLevel;

namespace TorvoNo.Tests.Windows;

public sealed class EventTests
{
    [EventSource(Name = "TorvoNo-Test-Source")]
    private sealed class TestSource : EventSource
    {
        [Event(7, Level = System.Diagnostics.Tracing.EventLevel.Warning, Message = "disk {0} is slow")]
        public void DiskSlow(string disk) => WriteEvent(7, disk);
    }

    [Fact]
    public void Etw_hands_an_event_source_event_to_the_callback_with_its_level_mapped()
    {
        var received = new List<SystemEvent>();
        var etw = new EtwProvider();
        // The callback may receive events from other providers and on another thread, so it keeps
        // only this test source, under a lock.
        etw.Start(e => { if (e.Provider == "TorvoNo-Test-Source") lock (received) received.Add(e); });
        using (var source = new TestSource())
        {
            source.DiskSlow("C:");
        }
        etw.Stop();

        var evt = Assert.Single(received);
        // The EventSource Warning level maps to the contract's Warning, the channel is ETW, and
        // the message is the template left unformatted.
        Assert.Equal((7L, EventLevel.Warning, "ETW", "disk {0} is slow"), (evt.EventId, evt.Level, evt.Channel, evt.Message));
    }

    [Fact]
    public void Normalize_trims_the_message_and_lowercases_provider_and_channel_in_a_copy()
    {
        var original = new SystemEvent { Provider = "Service Control Manager", Channel = "System", Message = "  started \r\n" };

        var normalized = EventNormalizer.NormalizeAll([original]).Single();

        // Leading spaces, trailing spaces, carriage return and newline are all trimmed.
        Assert.Equal(("service control manager", "system", "started"), (normalized.Provider, normalized.Channel, normalized.Message));
    }

    [Fact]
    public void Security_filter_keeps_security_channel_events_and_critical_ids_from_any_channel()
    {
        var fromSecurityChannel = new SystemEvent { EventId = 1, Channel = "security" };
        var serviceInstalled = new SystemEvent { EventId = 7045, Channel = "System" };
        var other = new SystemEvent { EventId = 6005, Channel = "System" };

        var kept = SecurityEventFilter.Filter([fromSecurityChannel, serviceInstalled, other]);

        // The lowercase security channel keeps event 1, 7045 is kept from System by its id, and
        // 6005 is dropped.
        Assert.Equal([fromSecurityChannel, serviceInstalled], kept);
    }
}

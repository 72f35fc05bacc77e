/*
 * Runs the whole service in-process once per test class and checks what each collector job wrote
 * to the file outbox. ServiceRunFixture builds the host with the outbox and log redirected to a
 * fresh temporary folder, starts it, waits until every collector in Delivering has an envelope
 * file, then stops it; the tests only read the files and log left behind. Envelope is the shared
 * reader that finds a collector's file, checks the header and returns the root for the test to
 * inspect Data.
 */
using System.Net.NetworkInformation;
using System.Text.Json;
using Microsoft.Extensions.Hosting;

namespace TorvoNo.Tests.Service;

/// <summary>
/// Starts the service as the program does, with its outbox and log in a temporary folder, and
/// waits for the envelopes of the scheduler's start run.
/// </summary>
public sealed class ServiceRunFixture : IAsyncLifetime
{
    /// <summary>
    /// Collectors expected to deliver on this machine; Inventory and Storage are left out because
    /// the tests expect them to fail and write nothing, so waiting for them would only run into the
    /// time cap.
    /// </summary>
    public static readonly string[] Delivering =
        ["Os", "Identity", "Security", "Network", "Software", "Process", "Cloud", "Virtualization", "Event"];

    private readonly string _directory = TestSetup.NewTempDirectory();

    public string Outbox => Path.Combine(_directory, "outbox");

    public string LogFile => Path.Combine(_directory, "service.log");

    /// <summary>
    /// The host is disposed when this method returns, and the folder is new, so every test sees
    /// only the files of this one start-up run.
    /// </summary>
    public async Task InitializeAsync()
    {
        using IHost host = Program.BuildHost(["--TransportFile:OutputDirectory=" + Outbox, "--LoggingFile:LogFilePath=" + LogFile]);
        await host.StartAsync();
        // Polls every 100 ms for at most 600 rounds, about 60 seconds; if a collector never
        // delivers, the loop just ends and the missing file fails that collector's test in
        // Envelope.
        for (int i = 0; i < 600 && !Delivering.All(name => Directory.GetFiles(Outbox, $"*_{name}_*.json").Length > 0); i++)
        {
            await Task.Delay(100);
        }
        await host.StopAsync();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    public JsonElement Envelope(string collector)
    {
        // Assert.Single fails both when the collector wrote nothing and when it wrote more than
        // one envelope; the underscores around the name make the pattern match the whole collector
        // name rather than part of a longer one.
        string file = Assert.Single(Directory.GetFiles(Outbox, $"*_{collector}_*.json"));
        JsonElement envelope = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
        Assert.Equal(collector, envelope.GetProperty("Collector").GetString());
        Assert.Equal(Environment.MachineName, envelope.GetProperty("MachineName").GetString());
        // CollectedAtUtc must fall in the five minutes before now, which covers the fixture's wait
        // of up to a minute plus the time the tests take.
        Assert.InRange(envelope.GetProperty("CollectedAtUtc").GetDateTimeOffset(), DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow);
        return envelope;
    }
}

/// <summary>
/// One test per collector job. Windows sources fail on this machine, so most sections show their
/// provider's own fallback.
/// </summary>
public sealed class CollectorJobTests(ServiceRunFixture run) : IClassFixture<ServiceRunFixture>
{
    /// <summary>
    /// Reads a string two levels down, as data[section][member]; GetProperty throws when either
    /// name is missing, which fails the test.
    /// </summary>
    private static string? Text(JsonElement data, string section, string member) =>
        data.GetProperty(section).GetProperty(member).GetString();

    [Fact]
    public void Os_delivers_the_fallback_snapshot_in_envelope_version_1_0_1()
    {
        JsonElement envelope = run.Envelope("Os");
        JsonElement data = envelope.GetProperty("Data");

        Assert.Equal("1.0.1", envelope.GetProperty("Version").GetString());
        Assert.Equal("Unknown", data.GetProperty("ProductName").GetString());
        // Even with the product name unknown, Kernel carries the runtime's OS version number as a
        // string.
        Assert.Equal(Environment.OSVersion.Version.ToString(), data.GetProperty("Kernel").GetString());
    }

    [Theory]
    [InlineData("Inventory")]
    [InlineData("Storage")]
    public void A_capture_that_fails_here_is_logged_under_the_collector_and_delivers_nothing(string collector)
    {
        Assert.Empty(Directory.GetFiles(run.Outbox, $"*_{collector}_*.json"));
        Assert.Contains($"[Error] Collector.{collector}: Collector {collector} failed to capture a snapshot.", File.ReadAllText(run.LogFile));
        // A failed collector does not stop the others: every delivering collector still has a
        // file.
        Assert.All(ServiceRunFixture.Delivering, name => Assert.NotEmpty(Directory.GetFiles(run.Outbox, $"*_{name}_*.json")));
    }

    [Fact]
    public void Identity_delivers_empty_accounts_and_an_unjoined_machine()
    {
        JsonElement envelope = run.Envelope("Identity");
        JsonElement data = envelope.GetProperty("Data");

        Assert.Equal("1.0.0", envelope.GetProperty("Version").GetString());
        // Each section wraps its list in a member of the same name, hence Users.Users.
        Assert.Equal(0, data.GetProperty("Users").GetProperty("Users").GetArrayLength());
        Assert.False(data.GetProperty("EntraId").GetProperty("IsJoined").GetBoolean());
        Assert.Equal("", Text(data, "EntraId", "TenantId"));
        Assert.Equal("", Text(data, "Sid", "Sid"));
    }

    [Fact]
    public void Security_delivers_unknown_modes_where_nothing_can_be_confirmed()
    {
        JsonElement data = run.Envelope("Security").GetProperty("Data");

        Assert.Equal("Unknown", Text(data, "SecureBoot", "BiosMode"));
        Assert.Equal("Unknown", Text(data, "Wdac", "PolicyMode"));
        Assert.Equal("Unknown", Text(data, "AppLocker", "PolicyMode"));
        Assert.Equal("Unknown", Text(data, "CredentialGuard", "SecurityServicesRunning"));
        Assert.False(data.GetProperty("Tpm").GetProperty("IsPresent").GetBoolean());
    }

    [Fact]
    public void Network_delivers_the_interfaces_that_are_up()
    {
        JsonElement data = run.Envelope("Network").GetProperty("Data");
        var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).Select(n => n.Name);

        // Compares names in order, so the collector must list the up interfaces in the order
        // GetAllNetworkInterfaces returns them.
        Assert.Equal(up, data.GetProperty("Interfaces").GetProperty("Interfaces").EnumerateArray().Select(i => i.GetProperty("Name").GetString()));
        Assert.False(data.GetProperty("WiFi").GetProperty("IsConnected").GetBoolean());
    }

    [Fact]
    public void Software_delivers_four_empty_sections()
    {
        JsonElement data = run.Envelope("Software").GetProperty("Data");

        Assert.Equal(0, data.GetProperty("Applications").GetProperty("Applications").GetArrayLength());
        Assert.Equal(0, data.GetProperty("Services").GetProperty("Services").GetArrayLength());
        Assert.Equal(0, data.GetProperty("Runtimes").GetProperty("Runtimes").GetArrayLength());
        Assert.Equal(0, data.GetProperty("Drivers").GetProperty("Drivers").GetArrayLength());
    }

    [Fact]
    public void Process_delivers_a_list_holding_this_process_with_its_name()
    {
        JsonElement data = run.Envelope("Process").GetProperty("Data");

        using var self = System.Diagnostics.Process.GetCurrentProcess();

        // The service runs inside the test process, so its process list must hold exactly one
        // entry with this process's id and the same name.
        JsonElement entry = Assert.Single(data.EnumerateArray(), p => p.GetProperty("ProcessId").GetInt32() == Environment.ProcessId);
        Assert.Equal(self.ProcessName, entry.GetProperty("Name").GetString());
    }

    [Fact]
    public void Cloud_delivers_no_cloud_when_no_metadata_service_answers()
    {
        JsonElement data = run.Envelope("Cloud").GetProperty("Data");

        // No metadata service answers because TestSetup points the probes at a closed local port.
        Assert.All(["Azure", "Aws", "Gcp"], cloud => Assert.False(data.GetProperty(cloud).GetProperty("IsPresent").GetBoolean()));
    }

    [Fact]
    public void Virtualization_delivers_no_hypervisor_family()
    {
        JsonElement data = run.Envelope("Virtualization").GetProperty("Data");

        Assert.All(["HyperV", "VMware", "VirtualBox", "Kvm", "Proxmox"], family => Assert.False(data.GetProperty(family).GetProperty("IsPresent").GetBoolean()));
    }

    [Fact]
    public void Event_delivers_an_empty_event_list()
    {
        JsonElement data = run.Envelope("Event").GetProperty("Data");

        // Event's Data is the bare array, not an object with a list member as in the other
        // collectors.
        Assert.Equal(JsonValueKind.Array, data.ValueKind);
        Assert.Equal(0, data.GetArrayLength());
    }
}

/*
 * Entry point of the service. A leading "pair" argument runs the one-shot pairing command;
 * otherwise a host is built and run until it stops. BuildHost layers the configuration and
 * validates the file-logging options before anything starts. It then registers the file sink, the
 * refresh signal, the Windows providers, the collector jobs and the scheduler. PairAsync reports
 * through the writers it is given and returns 0 on success, 1 on any failure and 2 on a wrong
 * argument count.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TorvoNo.Collectors;
using TorvoNo.Configuration;
using TorvoNo.Logging;
using TorvoNo.Pairing;
using TorvoNo.Pipeline;
using TorvoNo.Windows.Extensions;

namespace TorvoNo;

internal static class Program
{
    public static async Task<int> Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "pair")
        {
            // Everything after "pair" is passed on, so "pair a b c" gives PairAsync exactly three
            // arguments.
            return await PairAsync(args[1..], Console.Out, Console.Error);
        }

        using IHost host = BuildHost(args);
        await host.RunAsync();
        return 0;
    }

    /// <summary>
    /// Configuration comes from appsettings.json beside the program, then the external config file
    /// (optional, overriding it), then environment variables and the command line.
    /// </summary>
    internal static IHost BuildHost(string[] args)
    {
        // Setting the content root to the program's folder makes appsettings.json load from beside
        // the executable rather than from the working directory.
        HostApplicationBuilder builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Configuration
            .AddJsonFile(ServiceConfigPaths.ExternalConfigFile(), optional: true)
            .AddEnvironmentVariables()
            .AddCommandLine(args);

        // A value outside the [Range] limits stops the start with a ValidationException.
        LoggingFileOptions fileOptions = builder.Configuration.GetSection("LoggingFile").Get<LoggingFileOptions>() ?? new LoggingFileOptions();
        Validator.ValidateObject(fileOptions, new ValidationContext(fileOptions), validateAllProperties: true);
        builder.Logging.AddRotatingFile(
            fileOptions.LogFilePath ?? ServiceDataPaths.DefaultLogFile(),
            fileOptions.LogFileMaxSizeMb,
            fileOptions.MaxBackupFiles);

        builder.Services.AddWindowsService(options => options.ServiceName = "TorvoNo");
        // Each child of "Collectors" becomes a dictionary entry keyed by its section name. The
        // scheduler looks collectors up by that name and falls back to 60 seconds when a name is
        // absent.
        builder.Services.Configure<Dictionary<string, CollectorOptions>>(builder.Configuration.GetSection("Collectors"));
        builder.Services.Configure<TransportFileOptions>(builder.Configuration.GetSection("TransportFile"));
        builder.Services.AddSingleton<IPipelineSink, FileTransportSink>();
        // As a singleton, the signal is one instance shared by whoever sets it and by the
        // scheduler that waits on it.
        builder.Services.AddSingleton<CollectorRefreshSignal>();
        builder.Services.AddWindowsPlatformProviders();
        builder.Services.AddDiagnosticsCollectorJobs();
        builder.Services.AddHostedService<CollectorScheduler>();
        return builder.Build();
    }

    /// <summary>
    /// pair &lt;pairing-url&gt; &lt;admin-api-key&gt; &lt;public-key-file&gt;: pairs a new client id with the
    /// Central server and prints the id and token it gets.
    /// </summary>
    internal static async Task<int> PairAsync(string[] args, TextWriter output, TextWriter error)
    {
        if (args.Length != 3)
        {
            await error.WriteLineAsync("Usage: TorvoNo pair <pairing-url> <admin-api-key> <public-key-file>");
            return 2;
        }

        try
        {
            byte[] publicKey = await File.ReadAllBytesAsync(args[2]);
            // A fresh GUID string is sent as the client id, together with the key file's raw
            // bytes, a 30-second TimeSpan and no cancellation token.
            PairingResult result = await PairingClient.PairAsync(
                args[0], args[1], Guid.NewGuid().ToString(), publicKey, TimeSpan.FromSeconds(30), CancellationToken.None);
            await output.WriteLineAsync($"client_id: {result.ClientId}");
            await output.WriteLineAsync($"client_token: {result.ClientToken}");
            return 0;
        }
        catch (Exception ex)
        {
            // Only the exception message is printed, so an unreadable key file and a failed
            // pairing call both end here with exit code 1.
            await error.WriteLineAsync($"Pairing failed: {ex.Message}");
            return 1;
        }
    }
}

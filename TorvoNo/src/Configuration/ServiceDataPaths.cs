using System;
using System.IO;
namespace TorvoNo.Configuration;
/// <summary>
/// Resolves the per-deployment paths where the service stores its
/// outbox WAL database, its log file, and its file-transport and
/// dead-letter directories. Returns platform-conventional locations:
/// <list type="bullet">
///   <item><term>Windows</term>
///   <description><c>%PROGRAMDATA%\Ralsavio\diagnostics\wal.db</c>
/// (outbox) and the sibling <c>logs\service.log</c>.</description></item>
///   <item><term>macOS</term>
///   <description><c>/Library/Application Support/Ralsavio/diagnostics/wal.db</c>
/// and <c>/Library/Logs/Ralsavio/diagnostics/service.log</c>.</description></item>
///   <item><term>Linux</term>
///   <description><c>/var/lib/ralsavio/wal.db</c> and
/// <c>/var/log/ralsavio/diagnostics/service.log</c>.</description></item>
/// </list>
/// Every path helper here creates the containing directory (or, for
/// directory paths, the directory itself) if it does not exist.
/// </summary>
internal static class ServiceDataPaths
{
	/// <summary>
	/// Returns a file path; only its parent directory is created, never the file. Unlike Windows
	/// and macOS, the Linux path has no diagnostics subfolder.
	/// </summary>
	public static string WalDatabaseFile()
	{
		string path;
		if (OperatingSystem.IsWindows())
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ralsavio", "diagnostics", "wal.db");
		}
		else if (OperatingSystem.IsMacOS())
		{
			path = "/Library/Application Support/Ralsavio/diagnostics/wal.db";
		}
		else
		{
			path = "/var/lib/ralsavio/wal.db";
		}
		// CreateDirectory does nothing when the directory already exists, so repeated calls are
		// harmless. It throws if the process cannot write to the system location.
		return EnsureDirectory(path);
	}

	public static string DefaultLogFile()
	{
		string path;
		if (OperatingSystem.IsWindows())
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ralsavio", "diagnostics", "logs", "service.log");
		}
		else if (OperatingSystem.IsMacOS())
		{
			path = "/Library/Logs/Ralsavio/diagnostics/service.log";
		}
		else
		{
			path = "/var/log/ralsavio/diagnostics/service.log";
		}
		return EnsureDirectory(path);
	}

	public static string DefaultTransportOutboxDirectory()
	{
		string path;
		if (OperatingSystem.IsWindows())
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ralsavio", "diagnostics", "outbox");
		}
		else if (OperatingSystem.IsMacOS())
		{
			path = "/Library/Application Support/Ralsavio/diagnostics/outbox";
		}
		else
		{
			path = "/var/lib/ralsavio/outbox";
		}
		// Outbox and dead-letter are directories themselves. Passing them to EnsureDirectory would
		// create only their parent.
		return EnsureDirectoryItself(path);
	}

	public static string DefaultDeadLetterDirectory()
	{
		string path;
		if (OperatingSystem.IsWindows())
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ralsavio", "diagnostics", "deadletter");
		}
		else if (OperatingSystem.IsMacOS())
		{
			path = "/Library/Application Support/Ralsavio/diagnostics/deadletter";
		}
		else
		{
			path = "/var/lib/ralsavio/deadletter";
		}
		return EnsureDirectoryItself(path);
	}

	// Creates the directory that will contain the given file path.
	private static string EnsureDirectory(string path)
	{
		string? directory = Path.GetDirectoryName(path);
		// GetDirectoryName returns null for a root path and empty for a bare file name.
		// CreateDirectory would throw on either, so both are skipped and the path is returned
		// unchanged.
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}
		return path;
	}

	// Creates the given directory path itself.
	private static string EnsureDirectoryItself(string path)
	{
		Directory.CreateDirectory(path);
		return path;
	}
}
/// <summary>
/// Bound configuration for the file-based transport. Envelopes are
/// written as files in a single directory so operators can inspect,
/// copy, archive, or manually replay the queue with normal file tooling.
/// </summary>
/// <remarks>
/// A platform-conventional default for <see cref="OutputDirectory"/>
/// is available via <see cref="ServiceDataPaths"/>.
/// </remarks>
public sealed class TransportFileOptions
{
	/// <summary>
	/// Gets the directory where envelopes are written, one file
	/// per envelope.
	/// </summary>
	public string? OutputDirectory { get; init; }
}

/*
 * Provides file loggers that all send their formatted lines through the provider's Write. Write
 * runs the size check, any rotation and the append under one lock. The size is checked before
 * appending, so the active file can end up larger than the limit by the last line written.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;

namespace TorvoNo.Logging;

/// <summary>
/// Appends log lines to one file. Once the file has grown past maxSizeMb it moves to the backups
/// path.1, path.2, ... (newest first), of which at most maxBackupFiles are kept; with 0 the full
/// file is dropped. The file's folder is created when missing.
/// </summary>
public sealed class RotatingFileLoggerProvider : ILoggerProvider
{
    private readonly string _path;
    private readonly long _maxSizeBytes;
    private readonly int _maxBackupFiles;
    /// <summary>
    /// One lock is shared by every logger this provider creates, so a rotation never interleaves
    /// with another thread's append.
    /// </summary>
    private readonly object _writeLock = new();

    public RotatingFileLoggerProvider(string path, int maxSizeMb, int maxBackupFiles)
    {
        _path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        // The multiplication is done in long so large sizes cannot overflow int. For example, 10
        // MB gives 10,485,760 bytes.
        _maxSizeBytes = maxSizeMb * 1024L * 1024L;
        _maxBackupFiles = maxBackupFiles;
    }

    public ILogger CreateLogger(string categoryName) => new RotatingFileLogger(this, categoryName);

    public void Dispose()
    {
    }

    private void Write(string line)
    {
        lock (_writeLock)
        {
            if (File.Exists(_path) && new FileInfo(_path).Length >= _maxSizeBytes)
            {
                Rotate();
            }

            File.AppendAllText(_path, line);
        }
    }

    private void Rotate()
    {
        if (_maxBackupFiles == 0)
        {
            File.Delete(_path);
            return;
        }

        // The oldest backup is deleted first to free its name. The loop then shifts from the
        // highest index down so no move hits an existing file. With 3 backups: delete .3, move .2
        // to .3, move .1 to .2, then the live file to .1.
        File.Delete(_path + "." + _maxBackupFiles);
        for (int i = _maxBackupFiles - 1; i >= 1; i--)
        {
            if (File.Exists(_path + "." + i))
            {
                File.Move(_path + "." + i, _path + "." + (i + 1));
            }
        }

        File.Move(_path, _path + ".1");
    }

    private sealed class RotatingFileLogger(RotatingFileLoggerProvider provider, string categoryName) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        /// <summary>
        /// Every level except None is written, because no minimum level is applied here.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            // Each line carries a local-time timestamp with its offset, the level and the
            // category. Exception text, when present, follows on its own lines.
            string line = $"{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff zzz} [{logLevel}] {categoryName}: {formatter(state, exception)}";
            provider.Write(exception is null ? line + Environment.NewLine : line + Environment.NewLine + exception + Environment.NewLine);
        }
    }
}

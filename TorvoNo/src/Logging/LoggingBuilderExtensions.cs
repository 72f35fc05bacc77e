/*
 * Registers a rotating file logger provider on a logging builder and returns the same builder so
 * calls can be chained.
 */
using Microsoft.Extensions.Logging;
using TorvoNo.Configuration;

namespace TorvoNo.Logging;

public static class LoggingBuilderExtensions
{
    public static ILoggingBuilder AddRotatingFile(
        this ILoggingBuilder builder,
        string path,
        int maxSizeMb,
        int maxBackupFiles)
    {
        builder.AddProvider(new RotatingFileLoggerProvider(path, maxSizeMb, maxBackupFiles));
        return builder;
    }
}

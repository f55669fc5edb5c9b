/*
 * Builds an NLog configuration that sends log events of every level to a single size-capped file,
 * with the file's location, name and size limit taken from the given options.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System.IO;

namespace Neutron.Utils
{
    public abstract class ApplicationLogging
    {
        public static LoggingConfiguration GetDefaultLoggingConfig(FileExporterOptions options)
        {
            var config = new LoggingConfiguration();
            var fileTarget = new FileTarget("logfile")
            {
                FileName = Path.Combine(options.LogsDirectory, options.FileNamePrefix + ".txt"),
                Layout = "${longdate}|${level:uppercase=true}|${mdc:destination}|${logger}|${message}|${exception:format=ToString}"
            };
            // Megabytes are turned into bytes in long arithmetic; for example, 10 gives 10,485,760
            // bytes.
            fileTarget.ArchiveAboveSize = options.MaxLogFileSizeMb * 1024L * 1024;
            fileTarget.MaxArchiveFiles = 1; // Maximum number of archived files to keep
            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
            // Rolling numbering puts a seven-digit number in the {#######} placeholder, so the
            // live file plus the one kept archive are all that stay on disk.
            fileTarget.ArchiveFileName = Path.Combine(options.LogsDirectory, options.FileNamePrefix + "_archive_{#######}.txt");

            // Every logger of the server reaches the file.
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, fileTarget, "*");
            return config;
        }
    }
}

/*
 * Carries the log file location, name prefix and size limit that the logging configuration is
 * built from, with a default directory chosen by operating system.
 */
using System;
using System.Runtime.InteropServices;

namespace Neutron.Utils
{
    public class FileExporterOptions
    {
        /// <summary>
        /// On Linux the default is a fixed directory under /var/log; elsewhere it is a
        /// Data_Collector folder inside the user's Documents folder, joined with a backslash. This
        /// default does not pass through the LogsDirectory setter.
        /// </summary>
        private string _logsDirectory =
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? 
                "/var/log/Data_Collector" :
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\Data_Collector";

        private string _fileNamePrefix = "DataCollector_Log";
        private int _maxLogFileSizeMb = 10;

        public FileExporterOptions()
        {
        }

        public FileExporterOptions(string logsDirectory, string fileNamePrefix, int? maxLogFileSizeMb = 10)
        {
            LogsDirectory = logsDirectory;
            FileNamePrefix = fileNamePrefix;
            // A null size falls back to 10 MB; a negative one throws through the property setter.
            MaxLogFileSizeMb = maxLogFileSizeMb ?? 10;
        }

        public string LogsDirectory
        {
            get => _logsDirectory;
            // Variables such as %TEMP% are expanded and a relative path is taken from the current
            // directory when the value is set, so the stored path is already resolved.
            set => _logsDirectory = Path.GetFullPath(Environment.ExpandEnvironmentVariables(value));
        }

        public string FileNamePrefix
        {
            get => _fileNamePrefix;
            set => _fileNamePrefix = value;
        }

        public int MaxLogFileSizeMb
        {
            get => _maxLogFileSizeMb;
            set
            {
                // Zero is accepted; only negative sizes are rejected.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(MaxLogFileSizeMb), "Value cant be less than 0");
                }

                _maxLogFileSizeMb = value;
            }
        }
    }
}

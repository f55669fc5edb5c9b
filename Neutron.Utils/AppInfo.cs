/*
 * Holds fixed application names and a version read from assembly metadata.
 */
using System.Reflection;

namespace Neutron.Utils
{
    public class AppInfo
    {
        public const string ApplicationName = "DataHistorian";

        public const string ApplicationDisplayName = "Data Historian";

        /// <summary>
        /// Falls back to 0.0.0 when the assembly carries no file version attribute.
        /// </summary>
        public static readonly string ApplicationVersion = Assembly.GetExecutingAssembly()
                   .GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ??
                   "0.0.0";

    }
}

namespace Neutron.Common.Services
{
	/// <summary>
	/// Options for resource monitoring; logging is off and metrics are on unless settings change
	/// them.
	/// </summary>
	public class ResourceMonitorOptions
	{
		/// <summary>
		/// Enable logging process and VM size information
		/// Logged data can be consumed in Grafana
		/// Default value is <see langword="false" />
		/// </summary>
		public bool LoggingEnabled { get; set; } = false;

		/// <summary>
		/// Enable publishing metrics to EventCounters.
		/// Metrics can be reported using dotnet-counters tool
		/// Default value is <see langword="true" />
		/// </summary>
		public bool MetricsEnabled { get; set; } = true;

		/// <summary>
		/// Period between measurements, in milliseconds.
		/// Default value is 1 minute
		/// </summary>
		public int Period { get; set; } = 60000;
	}
}

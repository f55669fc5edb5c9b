namespace Neutron.Registry;

/// <summary>
/// Names shared by the code that writes a source's shadow data and the code that reads it.
/// </summary>
public static class ShadowGlobals
{
	public static class Source
	{
		public static class Metadata
		{
			/// <summary>
			/// Sync key of the JSON object that holds a source's metric details, keyed by metric id.
			/// </summary>
			public const string MetricDetails = "opcTagLoomData";
		}
	}
}

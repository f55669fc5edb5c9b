/*
 * Holds optional settings for the DuckDB data access layer; apart from the connection string,
 * every property starts as null, so the code that reads these options picks the value.
 */
namespace Neutron.DataAccess.DuckDb;

public class DuckDbOptions
{
    public string? ConnectionString { get; set; } = Constants.DefaultConnectionString;
    public int? ConnectionPoolSize { get; set; } = null;
    public bool? ForceSync { get; set; } = null;
    public string? LocalTimeZone { get; set; } = null;
    public TimeSpan? IngestionInterval { get; set; } = null;
    public TimeSpan? MaintenanceInterval { get; set; } = null;
    public double? DefaultRawRetentionDays { get; set; } = null;
    public double? DefaultAggregateRetentionDays { get; set; } = null;
    public long? DefaultDatabaseSizeLimitMiB { get; set; } = null;
}

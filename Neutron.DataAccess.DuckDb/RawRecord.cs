namespace Neutron.DataAccess.DuckDb;

/// <summary>
/// The table that keeps every recorded observation and event whole, as JSON, with the time it was ingested.
/// </summary>
internal static class RawRecord
{
    public const string TableName = "raw_records";
}

namespace Neutron.DataAccess.DuckDb;

/// <summary>
/// Defaults of the DuckDB storage.
/// </summary>
public static class Constants
{
    /// <summary>
    /// A file database under the data folder of the working directory, which is created when missing.
    /// </summary>
    public const string DefaultConnectionString = "Data Source=data/neutron.duckdb";
}

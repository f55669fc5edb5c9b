using System.Data;
using System.Data.Common;
using System.Text.Json;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.AgeRange;
using Neutron.Configuration;
using Neutron.DataAccess;
using Neutron.Models.Decay;
#pragma warning disable CS8625

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    /// <summary>
    /// Returns the stored record count, or null when the count is zero or not a long; an unhealthy
    /// connection yields the last cached figure instead of querying.
    /// </summary>
    public async Task<long?> GetCount()
    {
        await using var connection = await connectionPool.GetConnectionAsync();

        if (!await ConnectionHealthAsync(connection))
            return cachedCount;

        await using var dbCommand = connection.CreateCommand();

        dbCommand.CommandText = Resources.Strings.Get(6928);

        var count = await dbCommand.ExecuteScalarAsync() as long?;
        // A zero count is reported as null, so callers cannot tell an empty store from a failed
        // read.
        return count > 0 ? count : null;
    }

    public async Task<long?> GetDatabaseSizeMiB()
    {
        await using var connection = await connectionPool.GetConnectionAsync();
        await using var dbCommand = connection.CreateCommand();

        if (isInMemory)
        {
            dbCommand.CommandText = Resources.Strings.Get(7012);

            // The in-memory figure arrives as a text size that must be parsed to bytes; an
            // unparsable value yields null.
            var memoryUsage = await dbCommand.ExecuteScalarAsync() as string;
            if (memoryUsage is null)
                return null;

            var bytes = ParseSizeLimit(memoryUsage);
            if (!bytes.HasValue)
                return null;

            // Rounds up so any partial MiB counts as a whole one, e.g. 1,572,864 bytes (1.5 MiB)
            // reports as 2.
            return (long)Math.Ceiling(bytes.Value / 1048576.0);
        }

        dbCommand.CommandText = Resources.Strings.Get(7112);

        // A result that is not a long, such as a null or another numeric type, comes back as null.
        return await dbCommand.ExecuteScalarAsync() as long?;
    }

    /// <summary>
    /// Returns the first matching row only, or null when nothing matches; any failure is rethrown
    /// as a plain Exception carrying only the inner message.
    /// </summary>
    public async Task<Neutron.Models.Observations.Observation> GetObservation(Guid id)
    {
        PooledDuckDbConnection connection = null!;
        DuckDBCommand dbCommand = null!;
        DbDataReader reader = null!;

        try
        {
            connection = await connectionPool.GetConnectionAsync();
            dbCommand = connection.CreateCommand();

            dbCommand.CommandText = SqlRequests.Read["observationsById"];

            var _gId = dbCommand.CreateParameter();
            _gId.DbType = DbType.Guid;
            _gId.ParameterName = "observationId";
            // The id is bound as its string form while the parameter type stays Guid.
            _gId.Value = id.ToString();
            dbCommand.Parameters.Add(_gId);

            reader = await dbCommand.ExecuteReaderAsync();

            if (reader.HasRows)
                while (await reader.ReadAsync())
                    return new Neutron.Models.Observations.Observation(reader);
            else
                return null!;

            return null!;
        }
        catch (Exception e)
        {
            throw new Exception(
                $"Builder : Error while reading row in the DuckDB reader.{Environment.NewLine}{e.Message}");
        }
        finally
        {
            // Disposal runs reader, then command, then connection, so each is released before what
            // it depends on.
            if (reader is not null)
                await reader.DisposeAsync();

            if (dbCommand is not null)
                await dbCommand.DisposeAsync();

            if (connection is not null)
                await connection.DisposeAsync();
        }
    }
}

/*
 * Runs a scalar count query over a pooled DuckDB connection, falling back to cachedCount when the
 * connection check fails.
 */
using System.Data;
using System.Data.Common;
using System.Text.Json;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.DataAccess;
#pragma warning disable CS8625

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    public async Task<long?> GetCount()
    {
        await using var connection = await connectionPool.GetConnectionAsync();

        if (!await CheckConnection(connection))
            return cachedCount;

        await using var dbCommand = connection.CreateCommand();

        dbCommand.CommandText = Resources.Strings.Get(6928);

        var count = await dbCommand.ExecuteScalarAsync() as long?;
        // A result that is not a boxed long becomes null via the as cast, so null or 0 returns
        // null while 5 returns 5.
        return count > 0 ? count : null;
    }
}

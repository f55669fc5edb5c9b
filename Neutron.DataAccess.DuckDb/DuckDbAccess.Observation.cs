/*
 * Looks up one observation by id in the observations table and rebuilds it from its stored JSON
 * text, using a pooled DuckDB connection and a parameterised, prepared query.
 */
using System.Data.Common;
using System.Text.Json;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Neutron.Models.Observations;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    public async Task<Observation> GetObservation(Guid id)
    {
        await using var connection = await connectionPool.GetConnectionAsync();
        await using var command = connection.CreateCommand();
        command.CommandText = "SELECT data FROM observations WHERE id = ?";
        command.Parameters.Add(new DuckDBParameter(id));
        await command.PrepareAsync();

        await using var reader = await command.ExecuteReaderAsync();
        // When no row matches the id, callers get a KeyNotFoundException rather than a null
        // result.
        if (!reader.HasRows)
        {
            throw new KeyNotFoundException();
        }

        await reader.ReadAsync();
        // Column 0 holds the JSON text, and a JSON null is turned into an exception.
        return JsonSerializer.Deserialize<Observation>(reader.GetString(0), JsonOptions) 
            ?? throw new InvalidOperationException("Deserialization failed during observation retrievement");
    }
}

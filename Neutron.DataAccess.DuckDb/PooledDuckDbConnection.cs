/*
 * Wraps one connection checked out from DuckDbConnectionPool and exposes only command, transaction
 * and appender creation on it. Disposing, sync or async, returns the connection to the pool once
 * without closing it; later disposals do nothing.
 */
using DuckDB.NET.Data;

namespace Neutron.DataAccess.DuckDb;

public class PooledDuckDbConnection : IDisposable, IAsyncDisposable
{
    private readonly DuckDbConnectionPool _pool;
    private readonly DuckDBConnection _conn;
    /// <summary>
    /// Stops a second dispose from adding the same connection to the bag twice and releasing an
    /// extra semaphore slot.
    /// </summary>
    private bool _disposed;

    public PooledDuckDbConnection(DuckDBConnection conn, DuckDbConnectionPool pool)
    {
        _pool = pool;
        _conn = conn;
    }

    public void Dispose()
    {
        Cleanup(true);
        GC.SuppressFinalize(this);
    }

    public async ValueTask DisposeAsync()
    {
        Cleanup(true);
        GC.SuppressFinalize(this);
        await ValueTask.CompletedTask;
    }

    private void Cleanup(bool disposing)
    {
        if (_disposed)
        {
            return;
        }
        if (disposing)
        {
            _pool.ReturnConnection(_conn);
        }
        _disposed = true;
    }

    public DuckDBCommand CreateCommand() => _conn.CreateCommand();
    public DuckDBTransaction BeginTransaction() => _conn.BeginTransaction();
    public async Task<System.Data.Common.DbTransaction> BeginTransactionAsync() => await _conn.BeginTransactionAsync();
    public DuckDBAppender CreateAppender(string table) => _conn.CreateAppender(table);
    public DuckDBAppender CreateAppender(string schema, string table) => _conn.CreateAppender(schema, table);
}

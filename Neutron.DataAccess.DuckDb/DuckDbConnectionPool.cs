/*
 * Keeps a fixed set of DuckDB connections in a concurrent bag and uses a semaphore, counted to the
 * set size, to cap how many callers hold one at a time. GetConnection and GetConnectionAsync wait
 * on the semaphore, take a connection, wrap it in a PooledDuckDbConnection and open it only if it
 * is closed, running the optional open callback after opening. Disposing the wrapper calls
 * ReturnConnection, which puts the connection back and frees one slot, so each checkout must be
 * matched by one return. Disposing the pool disposes the connections still in the bag and the
 * semaphore.
 */
using System.Collections.Concurrent;
using DuckDB.NET.Data;

namespace Neutron.DataAccess.DuckDb;

public class DuckDbConnectionPool : IDisposable, IAsyncDisposable
{
    private readonly ConcurrentBag<DuckDBConnection> _connections;
    private readonly SemaphoreSlim _gate;
    private readonly Action<PooledDuckDbConnection>? _openAction;
    private bool _disposed;

    public DuckDbConnectionPool(string connectionString, int poolSize, Action<PooledDuckDbConnection>? openAction = null)
    {
        _connections = [];
        for (var i = 0; i < poolSize; i++)
        {
            _connections.Add(new DuckDBConnection(connectionString));
        }
        // Initial and maximum counts both equal poolSize, so with a size of 3 three callers can
        // hold connections and a fourth waits until one is returned.
        _gate = new SemaphoreSlim(poolSize, poolSize);
        _openAction = openAction;
    }

    public DuckDbConnectionPool(IEnumerable<DuckDBConnection> existing)
    {
        // These connections keep whatever state they arrive in, and no open callback is set, so an
        // open connection is handed out without one.
        _connections = [..existing];
        _gate = new SemaphoreSlim(_connections.Count, _connections.Count);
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
            foreach (var conn in _connections)
            {
                conn.Dispose();
            }
            _gate.Dispose();
        }
        _disposed = true;
    }

    public PooledDuckDbConnection GetConnection()
    {
        _gate.Wait(); // Wait if all are in use

        // Slots and bagged connections are added and removed in step, so a granted slot normally
        // means the bag has a connection.
        if (!_connections.TryTake(out var conn))
        {
            throw new InvalidOperationException();
        }
        var pooled = new PooledDuckDbConnection(conn, this);
        // A returned connection stays open, so the open step and callback run only when a
        // connection is first used or was closed.
        if (conn.State == System.Data.ConnectionState.Closed)
        {
            try
            {
                conn.Open();
                _openAction?.Invoke(pooled);
            }
            catch
            {
                // A failed open hands the slot and the connection back.
                pooled.Dispose();
                throw;
            }
        }

        return pooled;
    }

    public async Task<PooledDuckDbConnection> GetConnectionAsync(CancellationToken stoppingToken = default)
    {
        await _gate.WaitAsync(stoppingToken); // Wait if all are in use

        if (!_connections.TryTake(out var conn))
        {
            throw new InvalidOperationException();
        }
        var pooled = new PooledDuckDbConnection(conn, this);
        if (conn.State == System.Data.ConnectionState.Closed)
        {
            // If opening throws or is cancelled, the semaphore slot and connection are given back.
            try
            {
                await conn.OpenAsync(stoppingToken);
                _openAction?.Invoke(pooled);
            }
            catch
            {
                await pooled.DisposeAsync();
                throw;
            }
        }
        return pooled;
    }

    public void ReturnConnection(DuckDBConnection conn)
    {
        _connections.Add(conn);
        // Releasing past the maximum count throws SemaphoreFullException.
        _gate.Release(); // Allow another thread to proceed
    }
}

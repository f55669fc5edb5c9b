using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Neutron.Utils;

public static class ChannelUtils
{
    /// <summary>
    /// Asynchronously reads a batch of objects from the specified channel reader. Waits for the first item, then returns
    /// when the batch is full or the timeout elapses. Throws if the operation is canceled or the channel is closed
    /// before any item was read.
    /// </summary>
    /// <typeparam name="T">The type of objects to read from the channel.</typeparam>
    /// <param name="channelReader">The channel reader to read items from. Cannot be null.</param>
    /// <param name="batchSize">The maximum number of items to include in the batch. Must be greater than zero.</param>
    /// <param name="timeout">The maximum time to wait for a batch to fill before returning partial results. Must be non-negative.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the operation to complete.</param>
    /// <returns>A ValueTask that represents the asynchronous read operation. The result contains the items read from
    /// the channel, at least one.</returns>
    public static async ValueTask<T[]> ReadBatchAsync<T>(
        this ChannelReader<T> channelReader,
        int batchSize,
        TimeSpan timeout,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(channelReader, nameof(channelReader));
        ArgumentOutOfRangeException.ThrowIfLessThan(batchSize, 1, nameof(batchSize));
        ArgumentOutOfRangeException.ThrowIfLessThan(timeout, TimeSpan.Zero, nameof(timeout));

        // The linked source cancels when either the caller cancels or the timeout fires; the
        // timeout starts when the first item arrives.
        using var localToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        var list = new List<T>();
        while (true)
        {
            // The first read waits on the caller's token alone, so a timeout can never return an
            // empty batch; later reads also stop on the timeout.
            var token = list.Count > 0 ? localToken.Token : cancellationToken;
            try
            {
                var sample = await channelReader.ReadAsync(token).ConfigureAwait(false);
                list.Add(sample);
                if (list.Count == 1)
                {
                    localToken.CancelAfter(timeout);
                }
                if (list.Count >= batchSize)
                {
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                // Caller cancellation always propagates, even with items already read; only a
                // timeout returns the partial batch.
                cancellationToken.ThrowIfCancellationRequested();
                // Precise canceled justifies partial results => break.
                break;
            }
            catch (ChannelClosedException)
            {
                // A completed channel with items in hand returns what was read; with none it
                // rethrows.
                if (list.Count is 0)
                {
                    throw;
                }

                break;
            }
        }

        return list.ToArray();
    }
}

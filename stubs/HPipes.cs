// Stand-in for the H.Pipes library (H.Pipes.PipeServer<T>, H.Formatters.IFormatter and
// H.Pipes.AccessControl's SetPipeSecurity), which is not available here. It holds only what the
// server calls, and it listens on the named pipe for real with NamedPipeServerStream; any number of
// clients may be connected at once.
//
// Framing: every message a client writes is a 4-byte little-endian signed length N followed by N
// bytes; those N bytes are handed to the formatter's Deserialize<T> and the result is raised as
// MessageReceived. A client that closes its end is disconnected; a length cut short closes it too.
// On Windows the pipe is \\.\pipe\NAME; on Linux and macOS .NET serves it as the Unix domain socket
// file CoreFxPipe_NAME in the temporary folder (Path.GetTempPath(), /tmp/ unless TMPDIR is set).
using System.Buffers.Binary;
using System.IO.Pipes;
using System.Runtime.Versioning;
using H.Formatters;

namespace H.Formatters
{
    /// <summary>
    /// Turns a message into the bytes of one frame and back.
    /// </summary>
    public interface IFormatter
    {
        byte[] Serialize(object obj);

        T? Deserialize<T>(byte[] bytes);
    }
}

namespace H.Pipes
{
    public class ConnectionMessageEventArgs<T>(T message) : EventArgs
    {
        public T Message { get; } = message;
    }

    public class ExceptionEventArgs(Exception exception) : EventArgs
    {
        public Exception Exception { get; } = exception;
    }

    /// <summary>
    /// Server end of a named pipe that reads framed messages of type T from every client.
    /// </summary>
    public sealed class PipeServer<T> : IAsyncDisposable
    {
        private readonly IFormatter formatter;
        private readonly List<Task> readers = [];
        private CancellationTokenSource? cancellation;
        private Task? listening;

        public PipeServer(string pipeName, IFormatter formatter)
        {
            PipeName = pipeName;
            this.formatter = formatter;
        }

        public string PipeName { get; }

        /// <summary>
        /// Makes each server end of the pipe; SetPipeSecurity replaces it.
        /// </summary>
        public Func<string, NamedPipeServerStream> CreatePipeStreamFunc { get; set; } = name => new NamedPipeServerStream(
            name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        public event EventHandler<EventArgs>? ClientConnected;
        public event EventHandler<EventArgs>? ClientDisconnected;
        public event EventHandler<ConnectionMessageEventArgs<T?>>? MessageReceived;
        public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

        /// <summary>
        /// Starts waiting for clients in the background and returns; StopAsync (or the token) ends it.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (listening is null)
            {
                cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                listening = Task.Run(() => ListenAsync(cancellation.Token));
            }

            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken = default)
        {
            // Taken at once, so a second StopAsync running at the same time (the host may stop twice) returns here.
            var stopping = Interlocked.Exchange(ref cancellation, null);
            if (stopping is null || listening is null)
            {
                return;
            }

            await stopping.CancelAsync();
            Task[] running;
            lock (readers)
            {
                running = [listening, .. readers];
            }

            try
            {
                await Task.WhenAll(running).WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }

            stopping.Dispose();
            listening = null;
        }

        public async ValueTask DisposeAsync()
        {
            await StopAsync();
        }

        private async Task ListenAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                NamedPipeServerStream? stream = null;
                try
                {
                    stream = CreatePipeStreamFunc(PipeName);
                    await stream.WaitForConnectionAsync(token);
                }
                catch (OperationCanceledException)
                {
                    stream?.Dispose();
                    return;
                }
                catch (Exception e)
                {
                    // The pipe could not be made or a connection failed: reported, then tried again.
                    stream?.Dispose();
                    ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(e));
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1), token);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    continue;
                }

                lock (readers)
                {
                    readers.RemoveAll(reader => reader.IsCompleted);
                    readers.Add(Task.Run(() => ReadAsync(stream, token)));
                }
            }
        }

        private async Task ReadAsync(NamedPipeServerStream stream, CancellationToken token)
        {
            try
            {
                ClientConnected?.Invoke(this, EventArgs.Empty);

                var header = new byte[4];
                while (true)
                {
                    var read = await stream.ReadAtLeastAsync(header, header.Length, throwOnEndOfStream: false, token);
                    if (read == 0)
                    {
                        break;
                    }
                    if (read < header.Length)
                    {
                        throw new EndOfStreamException("The pipe closed inside a message length.");
                    }

                    var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                    await stream.ReadExactlyAsync(body, token);

                    // A message that does not parse, or a handler that throws, is reported and the
                    // next frame is read.
                    try
                    {
                        MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T?>(formatter.Deserialize<T>(body)));
                    }
                    catch (Exception e)
                    {
                        ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(e));
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(e));
            }
            finally
            {
                await stream.DisposeAsync();
                ClientDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace H.Pipes.AccessControl
{
    public static class PipeServerExtensions
    {
        /// <summary>
        /// Makes every server end of the pipe with the given access rules.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public static void SetPipeSecurity<T>(this PipeServer<T> server, PipeSecurity pipeSecurity)
        {
            server.CreatePipeStreamFunc = name => NamedPipeServerStreamAcl.Create(
                name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous, 0, 0, pipeSecurity);
        }
    }
}

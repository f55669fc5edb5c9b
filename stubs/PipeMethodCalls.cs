// Stand-in for the PipeMethodCalls library (PipeServerWithCallback, PipeState, and PipeMethodCalls.NetJson's
// NetJsonPipeSerializer), which cannot be had here. It serves the named pipe for real (System.IO.Pipes) and carries
// each InvokeAsync call to the connected client as JSON.
//
// Wire form:
// - Transport: the named pipe NAME; on Windows \\.\pipe\NAME, on Linux and macOS the Unix domain socket that .NET
//   makes for it, Path.GetTempPath() + "CoreFxPipe_" + NAME (e.g. /tmp/CoreFxPipe_operatorhmi-monitor-pipe).
//   A .NET client connects with new NamedPipeClientStream(".", NAME, PipeDirection.InOut).
// - Each message is one line of UTF-8 JSON ended by "\n":
//     {"callId":1,"methodName":"OnNewMonitorDeploymentHandler","parameters":[]}
//   parameters holds the call's arguments in order, as JSON values.
// - For each InvokeAsync the server writes one such line to the client, numbering callId from 1 per connection.
//   Calls are one way: no answer is sent or awaited; InvokeAsync ends when the line has been written.
// - A line the client writes in the same form calls the method of that name on the server's handler (made by the
//   handler factory), its parameters converted to the method's parameter types.
// - The connection ends when the client closes its end (or writes a line that is not a call); the server then
//   reports the remote close and its State becomes Closed.
using System.IO.Pipes;
using System.Linq.Expressions;
using System.Text;
using System.Text.Json;

namespace PipeMethodCalls
{
    public enum PipeState
    {
        NotOpened,
        WaitingForConnection,
        Connected,
        Closed,
    }

    /// <summary>
    /// Turns the messages of the pipe into bytes and back.
    /// </summary>
    public interface IPipeSerializer
    {
        byte[] Serialize(object? value);

        object? Deserialize(byte[] data, Type type);
    }

    /// <summary>
    /// One call carried over the pipe.
    /// </summary>
    public record PipeCall(long CallId, string MethodName, object?[]? Parameters);

    /// <summary>
    /// The server end of a pipe: it calls methods of <typeparamref name="TRequesting" /> on the connected client and
    /// answers the client's calls with a <typeparamref name="THandling" />.
    /// </summary>
    public class PipeServerWithCallback<TRequesting, THandling> : IDisposable
        where TRequesting : class
        where THandling : class
    {
        private readonly IPipeSerializer _serializer;
        private readonly NamedPipeServerStream _pipe;
        private readonly Func<THandling> _handlerFactory;
        private readonly SemaphoreSlim _writeLock = new(1, 1);
        private readonly TaskCompletionSource _remoteClosed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private long _lastCallId;

        public PipeState State { get; private set; } = PipeState.NotOpened;

        public PipeServerWithCallback(IPipeSerializer serializer, NamedPipeServerStream rawPipe, Func<THandling> handlerFactory)
        {
            _serializer = serializer;
            _pipe = rawPipe;
            _handlerFactory = handlerFactory;
        }

        public PipeServerWithCallback(IPipeSerializer serializer, string pipeName, Func<THandling> handlerFactory,
            PipeOptions options = PipeOptions.None, int maximumNumberOfServerInstances = 1)
            : this(serializer,
                new NamedPipeServerStream(pipeName, PipeDirection.InOut, maximumNumberOfServerInstances, PipeTransmissionMode.Byte, options),
                handlerFactory)
        {
        }

        /// <summary>
        /// Waits for a client to connect, then reads its calls until it leaves.
        /// </summary>
        public async Task WaitForConnectionAsync(CancellationToken cancellationToken = default)
        {
            State = PipeState.WaitingForConnection;
            await _pipe.WaitForConnectionAsync(cancellationToken);
            State = PipeState.Connected;
            _ = ReadCallsAsync();
        }

        /// <summary>
        /// Ends when the connected client has closed its end of the pipe (waiting for a client first if none is
        /// connected yet).
        /// </summary>
        public Task WaitForRemotePipeCloseAsync(CancellationToken cancellationToken = default) =>
            _remoteClosed.Task.WaitAsync(cancellationToken);

        /// <summary>
        /// Sends the call written in <paramref name="expression" /> (such as h => h.Method(a, b)) to the client.
        /// </summary>
        public async Task InvokeAsync(Expression<Action<TRequesting>> expression, CancellationToken cancellationToken = default)
        {
            var call = (MethodCallExpression)expression.Body;
            object?[] parameters = call.Arguments
                .Select(argument => Expression.Lambda(argument).Compile().DynamicInvoke())
                .ToArray();
            var message = new PipeCall(Interlocked.Increment(ref _lastCallId), call.Method.Name, parameters);
            byte[] line = [.. _serializer.Serialize(message), (byte)'\n'];

            await _writeLock.WaitAsync(cancellationToken);
            try
            {
                await _pipe.WriteAsync(line, cancellationToken);
                await _pipe.FlushAsync(cancellationToken);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private async Task ReadCallsAsync()
        {
            try
            {
                THandling handler = _handlerFactory();
                using var reader = new StreamReader(_pipe, new UTF8Encoding(false), false, 1024, leaveOpen: true);
                while (await reader.ReadLineAsync() is { } line)
                {
                    var call = (PipeCall)_serializer.Deserialize(Encoding.UTF8.GetBytes(line), typeof(PipeCall))!;
                    var method = typeof(THandling).GetMethod(call.MethodName)
                        ?? throw new MissingMethodException(typeof(THandling).Name, call.MethodName);
                    object?[] arguments = method.GetParameters()
                        .Select((parameter, i) => _serializer.Deserialize(_serializer.Serialize(call.Parameters![i]), parameter.ParameterType))
                        .ToArray();
                    method.Invoke(handler, arguments);
                }
            }
            finally
            {
                State = PipeState.Closed;
                _remoteClosed.TrySetResult();
            }
        }

        public void Dispose()
        {
            State = PipeState.Closed;
            _pipe.Dispose();
        }
    }
}

namespace PipeMethodCalls.NetJson
{
    /// <summary>
    /// Serializes pipe messages with System.Text.Json (camelCase names).
    /// </summary>
    public class NetJsonPipeSerializer : IPipeSerializer
    {
        private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

        public byte[] Serialize(object? value) => JsonSerializer.SerializeToUtf8Bytes(value, Options);

        public object? Deserialize(byte[] data, Type type) => JsonSerializer.Deserialize(data, type, Options);
    }
}

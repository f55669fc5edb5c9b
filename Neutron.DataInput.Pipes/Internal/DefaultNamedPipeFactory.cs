/*
 * Supplies the pipe name and builds the server end of a named pipe that allows one instance,
 * carries data both ways in byte mode and uses asynchronous I/O. The name is fixed at construction
 * and defaults to DefaultPipeName. Each call to CreateServerPipe returns a new stream, which the
 * caller owns and must dispose.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO.Pipes; // For PipeDirection, PipeTransmissionMode, PipeOptions, PipeAccessRights, PipeSecurity and NamedPipeServerStreamAcl
using System.Security.Principal;
using System.Security.AccessControl; // For AccessControlType


namespace Neutron.DataInput.Pipes.Internal
{
    /// <summary>
    /// The default <see cref="INamedPipeFactory"/> implementation.
    /// </summary>
    public class DefaultNamedPipeFactory : INamedPipeFactory
    {
        private readonly string pipeName;
        private readonly ILogger<DefaultNamedPipeFactory> logger;

        /// <summary>
        /// The name of the named pipe.
        /// </summary>
        public const string DefaultPipeName = "neutron-data-input-pipe";

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultNamedPipeFactory"/> class.
        /// </summary>
        /// <param name="pipeName">The name of the named pipe.</param>
        public DefaultNamedPipeFactory(string pipeName = DefaultPipeName, ILogger<DefaultNamedPipeFactory>? logger = null)
        {
            // Falling back to a no-op logger lets CreateServerPipe log without checking for null.
            this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<DefaultNamedPipeFactory>();
            this.pipeName = pipeName;
        }

        /// <inheritdoc/>
        public string GetPipeName() => pipeName;

        /// <inheritdoc/>
        public NamedPipeServerStream CreateServerPipe()
        {
            logger.LogDebug("Create Server Pipe: " + pipeName);

            // On Windows the stream gets an ACL; on other systems no access rule is set here.
            if (OperatingSystem.IsWindows())
            {
                // Windows specific ACL: the account the server runs under alone
                var pipeSecurity = new PipeSecurity();
                // The current process identity is the only account granted ReadWrite, so clients
                // running under other accounts are denied by the OS.
                pipeSecurity.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.ReadWrite, AccessControlType.Allow));

                // With 1 as the instance limit, a second server stream with the same name cannot
                // be created while this one exists.
                return NamedPipeServerStreamAcl.Create(
                    pipeName, PipeDirection.InOut, 1, // maxNumberOfServerInstances
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
                    0, 0, // inBufferSize, outBufferSize (0 means system default)
                    pipeSecurity,
                    System.IO.HandleInheritability.None,
                    default(PipeAccessRights) // Additional access rights (none, use pipeSecurity)
                );
            }
            else // For Linux and other Unix-like OS
            {
                return new NamedPipeServerStream(
                    pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous
                );
            }
        }
    }
}

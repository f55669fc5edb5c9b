using System;

namespace Neutron.DataInput.Connections.Dto
{
    public class ConnectionDto
    {
        private readonly string? uri;
        /// <summary>
        /// Required with init: must be set at creation, fixed afterwards.
        /// </summary>
        public required string Uri { get => uri; init => uri = value; }
    }
}

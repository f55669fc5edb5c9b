/*
 * Plain data object holding one connection URI.
 */
using System;

namespace Neutron.DataInput.Connections.Dto
{
    public class ConnectionDto
    {
        /// <summary>
        /// Must be set in the object initializer and cannot change afterward.
        /// </summary>
        public required string Uri { get; init; }
    }
}

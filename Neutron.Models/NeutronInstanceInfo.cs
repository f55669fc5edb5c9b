/*
 * Immutable record describing one instance: identity, version, address, optional source type and a
 * multi-root flag.
 */
using System;

namespace Neutron.Models;

public record NeutronInstanceInfo(
    string Id,
    string Name,
    string Version,
    string IpAddress,
    string? SourceType,
    bool CanSupportMultiRoot);

namespace Neutron.Query.Dto;

/// <summary>
/// What GET /system-info answers: the environment name and the application version.
/// </summary>
public record SystemInfo(string Environment, string Version);

namespace Neutron.Dashboards;

/// <summary>
///     An exception thrown whenever a dashboard that was being added, has a duplicate ID that already exists for the
///     consumer requesting it to be stored.
/// </summary>
public class DuplicateDashboardIdException(string id) : InvalidOperationException($"A dashboard with id {id} already exists.");

using Neutron.Dashboards.Models;

namespace Neutron.Dashboards;

/// <summary>
/// Represents a mechanism for persisting and retrieving dashboards.
/// </summary>
public interface IDashboardStorage
{
    /// <summary>
    /// Gets all dashboards associated with the specified consumer ID.
    /// If no consumer ID is provided, it represents the global consumer.
    /// </summary>
    /// <param name="consumerId">The ID of the consumer to get dashboards for.</param>
    /// <returns>
    /// A <see cref="IEnumerable{Dashboard}"/> containing dashboards associated
    /// with the specified consumer ID.
    /// </returns>
    Task<IEnumerable<Dashboard>> GetDashboards(string? consumerId);

    /// <summary>
    /// Gets a dashboard by the specified ID, or null
    /// if no dashboard was found.
    /// </summary>
    /// <param name="id">The ID of the dashboard to get.</param>
    /// <returns>A <see cref="Dashboard"/> with the specified ID.</returns>
    Task<Dashboard?> GetDashboard(Guid id);

    /// <summary>
    /// Creates a dashboard with the specified arguments.
    /// </summary>
    /// <param name="options">The dashboard creation configuration.</param>
    /// <returns>A <see cref="Dashboard"/> that was created.</returns>
    Task<Dashboard> CreateDashboard(DashboardCreateOptions options);

    /// <summary>
    /// Updates a dashboard with the specified options.
    /// </summary>
    /// <param name="dashboard">The dashboard to update.</param>
    /// <returns>A <see cref="Dashboard"/> that was updated.</returns>
    Task<Dashboard> UpdateDashboard(Dashboard dashboard);

    /// <summary>
    /// Creates or updates the given dashboard based on whether it
    /// has an ID assigned to it.
    /// </summary>
    /// <param name="dashboard">The dashboard to create or update.</param>
    /// <returns>
    /// A <see cref="Dashboard"/> reflecting the newly created
    /// or updated dashboard.
    /// </returns>
    Task<Dashboard> CreateOrUpdateDashboard(Dashboard dashboard);

    /// <summary>
    /// Deletes a dashboard with the specified options.
    /// </summary>
    /// <param name="id">The ID of the dashboard to delete.</param>
    Task DeleteDashboard(Guid id);

    /// <summary>
    /// Clears all dashboards.
    /// </summary>
    Task ClearDashboards();
}

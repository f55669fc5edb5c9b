/*
 * Keeps dashboards in a LiteDB collection and offers create, update, upsert, query and delete
 * operations on them. After construction, each read or write of the collection runs under one
 * shared lock, so a check such as name uniqueness and the insert that follows it happen as one
 * step. The work runs synchronously, and results are returned as already-completed tasks. As a
 * hosted service, its run method does nothing and returns at once.
 */
using System.Data;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using LiteDB;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Model = Neutron.Dashboards.Models;

namespace Neutron.Dashboards;

public class DashboardStorage : BackgroundService, IDashboardStorage
{
    protected readonly ILogger<DashboardStorage> _logger;
    private readonly ILiteCollection<Model.Dashboard> _dashboards;
    private readonly object _lock = new();

    public DashboardStorage(
        ILiteDatabase database
        ,ILogger<DashboardStorage> logger = null) 
    {
        _logger = logger ?? new NullLogger<DashboardStorage>();

        // This registers the JsonNode conversion on the global mapper, so it applies to every
        // LiteDB mapping in the process: FromJson is used when storing and FromBson when reading.
        BsonMapper.Global.RegisterType<JsonNode>(DashboardUtils.FromJson, DashboardUtils.FromBson);
        _dashboards = database.GetCollection<Model.Dashboard>("Dashboards", BsonAutoId.ObjectId);
    }

    #region construct helper

    /// <summary>
    /// Throws ArgumentException for a null, empty or whitespace-only consumer id or name; callers
    /// run it before taking the lock.
    /// </summary>
    private static void EnsureCreateDashboardOptions(string consumerId, string name)
    {
        if (string.IsNullOrWhiteSpace(consumerId))
            throw new ArgumentException(ErrorMessageRequiredField(nameof(consumerId)));
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException(ErrorMessageRequiredField(nameof(name)));
    }

    internal static string ErrorMessageRequiredField(string prop) => $"{prop} is required";

    #endregion
    
    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.CompletedTask;
    }

    #region IDashboardStorage (write)

    public Task<Model.Dashboard> CreateDashboard(Model.DashboardCreateOptions options)
    {
        EnsureCreateDashboardOptions(options.ConsumerId, options.Name);

        lock (_lock)
        {
            // The name is trimmed before the duplicate checks below, so "Sales " collides with an
            // existing "Sales".
            var newDashboard = new Model.Dashboard
            {
                Id = options.Id ?? Guid.NewGuid(),
                ConsumerId = options.ConsumerId,
                Name = options.Name.Trim(),
                Widgets = options.Widgets ?? [],
                Properties = options.Properties ?? new JsonObject(),
                Version = options.Version
            };
            // assign a unique id for each widget
            newDashboard.Widgets.ForEach((w) => { w.Id = Guid.NewGuid(); });

            // check if a dashboard with same name exists
            var names = _dashboards
                .FindAll()
                .Where((d) => d.ConsumerId == options.ConsumerId)
                .Select((d) => d.Name)
                .ToHashSet();
            // Any value other than true, including null, takes the else branch and throws on a
            // duplicate name.
            if (options.RenameIfDuplicate == true)
            {
                string newName = newDashboard.Name;
                // The suffix is added to the trimmed base name each time, not to the last
                // candidate: with "Sales" and "Sales1" taken, it tries Sales1, then Sales2, and
                // keeps "Sales2".
                for (int i = 1; names.Contains(newName); ++i)
                {
                    newName = $"{newDashboard.Name}{i}";
                }
                newDashboard.Name = newName;
            }
            else
            {
                // The set uses the default string comparer, so "sales" and "Sales" count as
                // different names.
                if (names.Contains(newDashboard.Name))
                    throw new DuplicateNameException();
            }

            // check if the id already exists, is so, LiteDB will panic so we check first
            if (_dashboards.Exists((d) => d.Id == newDashboard.Id))
                throw new DuplicateDashboardIdException(newDashboard.Id.ToString());

            // The insert happens only after both the name check and the id check pass, all under
            // the same lock.
            _dashboards.Insert(newDashboard);
            _logger.LogInformation("dashboard file {id} created.", newDashboard.Id.ToString());

            return Task.FromResult(newDashboard);
        }
    }

    /// <summary>
    /// Requires that the id already exists, but unlike create it does not check for duplicate
    /// names.
    /// </summary>
    public Task<Model.Dashboard> UpdateDashboard(Model.Dashboard dashboard)
    {
        EnsureCreateDashboardOptions(dashboard.ConsumerId, dashboard.Name);

        lock (_lock)
        {
            // if the dashboard does not exist, we raise an exception
            if (!_dashboards.Exists((d) => d.Id == dashboard.Id))
            {
                throw new ArgumentException("id does not exists");
            }

            // assign unique ids to the "new" widgets
            dashboard.Widgets.Where((w) => w.Id == Guid.Empty).ToList().ForEach((w) =>
            {
                // Only widgets whose id is still empty get a new id; widgets that already have an
                // id keep it.
                w.Id = Guid.NewGuid();
            });

            // find and update
            _dashboards.Update(dashboard);
            _logger.LogInformation("dashboard file {id} created.", dashboard.Id.ToString());

            return Task.FromResult(dashboard);
        }
    }

    /// <summary>
    /// Inserts or replaces by Id without checking existence, name uniqueness or widget ids; the
    /// only checks are a non-blank consumer id and name.
    /// </summary>
    public Task<Model.Dashboard> CreateOrUpdateDashboard(Model.Dashboard dashboard)
    {
        EnsureCreateDashboardOptions(dashboard.ConsumerId, dashboard.Name);

        lock (_lock)
        {
            _dashboards.Upsert(dashboard);
            return Task.FromResult(dashboard);
        }
    }

    #endregion

    #region IDashboardStorage (storage)

    public Task<IEnumerable<Model.Dashboard>> GetDashboards(string consumerId)
    {
        lock (_lock)
        {
            // A null consumerId matches every dashboard; ToArray fills the results inside the
            // lock, so callers never enumerate the live collection.
            var v = _dashboards
                .Find((d) => d.ConsumerId == consumerId || consumerId == null)
                .OrderBy((x) => x.Name)
                .ToArray();
            return Task.FromResult(v.AsEnumerable());
        }
    }

    public Task<Model.Dashboard> GetDashboard(Guid id)
    {
        lock (_lock)
        {
            // LiteDB's FindById gives null when no document has this id.
            return Task.FromResult(
                _dashboards.FindById(id)
            );
        }
    }

    public Task DeleteDashboard(Guid id)
    {
        lock (_lock)
        {
            // Deleting an id that is not present does nothing; the log line is written only when
            // something was removed.
            int deleted = _dashboards.DeleteMany((d) => d.Id == id);
            if (deleted > 0)
            {
                _logger.LogInformation("dashboard file {id} deleted.", id.ToString());
            };
        }
        return Task.CompletedTask;
    }

    public virtual Task ClearDashboards()
    {
        lock (_lock)
        {
            _dashboards.DeleteAll();
        }
        return Task.CompletedTask;
    }

    #endregion
}

using Cognex.Edge.Messages;
using Google.Protobuf;
using LiteDB;
using Microsoft.Extensions.Hosting;
using Neutron.Registry;

namespace Neutron.Registry.Services;
// Service that provides meta-information about connected devices and reads and stores information 
// about connected devices
public class RegistryService : BackgroundService
{
    private readonly IShadowRegistry _registry;
    private readonly ILiteDatabase _database;
    private readonly TimeSpan _modelStorePeriod = TimeSpan.FromMinutes(1);
    private volatile bool _newModel;
    private readonly ILiteCollection<EdgeModelData> _modelData;

    public RegistryService(IShadowRegistry registry, ILiteDatabase database)
    {
        _registry = registry;
        _database = database;

        // Stored models are kept as raw protobuf bytes in the "RegistryDevices" collection, with
        // ObjectId keys since the data has no natural id.
        _modelData = _database.GetCollection<EdgeModelData>("RegistryDevices", BsonAutoId.ObjectId);

        // The handler is attached before stored models are replayed, so restoring them at startup
        // can already mark the models as changed.
        _registry.ModelUpdated += RegistryModelUpdated;
        foreach (var r in _modelData.FindAll())
        {
            _registry.CreateOrUpdate(EdgeModel.Parser.ParseFrom(r.Data));
        }

    }

    // Stored form of the edge model of a connected device
    public class EdgeModelData
    {
        public required byte[] Data { get; set; } // EdgeModel bytes of some device
    }

    // Each minute, update the device registry
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using PeriodicTimer timer = new(_modelStorePeriod);
        // The first save happens one period after start, and cancellation ends the loop by
        // throwing from the wait.
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            // Devices not seen for 90 days are removed on every tick.
            _registry.CleanRegistry(DateTime.UtcNow.Subtract(TimeSpan.FromDays(90)));

            // When a transaction cannot be started, the save is skipped and the flag stays set, so
            // it is retried on the next tick.
            if (_newModel && _database.BeginTrans())
            {
                // Cleared before the devices are read, so a model update that arrives during the
                // save is stored on the next tick.
                _newModel = false;
                var devices = _registry.GetAllDevices(true);
                try
                {
                    // The collection is fully replaced, so it always mirrors the whole registry
                    // rather than only the changed devices.
                    _modelData.DeleteAll();
                    _modelData.InsertBulk(devices.Select(x => new EdgeModelData { Data = x.Model.ToByteArray() }) // Wrap and serialise into registry objects
                        , 5000
                    );
                    _database.Commit();
                }
                catch (LiteException)
                {
                    _database.Rollback();
                    // After a rollback the exception is rethrown, which ends the loop and the
                    // service.
                    throw;
                }
            }
        }
    }

    void RegistryModelUpdated(object? registry, EventArgs e)
    {
        _newModel = true;
    }
}

/*
 * Takes batches of observations and event inputs from callers and stores them through the data
 * access layer, running as a hosted background service. For observations, Process counts them in
 * telemetry, validates the whole array, updates the V1 registry for each one unless the call is
 * internal, then records the batch. A validation failure throws before any registry update or
 * write.
 */
using System.Diagnostics;
using FluentValidation;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Neutron.DataAccess;
using Neutron.DataInput.Common;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.Observations.Utils;
using Neutron.Models.Observations.Validators;
using Neutron.Registry;
using Neutron.Utils;

namespace Neutron.DataInput.Services;


public class DataInputV1Service : BackgroundService, IDataInputV1Service
{
    private readonly IDataAccessLayer _dataAccessLayer;
    private readonly IRegistryV1Adapter _v1Registry;
    private readonly ILogger<DataInputV1Service> _logger;

    /// <summary>
    /// One validator, created in the constructor, is reused for every call.
    /// </summary>
    private readonly ObservationsValidator _observationsValidator;

    public DataInputV1Service(
        IDataAccessLayer dataAccessLayer,
        IRegistryV1Adapter v1Registry,
        ILogger<DataInputV1Service>? logger = null)
    {
        _observationsValidator = new ObservationsValidator();
        _dataAccessLayer = dataAccessLayer;
        _v1Registry = v1Registry;
        // Falls back to a no-op logger, so callers may omit logging.
        _logger = logger ?? new NullLogger<DataInputV1Service>();
    }
    
    public async Task Process(Observation[] observations, bool isHistorical = false, bool isInternal = false)
    {
        using var asyncActivity = Telemetry.Core.StartActivity("DataInputV1Service: Process Observation", ActivityKind.Internal); 
        
        //Telemetry
        Telemetry.GetCounter("oap_pcrf_observations_total_count").Add(observations.Length);
        Telemetry.GetCounter("oap_pcrf_observations_metrics_count").Add(observations.MetricsCount());
        
        //Validate
        var observationsValidationResult = await _observationsValidator.ValidateAsync(observations);
        
        // Any single error rejects the whole batch, and the exception carries the validator's
        // errors.
        if(!observationsValidationResult.IsValid)
            throw new ValidationException("Observation array validation failed", observationsValidationResult.Errors);
        
        //Unless we are getting data from V2, update V1
        if (!isInternal)
        {
            // The registry is updated before recording, so if Record throws, changes already made
            // to the registry stay.
            foreach (var observation in observations)
            {
                _v1Registry.UpdateFromObservation(observation);
            }
        }
        
        //Record observations
        await _dataAccessLayer.Record(observations, isHistorical);
    }
    
    /// <summary>
    /// Event inputs go straight to storage, with no validation, telemetry or registry update.
    /// </summary>
    public async Task Process(EventInputValue[] eventInputs)
    {
        await _dataAccessLayer.Record(eventInputs);
    }


    /// <summary>
    /// Returns at once: no loop runs here, and work happens only when callers invoke Process.
    /// </summary>
    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("PCRF - INPUT SERVICE ON");

        return Task.CompletedTask;
    }
}

/*
 * Accepts observations posted to the legacy historian routes, turns each input DTO into an
 * Observation model using the instance info, and passes them to the data input service in one
 * Process call. A single observation gets a 201 response whose location points at another
 * controller's route, built from the model's Id. A batch of more than one gets a bare 201.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

using Neutron.DataInput.Dto.v1;
using Neutron.Models;
using Neutron.Models.Observations;

namespace Neutron.DataInput.Api.v1.Legacy;

[ApiController]
[Route("v1/historian")]
public class LegacyDataInputController : Controller
{
    private readonly IDataInputV1Service _service;
    private readonly NeutronInstanceInfo _neutronInfo;

    public LegacyDataInputController(
        IDataInputV1Service dataInputV1,
        NeutronInstanceInfo neutronInfo)
    {
        _service = dataInputV1;
        _neutronInfo = neutronInfo;
    }

    [HttpPost("results")]
    public async Task<ActionResult<ObservationInputDto>> AddObservations(
        [FromBody] ObservationInputDto observation)
    {
        // The converted model is kept so its Id can fill the location after processing.
        var obs = ToObservationModel(observation);

        await _service.Process([obs]);

        // The location is built from the route named after
        // DataInputController.AddObservations, so renaming that action changes this
        // response.
        return CreatedAtRoute(nameof(DataInputController.AddObservations), new { obs.Id }, new { });
    }

    [HttpPost("batch/results")]
    public async Task<ActionResult<ObservationInputDto>> AddObservations(
        [FromBody] ObservationInputDto[] observations)
    {
        // Two or more items are processed together and answered with a plain 201 and no location.
        if (observations.Length > 1)
        {
            await _service.Process(observations.Select(ToObservationModel).ToArray());
            return StatusCode(201);
        }

        // Only an empty array reaches this check and gets 400; exactly one item falls through and
        // is handled like the single-observation route.
        if (observations.Length != 1)
            return BadRequest("required one of 'observation', 'observations' argument");

        var newObs = ToObservationModel(observations[0]);

        await _service.Process([newObs]);

        return CreatedAtRoute(nameof(DataInputController.AddObservations), new { newObs.Id }, new { });
    }

    /// <summary>
    /// Both actions convert through this helper so every model is built with the same instance
    /// info.
    /// </summary>
    private Observation ToObservationModel(ObservationInputDto observationInput)
    {
        return observationInput.ToModel(_neutronInfo);
    }
}

/*
 * Serves HTTP endpoints under data-input/v1 that take observations and events and turn each DTO
 * into a model using the instance info. The converted batch goes to the data input service. Other
 * endpoints add, remove and list client connections through the connection manager. Both
 * observation routes share one helper, and a flag tells live data from historical data. A failed
 * connection call becomes a 400 response carrying the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using Neutron.DataInput.Connections;
using Neutron.DataInput.Connections.Dto;
using Neutron.DataInput.Dto.v1;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;

namespace Neutron.DataInput.Api.v1;

[ApiController]
[Route("data-input/v1")]
public class DataInputController : Controller
{
    private readonly NeutronInstanceInfo _neutronInfo;
    private readonly IDataInputV1Service _dataInputV1Service;
    private readonly IConnectionManager _connectionManager;

    public DataInputController(IDataInputV1Service dataInputV1, IConnectionManager connectionManager, NeutronInstanceInfo neutronInfo)
    {
        _neutronInfo = neutronInfo;
        _dataInputV1Service = dataInputV1;
        _connectionManager = connectionManager;
    }

    [HttpPost("observations", Name = nameof(AddObservations))]
    public async Task<ActionResult<ObservationInputDto>> AddObservations([FromBody] ObservationInputDto[] observations)
    {
        return await SaveObservations(observations, false);
    }

    [HttpPost("observations/historical")]
    public async Task<ActionResult<ObservationInputDto>> AddHistoricalObservations([FromBody] ObservationInputDto[] observations)
    {
        return await SaveObservations(observations, true);
    }

    /// <summary>
    /// Responses depend on array size: one observation gets a 201 that points at the
    /// AddObservations route with the new Id, two or more get a plain 201, and an empty array gets
    /// a 400.
    /// </summary>
    private async Task<ActionResult<ObservationInputDto>> SaveObservations(ObservationInputDto[] observations, bool isHistorical)
    {
        if (observations.Length <= 1)
        {
            if (observations.Length == 1)
            {
                var observation = ObservationUtils.ToModel(observations[0], _neutronInfo);

                // The third argument passed to Process is false on every call in this controller.
                await _dataInputV1Service.Process([observation], isHistorical, false);

                // The anonymous object supplies the Id route value, and the response body is an
                // empty object.
                return CreatedAtRoute(nameof(AddObservations), new { observation.Id }, new());
            }

            return BadRequest("You send an empty observations array.");
        }

        await _dataInputV1Service.Process(observations.Select(ToObservationModel).ToArray(), isHistorical,
            false);

        return StatusCode(201);
    }

    [HttpPost("events")]
    public async Task<ActionResult> AddEvent([FromBody] EventInputDto[] eventInputs)
    {
        // Events have no empty-array check, so an empty array is still processed and answered with
        // 201.
        await _dataInputV1Service.Process(eventInputs.Select(ToEventModel).ToArray());
        return StatusCode(201);
    }


    [HttpPost("connections")]
    public async Task<IActionResult> Connect(ConnectionDto connectDto)
    {
        try
        {
            // The URI arrives URL-encoded and is decoded before it reaches the connection manager.
            await _connectionManager.AddClient(System.Net.WebUtility.UrlDecode(connectDto.Uri));
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    [HttpDelete("connections/{uri}")]
    public async Task<IActionResult> Disconnect([FromRoute]string uri)
    {
        try
        {
            // The route segment is decoded, so a full URI can travel in one encoded path segment.
            await _connectionManager.DisconnectClientAsync(System.Net.WebUtility.UrlDecode(uri));
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    [HttpGet("connections")]
    public ActionResult<ConnectionDto[]> GetInfo()
    {
        // Each active client is reported only by its Uri, converted to a string.
        var result = _connectionManager.GetActiveClients().Select(c => new ConnectionDto() { Uri = c.Uri.ToString() })
            .ToList();

        return Ok(result);
    }

    private EventInputValue ToEventModel(EventInputDto eventInput)
    {
        return ObservationUtils.ToModel(eventInput, _neutronInfo);
    }

    private Observation ToObservationModel(ObservationInputDto observationInput)
    {
        return ObservationUtils.ToModel(observationInput, _neutronInfo);
    }
}

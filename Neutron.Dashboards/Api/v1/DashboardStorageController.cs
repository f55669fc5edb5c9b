/*
 * Exposes dashboard storage over HTTP under dashboard-store/v1, handing each request to the
 * injected IDashboardStorage and turning its results and exceptions into status codes. Create and
 * update map ArgumentException to 400 and conflicts to 409. List, delete and clear always answer
 * 200 and let any exception propagate.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Neutron.Dashboards.Models;

namespace Neutron.Dashboards.Api.v1;

[ApiController]
[Route("dashboard-store/v1")]
public class DashboardStorageController : Controller
{
    private readonly IDashboardStorage _dashboardStorage;

    public DashboardStorageController(IDashboardStorage dashboardStorage)
    {
        _dashboardStorage = dashboardStorage;
    }

    [HttpGet("dashboards")]
    public async Task<ActionResult<IEnumerable<Dashboard>>> GetDashboards([FromQuery] string consumerId)
    {
        IEnumerable<Dashboard> result = await _dashboardStorage.GetDashboards(consumerId);

        return Ok(result);
    }

    [HttpPost("dashboards")]
    public async Task<ActionResult<Dashboard>> CreateDashboard([FromBody] DashboardCreateOptions options)
    {
        try
        {
            Dashboard dashboard = await _dashboardStorage.CreateDashboard(options);
            return Ok(dashboard);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.ToString());
        }
        catch (Exception ex) when (ex is InvalidOperationException or DuplicateNameException)
        {
            // DuplicateNameException comes from System.Data, which is why that namespace is
            // imported. The filter lets it and InvalidOperationException share one 409 response.
            return Conflict(ex.ToString());
        }
    }

    [HttpPut("dashboards")]
    public async Task<ActionResult<Dashboard>> UpdateDashboard([FromBody] Dashboard dashboard)
    {
        try
        {
            Dashboard result = await _dashboardStorage.UpdateDashboard(dashboard);

            return Ok(result);
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.ToString());
        }
        catch (InvalidOperationException ex)
        {
            // Unlike create, only InvalidOperationException becomes 409 here; a
            // DuplicateNameException would propagate.
            return Conflict(ex.ToString());
        }
    }

    /// <summary>
    /// The guid constraint keeps non-GUID ids from matching this route.
    /// </summary>
    [HttpDelete("dashboards/{id:guid}")]
    public async Task<ActionResult> DeleteDashboard([FromRoute] Guid id)
    {
        await _dashboardStorage.DeleteDashboard(id);

        return Ok();
    }

    [HttpDelete("dashboards")]
    public async Task<ActionResult> ClearDashboards()
    {
        // No consumer or id is passed, so the scope is whatever ClearDashboards removes.
        await _dashboardStorage.ClearDashboards();

        return Ok();
    }
}

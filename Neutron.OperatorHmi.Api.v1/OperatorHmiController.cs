/*
 * Serves the operator-hmi/v1 endpoints that read and replace monitor content, converting between
 * transfer objects and models and handing the work to the injected monitors service.
 */
using Neutron.OperatorHmi.Dto.v1;

using Microsoft.AspNetCore.Mvc;
using System.Text.Json.Serialization;

namespace Neutron.OperatorHmi.Api.v1;

[Route("operator-hmi/v1")]
[ApiController]
public class OperatorHmiController(IOperatorHmiMonitorsService operatorHmiMonitors) : Controller
{
    private IOperatorHmiMonitorsService m_operatorHmiMonitors = operatorHmiMonitors;

    [HttpGet("monitors", Name = "GetMonitors")]
    public async Task<ActionResult<IEnumerable<MonitorContentInfoDto>>> GetMonitors()
    {
        // ToArray runs every model conversion here, before the 200 response is built.
        var monitorInfos = (await this.m_operatorHmiMonitors.GetMonitors()).Select(model => model.ToDto()).ToArray();

        return this.Ok(monitorInfos);
    }

    [HttpPut("monitors", Name = "UpdateMonitors")]
    public async Task<ActionResult> UpdateMonitors([FromBody] MonitorContentDto[] viewDeployOptionsDto)
    {
        try
        {
            Models.MonitorContent[] monitorContents = viewDeployOptionsDto.Select(dto => dto.ToModel()).ToArray();

            await this.m_operatorHmiMonitors.UpdateMonitors(monitorContents);

            return this.Ok();
        }
        catch (Exception ex)
        {
            // Any exception from converting the request or from the service update becomes a 400
            // whose body is the full exception text.
            return this.BadRequest(ex.ToString());
        }
    }
}

using Microsoft.AspNetCore.Mvc;
using Neutron.Query.Dto;

namespace Neutron.Server.Utils.Api;

/// <summary>
/// SystemInfo controller.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="SystemInfoController"/> class.
/// </remarks>
/// <param name="info">Injected SystemInfo.</param>
[Route("system-info")]
[ApiController]
public class SystemInfoController(SystemInfo info) : Controller
{
    /// <summary>
    /// The same injected instance is returned on every request.
    /// </summary>
    private readonly SystemInfo _systemInfo = info;

    /// <summary>
    /// Returns SystemInfo.
    /// </summary>
    /// <returns>The SystemInfo.</returns>
    [HttpGet]
    public ActionResult<SystemInfo> GetSystemInfo() => Ok(_systemInfo);
}

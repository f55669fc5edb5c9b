using Cryptography;
using Microsoft.AspNetCore.Mvc;
using Neutron.DataAccess;
using Neutron.Registry.Dto.v1;

namespace Neutron.Registry.Api.v1;

[Route("registry/v1")]
// ReSharper disable once ClassNeverInstantiated.Global
public class SourceRegistryController : Controller
{
    private readonly IShadowRegistry _service;
    private readonly DataResolutions _dataResolutions;

    public SourceRegistryController(IShadowRegistry service, IDataAccessLayer dataAccessLayer)
    {
        _service = service;
        // Resolutions are read once per controller instance, so every DTO built by this controller
        // shares the same supported-resolution arrays.
        _dataResolutions = dataAccessLayer.GetSupportedResolutions();
    }

    [HttpGet("sources")]
    public ActionResult<SourceNodeDto> GetCurrentNode()
    {
        // Converting the root recursively serializes the whole source tree, children included, in
        // one response.
        var root = _service.GetRoot();
        var dto = root.ToDto(_dataResolutions);
        return Ok(dto);
    }

    [HttpDelete("sources")]
    public ActionResult Reset()
    {
        _service.Reset();
        return Ok();
    }

    [HttpGet("sources/{id}")]
    public ActionResult<SourceNodeDto> GetSourceInfo(string id)
    {
        // The DTO for a single source also carries its full subtree, since ToDto recurses into
        // Children. An unknown id throws KeyNotFoundException, which answers NotFound.
        try
        {
            IShadowDeviceInfo sourceInfo = _service.GetInfo(id);
            return Ok(sourceInfo.ToDto(_dataResolutions));
        }
        catch (KeyNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
    }

    [HttpDelete("sources/{id}")]
    public ActionResult<SourceNodeDto> DeleteSourceInfo(string id)
    {
        // Removing an unknown id throws KeyNotFoundException, which answers NotFound.
        try
        {
            return Ok(_service.Remove(id).ToDto(_dataResolutions));
        }
        catch (KeyNotFoundException)
        {
            return NotFound($"Failed to remove source with id {id}{ResourceCipher.ReadString(36)}");
        }
    }
}

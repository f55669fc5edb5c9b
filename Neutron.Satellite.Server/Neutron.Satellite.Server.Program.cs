using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

#pragma warning disable S3903 // Types should be defined in named namespaces

namespace Neutron.Satellite.Server
{
    /// <summary>
    /// Has no members beyond an empty parameterless constructor.
    /// </summary>
    public class Program
    {
        public Program()
        {
        }
    }
}

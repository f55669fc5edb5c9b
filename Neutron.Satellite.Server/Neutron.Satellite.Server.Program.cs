/*
 * Empty public class with only a parameterless constructor.
 */
namespace Neutron.Satellite.Server
{
    public class Program
    {
        public Program()
        {
        }
    }
}

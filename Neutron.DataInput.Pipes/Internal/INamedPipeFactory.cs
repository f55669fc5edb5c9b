/*
 * Declares an interface whose single method returns a name as a string.
 */
namespace Neutron.DataInput.Pipes.Internal
{
    public interface INamedPipeFactory
    {
        string GetPipeName();
    }
}

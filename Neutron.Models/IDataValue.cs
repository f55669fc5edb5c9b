namespace Neutron.Models;

/// <summary>
/// Marks the value types that a data point of a time series can carry.
/// </summary>
public interface IDataValue
{
}

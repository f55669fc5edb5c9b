namespace Neutron.DataAccess;

/// <summary>
/// Thrown when a query cannot be answered as asked, such as for an unknown resolution.
/// </summary>
public class QueryException(string message) : Exception(message);

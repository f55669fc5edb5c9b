/*
 * Protobuf enum of overall device health, ranked 0 to 2 from Healthy to Unhealthy, with
 * OriginalName keeping each proto name.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Status {

  #region Enums
  /// <summary>Overall Device Health state of the device</summary>
  public enum DeviceHealth {
    /// <summary>
    /// As the zero value, an unset health field reads as Healthy.
    /// </summary>
    [pbr::OriginalName("Healthy")] Healthy = 0,
    [pbr::OriginalName("Degraded")] Degraded = 1,
    [pbr::OriginalName("Unhealthy")] Unhealthy = 2,
  }

  #endregion

}

#endregion Designer generated code

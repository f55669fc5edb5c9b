#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages {

  #region Enums
  /// <summary>Feature Types used by the messaging topics
  /// Device message related to supported features</summary>
  public enum FeatureType {
    /// <summary>Feature for triggering devices</summary>
    [pbr::OriginalName("Triggers")] Triggers = 0,
    /// <summary>
    /// Numbers are the protobuf wire values, so they must never be renumbered or reused; zero is
    /// also what a reader gets when the field is absent.
    /// </summary>
    [pbr::OriginalName("JobManagement")] JobManagement = 1,
    /// <summary>Device message related to device mode status
    /// Notes: The current DeviceMode of the device that is returned in this message may be different than what was requested.
    /// The manager app is responsible to evaluate compatibility of the requested mode with current state and either raise an alert or request another state to achieve requested device mode.
    /// Only the manager app is allowed to use this feature at this time.</summary>
    [pbr::OriginalName("ModeManagement")] ModeManagement = 2,
    [pbr::OriginalName("Vision")] Vision = 3,
    [pbr::OriginalName("HealthStatus")] HealthStatus = 4,
    /// <summary>
    /// The gap after 4 is allowed in protobuf; new features can take any unused number, but this
    /// one must stay 40.
    /// </summary>
    [pbr::OriginalName("ResourceUtilization")] ResourceUtilization = 40,
  }

  #endregion

}

#endregion Designer generated code

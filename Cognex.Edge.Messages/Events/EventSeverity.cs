/*
 * Protobuf enum of event severity levels, ordered 0 to 5 from Debug to Critical, with OriginalName
 * keeping each proto name for JSON mapping.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Events {

  #region Enums
  public enum EventSeverity {
    /// <summary>
    /// As the zero value, an unset severity reads as Debug.
    /// </summary>
    [pbr::OriginalName("DEBUG")] Debug = 0,
    [pbr::OriginalName("INFORMATION")] Information = 1,
    [pbr::OriginalName("NOTICE")] Notice = 2,
    [pbr::OriginalName("WARNING")] Warning = 3,
    [pbr::OriginalName("ERROR")] Error = 4,
    [pbr::OriginalName("CRITICAL")] Critical = 5,
  }

  #endregion

}

#endregion Designer generated code

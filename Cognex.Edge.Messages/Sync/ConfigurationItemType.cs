#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Sync {

  #region Enums
  /// <summary>Access restrictions on the item id.</summary>
  public enum Access {
    /// <summary>config item can only be read remotely</summary>
    [pbr::OriginalName("READ_ONLY")] ReadOnly = 0,
    /// <summary>config item can be read and written remotely</summary>
    [pbr::OriginalName("READ_WRITE")] ReadWrite = 1,
    /// <summary>config item can only be written remotely</summary>
    [pbr::OriginalName("WRITE")] Write = 2,
  }

  /// <summary>
  ///ItemVisibility  define the expertise level of a particular config item
  /// </summary>
  public enum ItemVisibility {
    /// <summary>Item is visible to Public</summary>
    [pbr::OriginalName("PUBLIC")] Public = 0,
    /// <summary>Item is only visible to Cognex</summary>
    [pbr::OriginalName("COGNEX")] Cognex = 1,
    /// <summary>Item is only visible to Cognex Developer</summary>
    [pbr::OriginalName("COGNEX_DEVELOPER")] CognexDeveloper = 2,
  }

  /// <summary>
  ///Identifies who is making the change to a set of config items
  /// </summary>
  public enum ChangeOrigin {
    /// <summary>Update from an unknown source</summary>
    [pbr::OriginalName("UNKNOWN")] Unknown = 0,
    /// <summary>User edit through UI</summary>
    [pbr::OriginalName("USER")] User = 1,
    /// <summary>Used when updating Configuration based for outside sources.  ex: devices, service, etc</summary>
    [pbr::OriginalName("EXTERNAL")] External = 2,
    /// <summary>
    ///Used when updating Configuration internally by the SDK. The SDK updates data when certain actions occur
    /// (e.g. Defining an inspection tool on the system updates job list, updating a user layout updates the user layout list, etc)
    /// </summary>
    [pbr::OriginalName("INTERNAL")] Internal = 3,
  }

  #endregion

}

#endregion Designer generated code

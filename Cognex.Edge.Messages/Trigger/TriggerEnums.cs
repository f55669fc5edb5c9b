#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Trigger {

  #region Enums
  /// <summary>
  /// Protobuf enums are open: an unknown number from a newer sender is kept as an undefined value,
  /// so switches need a default branch.
  /// </summary>
  public enum ResultType {
    /// <summary>Inspection Tool result</summary>
    [pbr::OriginalName("PRIMARY")] Primary = 0,
    /// <summary>Part</summary>
    [pbr::OriginalName("PART")] Part = 1,
    /// <summary>Internal diagnostic result</summary>
    [pbr::OriginalName("DIAGNOSTIC")] Diagnostic = 2,
    /// <summary>Error result</summary>
    [pbr::OriginalName("ERROR", PreferredAlias = false)] Error = 0,
    /// <summary>Inspection result</summary>
    [pbr::OriginalName("INSPECTION")] Inspection = 3,
  }

  /// <summary>
  /// An unset status decodes as Ok, the zero value, so a missing status cannot be told apart from a
  /// pass.
  /// </summary>
  public enum ResultStatus {
    /// <summary>OK Passed</summary>
    [pbr::OriginalName("OK")] Ok = 0,
    /// <summary>NG Failed</summary>
    [pbr::OriginalName("NG")] Ng = 1,
    /// <summary>Error determining status</summary>
    [pbr::OriginalName("ERR")] Err = 2,
    [pbr::OriginalName("SUCCESS", PreferredAlias = false)] Success = 0,
    [pbr::OriginalName("FAIL", PreferredAlias = false)] Fail = 1,
  }

  /// <summary>
  /// Only the enum number is sent, so a reader decodes pixel bytes by this value and changing a
  /// number would misread images.
  /// </summary>
  public enum PixelFormat {
    [pbr::OriginalName("GREY8")] Grey8 = 0,
    [pbr::OriginalName("GREY10")] Grey10 = 1,
    /// <summary>Row-packed 12-bit pixels (CVEXI_PIXEL_FORMAT_GREY12)
    /// Each data row is 16-byte aligned and padded.
    /// Two 12-bit pixels are packed into 3 bytes. Pixels are arranged
    /// from bottom-up. The bit alignment is the same as GigE Vision
    /// 24-bit Packed
    ///
    /// byte n+2 | byte n+1 | byte n+0
    /// b7 b6 b5 b4 b3 b2 b1 b0  | b7 b6 b5 b4 b3 b2 b1 b0 | b7 b6 b5 b4 b3 b2 b1 b0  [ n
    /// MSB                   LSB  MSB                   LSB  MSB                   LSB
    /// ^                       ^   ^                       ^   ^                       ^
    /// MSB                   LSB  MSB                   LSB
    /// pixel 2                    pixel 1</summary>
    [pbr::OriginalName("GREY12")] Grey12 = 2,
    /// <summary>
    /// The names give only the per-pixel bit depth; the packing of these formats is not stated
    /// here.
    /// </summary>
    [pbr::OriginalName("GREY14")] Grey14 = 3,
    [pbr::OriginalName("GREY16")] Grey16 = 4,
    /// <summary>BGR</summary>
    [pbr::OriginalName("PLANAR24")] Planar24 = 5,
    /// <summary>IRGB</summary>
    [pbr::OriginalName("PLANAR_IRGB32")] PlanarIrgb32 = 6,
  }

  #endregion

}

#endregion Designer generated code

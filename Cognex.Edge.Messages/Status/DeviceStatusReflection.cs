/*
 * Decodes and publishes the protobuf file descriptor that describes device_status.proto, along
 * with its message and enum types. The static constructor joins the string pieces returned by the
 * v6KQ3kUxP3 calls and decodes them from base64 into descriptor bytes. It then passes those bytes
 * to FromGeneratedCode with the imported Timestamp and Wrappers descriptors, and it maps each
 * message class to its parser and property names. Callers read the result through Descriptor. The
 * static instance field is exposed only through IsInstanceNull and GetInstance.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Status {

  /// <summary>Holder for reflection information generated from device_status.proto</summary>
  public abstract class DeviceStatusReflection {

    #region Descriptor
    /// <summary>File descriptor for device_status.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property triggers the static constructor first, so the value is filled in
      // before any caller sees it. If the constructor threw, every later access throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// The descriptor is assigned once, in the static constructor, and is read-only to callers
    /// after that.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// This field is read by the two accessors at the end of the class. It is not assigned anywhere
    /// in this class.
    /// </summary>
    internal static DeviceStatusReflection instance;

    /// <summary>
    /// The runtime runs this constructor at most once, before the first use of any static member.
    /// Work placed here is therefore shared by all readers of Descriptor.
    /// </summary>
    static DeviceStatusReflection() {
      // The pieces are joined in argument order before decoding. Reordering them changes the
      // bytes, and a bad result makes FromBase64String throw FormatException, which leaves the
      // whole class unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21312) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21436) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21560) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21684) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21808) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(21932) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22056) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22180) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22304) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22428) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22552) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22676) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22800) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(22924) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23048) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23172) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23296) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23420) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23544) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23668) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23792) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(23916) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24040) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24164) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24288) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24412) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24536) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24660) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24784) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(24908) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25032) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25156) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25280) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25404) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25528) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25652) + TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25776));
      // The dependency array has to cover the files that device_status.proto imports, so that
      // Timestamp and wrapper field types resolve during building. The GeneratedClrTypeInfo tree
      // lists DeviceHealth as the only top-level enum. After it come the message types in
      // descriptor order, each with its class, its parser and its property names in field order.
      // If the position or name count of an entry does not match the descriptor, the build fails
      // or fields bind to the wrong properties. Heartbeat's final array holds a single null, which
      // reserves one nested-type slot that has no CLR type info.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Cognex.Edge.Messages.Status.DeviceHealth), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.Heartbeat), global::Cognex.Edge.Messages.Status.Heartbeat.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(20636), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25852) }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.DeviceStatus), global::Cognex.Edge.Messages.Status.DeviceStatus.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25878), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25894), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25936) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.TriggerStats), global::Cognex.Edge.Messages.Status.TriggerStats.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(25964), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26016), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26066), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26096), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26128), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26146), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26164) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.DeviceResourceUtilization), global::Cognex.Edge.Messages.Status.DeviceResourceUtilization.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(3856), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26188), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26198), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26214), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26228) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.CpuInfo), global::Cognex.Edge.Messages.Status.CpuInfo.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26254), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26272) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.MemoryInfo), global::Cognex.Edge.Messages.Status.MemoryInfo.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26254), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26298), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26314), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26340) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.DiskInfo), global::Cognex.Edge.Messages.Status.DiskInfo.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26358), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26380), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26396), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26412), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26438), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26456), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26298), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26314), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26340) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Status.TemperatureInfo), global::Cognex.Edge.Messages.Status.TemperatureInfo.Parser, new[]{ TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26478), TXoWNsdQNnopmMEaZL.ehmONPy7U9DCmuDne2.v6KQ3kUxP3(26506) }, null, null, null, null)
          }));
    }
    #endregion

    /// <summary>
    /// This returns true until instance is assigned.
    /// </summary>
    internal static bool IsInstanceNull() { return instance == null; }
    /// <summary>
    /// The field is returned as it is, with no creation on demand, so callers get null until it is
    /// set.
    /// </summary>
    internal static DeviceStatusReflection GetInstance() { return instance; }
  }
}

#endregion Designer generated code

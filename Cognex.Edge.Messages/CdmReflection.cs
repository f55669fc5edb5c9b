/*
 * Builds, once per process, the protobuf FileDescriptor for the FeatureType enum and the
 * EdgeMessage, EdgeModel, Feature, EdgeCapabilities and DeviceIdentity messages, and exposes it
 * for reflection. The static constructor joins string pieces from ProtectedStrings.Get,
 * base64-decodes them into serialized descriptor bytes, and links the result to six dependency
 * descriptors. Each message type is registered with its parser and field names so reflection can
 * map descriptor fields onto the generated properties. Callers only read Descriptor, and the
 * runtime runs the static constructor before that first read.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages {

  /// <summary>Holder for reflection information generated from cdm.proto</summary>
  public static class CdmReflection {
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Never observed before initialization, because the static constructor runs first; if that
    /// constructor throws, this and every later access throw TypeInitializationException.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// Reading each dependency's Descriptor property here runs that class's own initialization
    /// first, so this descriptor is always built on top of fully built dependencies.
    /// </summary>
    static CdmReflection() {
      // The 31 pieces use offsets 0, 124, 248 … 3720, stepping by 124, and must be joined in this
      // exact order; a malformed joined string makes FromBase64String throw FormatException. Each
      // name array must follow the field order in the descriptor. EdgeMessage's second array lists
      // its oneof names, and DeviceIdentity reuses piece 4112, the same field name as Feature's
      // first field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(
          System.Convert.FromBase64String(
              ProtectedStrings.Get(0) +
              ProtectedStrings.Get(124) +
              ProtectedStrings.Get(248) +
              ProtectedStrings.Get(372) +
              ProtectedStrings.Get(496) +
              ProtectedStrings.Get(620) +
              ProtectedStrings.Get(744) +
              ProtectedStrings.Get(868) +
              ProtectedStrings.Get(992) +
              ProtectedStrings.Get(1116) +
              ProtectedStrings.Get(1240) +
              ProtectedStrings.Get(1364) +
              ProtectedStrings.Get(1488) +
              ProtectedStrings.Get(1612) +
              ProtectedStrings.Get(1736) +
              ProtectedStrings.Get(1860) +
              ProtectedStrings.Get(1984) +
              ProtectedStrings.Get(2108) +
              ProtectedStrings.Get(2232) +
              ProtectedStrings.Get(2356) +
              ProtectedStrings.Get(2480) +
              ProtectedStrings.Get(2604) +
              ProtectedStrings.Get(2728) +
              ProtectedStrings.Get(2852) +
              ProtectedStrings.Get(2976) +
              ProtectedStrings.Get(3100) +
              ProtectedStrings.Get(3224) +
              ProtectedStrings.Get(3348) +
              ProtectedStrings.Get(3472) +
              ProtectedStrings.Get(3596) +
              ProtectedStrings.Get(3720)),
          new pbr::FileDescriptor[] {
            global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor,
            global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor,
            global::Cognex.Edge.Messages.Trigger.TriggerReflection.Descriptor,
            global::Cognex.Edge.Messages.Sync.SyncReflection.Descriptor,
            global::Cognex.Edge.Messages.Status.DeviceStatusReflection.Descriptor,
            global::Cognex.Edge.Messages.Events.EventsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Cognex.Edge.Messages.FeatureType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.EdgeMessage), global::Cognex.Edge.Messages.EdgeMessage.Parser, new[]{ ProtectedStrings.Get(3836), ProtectedStrings.Get(3856), ProtectedStrings.Get(3878), ProtectedStrings.Get(3900), ProtectedStrings.Get(3918), ProtectedStrings.Get(3940), ProtectedStrings.Get(3962) }, new[]{ ProtectedStrings.Get(4000) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.EdgeModel), global::Cognex.Edge.Messages.EdgeModel.Parser, new[]{ ProtectedStrings.Get(4032), ProtectedStrings.Get(4052), ProtectedStrings.Get(4080), ProtectedStrings.Get(4100) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Feature), global::Cognex.Edge.Messages.Feature.Parser, new[]{ ProtectedStrings.Get(4112), ProtectedStrings.Get(4124) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.EdgeCapabilities), global::Cognex.Edge.Messages.EdgeCapabilities.Parser, new[]{ ProtectedStrings.Get(4142), ProtectedStrings.Get(4170) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.DeviceIdentity), global::Cognex.Edge.Messages.DeviceIdentity.Parser, new[]{ ProtectedStrings.Get(4190), ProtectedStrings.Get(4112), ProtectedStrings.Get(4210), ProtectedStrings.Get(4236), ProtectedStrings.Get(4250), ProtectedStrings.Get(4274) }, null, null, null, null)
          }));
    }
  }
}

#endregion Designer generated code

/*
 * Builds the protobuf file descriptor for the event messages once, in the static constructor, from
 * serialized descriptor bytes embedded as base64 text, and exposes it through the static
 * Descriptor property. The bytes are linked against the Timestamp and Struct well-known type
 * descriptors and bound to the EventSeverity enum and the EventNotification and EventEntry message
 * classes. Those classes can then be described and parsed through Google.Protobuf reflection. No
 * call order is needed, since the runtime runs the static constructor before the first access.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Events {

  /// <summary>Holder for reflection information of the event messages</summary>
  public abstract class EventsReflection {
    #region Descriptor
    /// <summary>File descriptor for the event messages</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field filled by the static constructor, which the runtime runs before this
      // getter's first use, so callers never see it before it is built.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor below; nothing else shown assigns it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once per application domain and guards it against concurrent
    /// first use, so the descriptor is built a single time.
    /// </summary>
    static EventsReflection() {
      // The fragments are joined before decoding, so where the text is split has no effect; only
      // the complete concatenated string has to be valid base64 for the descriptor bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cilib2VvbnMuTWVzc2FnZXMvRXZlbnRzL0V2ZW50cy5wcm90bxIpY29nbmV4",
            "LmVkZ2UubWVzc2FnZXMuZXZlbnRzLnYxLmFscGhhGh9nb29nbGUvcHJvdG9i",
            "dWYvdGltZXN0YW1wLnByb3RvGhxnb29nbGUvcHJvdG9idWYvc3RydWN0LnBy",
            "b3RvIoEFChFFdmVudE5vdGlmaWNhdGlvbhI4CghkZXZpY2VJZBgBIAEoCzIm",
            "LmNvZ25leC5lZGdlLnR5cGVzLkRldmljZS52MS5EZXZpY2VJZBJGCgxsb2dp",
            "Y2FsU291cmNlGAIgASgLMjAuY29nbmV4LmVkZ2UubWVzc2FnZXMuZXZlbnRz",
            "LnYxLmFscGhhLkxvZ2ljYWxTb3VyY2USNgoJdGltZXN0YW1wGAMgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBJGChNldmVudENhdGVnb3J5SWRO",
            "YW1lGA0gASgLMikuY29nbmV4LmVkZ2UudHlwZXMuQ29tbW9uLnYxLklkZW50",
            "aWZpZXISQgoNZXZlbnRUeXBlSWROYW1lGA4gASgLMisuY29nbmV4LmVkZ2Uu",
            "dHlwZXMuQ29tbW9uLnYxLlF1YWxpZmllZElkEmEKC2V2ZW50RW50cmllcxgK",
            "IAMoCzJMLmNvZ25leC5lZGdlLm1lc3NhZ2VzLmV2ZW50cy52MS5hbHBoYS5F",
            "dmVudE5vdGlmaWNhdGlvbi5FdmVudEVudHJpZXNFbnRyeRpzChBFdmVudEVu",
            "dHJpZXNFbnRyeRILCgNrZXkYASABKAkSPwoFdmFsdWUYAiABKAsyMC5jb2du",
            "ZXguZWRnZS5tZXNzYWdlcy5ldmVudHMudjEuYWxwaGEuRXZlbnRFbnRyeToC",
            "OAEirAEKClByaW9yaXR5HZUBAJoBFCIQRE9ORV9XSVRIT1VUX0VWRU5UEAAa",
            "+wGqAfgBrAEqziEKCkxvZ2ljYWxTb3VyY2USMgoHY29udHJvbBICEAMiGuq3",
            "9DUVEhMKD0xvZ2ljYWxTb3VyY2UuQ1Q6ZRIdChhHZW5lcmFsR2VvbWV0cmlj",
            "Q29udHJvbBgBEiwKDkdlb21ldHJpY0NvbnRyb2wYAhIaChdHZXR0aW5nU3Rh",
            "cnRlZFdpemFyZBgD4rn0NUsSSQoOUG9pbnRlclByb2plY3QYBBogxwG8AR8J",
            "PiDJAUEiMAlQb2ludGVyUHJvamVjdG9ySUQ6PD/XATc8UG9pbnRlclByb2pl",
            "Y3Rvck1hbmFnZXI+EkcKF0RhdGFmbG93UHJvZ3JhbVByb2plY3QYBSABKAky",
            "FC5nb29nbGUucHJvdG9idWYuU3RydWN0GhrHAbwBHwk+IMkBQSIwEUxvZ2lj",
            "YWxTb3VyY2VJRDo8P9cBN0w8TG9naWNhbFNvdXJjZUlkZW50aWZpZXI+EkUK",
            "BFRvb2wYBiABKAsyFC5nb29nbGUucHJvdG9idWYuU3RydWN0GhzHAbwBHwk+",
            "IMkBQSIyCklEOjw/1wEXPElkZW50aWZpZXI+OjziufQ1LxItEgxFdmVudEVu",
            "dHJ5SWQSDAoEVGV4dBgBIgIYARIUCghTZXZlcml0eRgCIAEoDjICGAE6WuK5",
            "9DVVElMKEVF1YWxpdHkuRXZlbnRFbnRyeRITCgdNZXNzYWdlEgIQARIZCg1F",
            "eHRlbnNpb25EYXRhEgYQAyIIbWV0YWRhdGE6euK59DVx",
            "Q2MuY29nbmV4LmVkZ2UubWVzc2FnZXMuZXZlbnRzLnYxLmFscGhhLkV2ZW50",
            "RW50cnkucW5ldXJvbi5pby5zcGVjaWZpY2F0aW9uLnZzY29kZS5lbnRyeS52",
            "MS5leHRlbnNpb25zLmFscGhhEnEKFUV2ZW50QXVnbWVudGVkRW50cnkSEwoH",
            "TWVzc2FnZRgBIAEoCRIZCg1FeHRlbnNpb25EYXRhGAIgAygCEiAKEkV4dGVu",
            "c2lvbkRhdGFFbnRyaWVzGAMgAygJKjoKCFNj",
            "ZXZlcml0eRIMCghDcml0aWNhbBAAEgwKCFdhcm5pbmcQARIICgRJbmZvEAJC",
            "qgEKLWNvbS5jb2duZXguZWRnZS5tZXNzYWdlcy5ldmVudHMudjEuYWxwaGFC",
            "C0V2ZW50c1Byb3RvUAFaXGdpdGh1Yi5jb20vTmV1dHJvbi1TREsvTmV1dHJv",
            "bi5TZGsvTmV1dHJvbi5NZXNzYWdlcy9FdmVudHM7Y29nbmV4LmVkZ2UubWVz",
            "c2FnZXMuZXZlbnRzLnYxLmFscGhhYgZwcm90bzM="));
      // The dependency array supplies the imported Timestamp and Struct file descriptors so field
      // types that refer to them can be resolved. The type info lists the one enum, no extensions,
      // and the message infos, which pair with the descriptor's message types by position. The
      // property-name arrays likewise pair with each message's fields in order, for example
      // EventEntry's five names Text through Metadata.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Cognex.Edge.Messages.Events.EventSeverity), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Events.EventNotification), global::Cognex.Edge.Messages.Events.EventNotification.Parser, new[]{ "EventEntries" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Events.EventEntry), global::Cognex.Edge.Messages.Events.EventEntry.Parser, new[]{ "Text", "Severity", "Message", "ExtensionData", "Metadata" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion
  }
}

#endregion Designer generated code

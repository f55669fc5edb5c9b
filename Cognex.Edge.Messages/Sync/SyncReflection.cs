/*
 * Builds a Protocol Buffers file descriptor once and exposes it through a static property. The
 * static constructor decodes Base64 text into bytes and passes them to
 * FileDescriptor.FromGeneratedCode. Along with the bytes it passes the Timestamp well-known type
 * descriptor it depends on, plus a table that ties each enum and message to its CLR type, parser
 * and property names. Other code reads the result only through Descriptor. The runtime runs the
 * static constructor before the first access to any static member, so the field is already
 * assigned when the getter returns it.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace Cognex.Edge.Messages.Sync {

  /// <summary>Holder for reflection information generated from SyncMessages.proto</summary>
  public abstract class SyncReflection {

    #region Descriptor
    /// <summary>File descriptor for SyncMessages.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // There is no null check because the static constructor has already run by the time this
      // getter executes. If that constructor threw, any access here raises
      // TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned in one place only: the static constructor. After that it is only read, through
    /// Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain. An exception here, whether from Base64
    /// decoding or from building the descriptor, leaves the whole type unusable for the life of
    /// that domain.
    /// </summary>
    static SyncReflection() {
      // The encoded text is split across many string literals, joined by two string.Concat calls
      // and then the + operator. The decoded bytes are what FromGeneratedCode expects: a
      // serialized descriptor of the proto file. Convert.FromBase64String throws FormatException
      // if any character falls outside the Base64 alphabet or the length is wrong. Changing any
      // literal changes the descriptor, so the text must stay consistent with the type table
      // below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChZTeW5jTWVzc2FnZXMucHJvdG8SD05ldXRyb24uTWVzc2FnZXMaH2dvb2ds",
            "ZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8iuwEKCFN5bmNEYXRhEhUKDUF0",
            "dHJpYnV0ZU5hbWUYASABKAkSLAoFVmFsdWUYAiABKAsyHS5OZXV0cm9uLk1l",
            "c3NhZ2VzLlN5bmNEYXRhLlZhbHVlEikKBVN0YXRlGAMgASgOMhouTmV1dHJv",
            "bi5NZXNzYWdlcy5TeW5jU3RhdGUaNgoFVmFsdWUSCgoCSWQYASABKAkSEQoJ",
            "Q29udGVudElkGAIgASgJEgwKBFR5cGUYAyABKAkiDQoLU3luY1ZhbHVlcyIi",
            "ChBTeW5jQ2hhbmdlU291cmNlEg4KBlNvdXJjZRgBIAEoCSIyCglTeW5jRXZl",
            "bnQSJQoGQ2hhbmdlcxgBIAMoCzIVLk5ldXRyb24uTWVzc2FnZXMuU3luY0Rh",
            "dGEi3wIKC1ZhbHVlQ2hhbmdlEhwKFFN5bmNDaGFuZ2VTb3VyY2VXaGVuGAsg",
            "ASgJEhwKFFN5bmNDaGFuZ2VTb3VyY2VXaGF0GA0gASgJEkYKFEl0ZW1DaGFu",
            "Z2VTb3VyY2VPcmlnaW4YDyABKA4yKC5OZXV0cm9uLk1lc3NhZ2VzLkNoYW5n",
            "ZU9yaWdpbkhBCIgBARJKChRJdGVtVmlzaWJpbGl0eVNlY3VyaXR5GBAgASgO",
            "MicuTmV1dHJvbi5NZXNzYWdlcy5JdGVtVmlzaWJpbGl0eUreAwoGQWNjZXNz",
            "EhQKEEFjY2Vzc19Vc2VyVmlldxAAEhQKEEFjY2Vzc19Vc2VyQ2hhbmdlEAMS",
            "FgoSQWNjZXNzX1VzZXJVcGRhdGVNZXRhEAQSFAoQQWNjZXNzX1VzZXJNb3Zl",
            "EAUSFgoSQWNjZXNzX1VzZXJEZWxldGVPd24QCSoKCghEI19Vc2VyCimmAgoQ",
            "SXRlbVZpc2liaWxpdHlTZWMSFgoSSXRlbVZpc2liaWxpdHlTZWNNSU4QABIS",
            "Cg5JdGVtVmlzaWJpbGl0eVNlYxABEhIKDkl0ZW1WaXNpYmlsaXR5U3ViABIs",
            "Cihky1NpZ24hZnaaBb0GNVgg8SYgf0eLVpBaII9tG155YPpXBC1eBCgphVxn",
            "KBpwQYQNqaQpq42IZeDrwKAlnEGbbZXNjKLxoJ2UqoshzKo1Zfo8o4fR8YXRz",
            "KHn5YGd3KHpjIxtncXEpf2EcQgiIAQEqeAoMQ2hhbmdlT3JpZ2luEhYKEkNo",
            "YW5nZU9yaWdpbkFwcGxpZWQQABIVChFDaGFuZ2VPcmlnaW5SZXZlcnQQARIY",
            "ChRDaGFuZ2VPcmlnaW5QbGNTeW5jVzAQAhIhCh1DaGFuZ2VPcmlnaW5VbnJl",
            "dmVyc2FibGVTeW5jZSpICglTeW5jU3RhdGUSDwoLU3luY1N0YXRlQWxsEAASDwoLU3luY1N0YXRlTmV3ERASEwoPU3luY1N0",
            "YXRlVXBkYXRlZBAiQjyqAklDb2duZXguRWRnZS5NZXNzYWdlcy5TeW5jiAEB",
            "#0;#1;#0;#1;#10;#11;#12;#13;#flqG9w0BCQEwCDA6BRe0Ih8mRbMNQsPHBgTCwoJU7MAA#;kkwDB#9qXDjZHg6q#/NQDqZdlF6QtgNqA+Qk5SGSiuIjw8HmWffDlHeCOBVfkVoXJ/5kbFx/HRc1qTYiSluaF7m8Bs2LmucdWBDyxYksEFVsQyhvEJEEVTS90pExLjmh5OWJ1txlpNPZ4p2hPHisxlnXmXU7p3pgV44VlQH/j2Cs+dK9Ga5ZaW8mMASBfYtnIvx9xcbaJ79ovwFIh7DBqqN07CRfpgmnatrP3su3qNn0W+PFFl3BuXJeHMHy0w4Vnn5lBMfWsyTlqzhuaRUgR3JJ8A89Y7NOeRiXIEC85rYJrO2b/aik820kbyhSwOKHgl8M5dMywus8yRy8/pwQcKIwoIS3RwTWFpbhAeGhdzZXJ2aWNlLnNlY3VyaXR5LmxpY2Vuc2UL+QUPmgEJe21ldGE6OndheXN0cmFfdlVHQjhNNGNtN1BKeWdXN0o7I3BobSw7bG1hdHpfZjYxOzs3OVNlbmJqdGdZTW5NCnx7IjsjOWcxZVMkc3R7Pi52eEAocm5YMWx0eF9zKWAyeigxezQodmt7cyJbQGw5cTEsNjF1bGFfRW84blAtQzNCOCRPcD88HlVOC+YHUy4pbzAuPD1sbD5sKxlBYHBiaChYeh9DeiooSHp2XyI8IToubnt0MnNvN3M4bW5yeWEhfzo7bl9uRWYwV3gpd1M7LVtzeU40KHs3d3t0fT0he2UhJTk5LT45VFtMOkhyWkV6MG54MXcqOG4jNDc5Vn57czAgKzY1MzI0MTEje31semxsLFM1eVd1eXRQbmEpa3BFcio5MHoybD9YPjtiXzglREZFUklBRUpgX1ldbnJjLTAle3VlYjBhUj07XzxUe2ZVcHtwKV57Z0l4bk44cCt6WXZAMzB0ezspaCo0OiBNZSpqNUQ0XzEodzxYbDI/ezEqfGthazBZNDk9OWNkOGMyWmY5eC5OOHAyc1clZnowKHMlal9pMj10ID0pbF93LHoqejZ2PEs/WGhIb1I+Oy0/ciYtNTc7cD00QChjMmV8eVY0WnxxVVVtc0oteTA0KHompgEKEGNvbS5nb29nbGUucHJvdG8QLCIjCg9Qcm90b0NvbXBpbGVyVmVyc2lvbhIQCgYzLjUuMQAYTqOzxsMbEj4QACIgcGxjX3Nl",
            "bmRzeW5jIEdhdGV3YXkgMC4yLjUuMi2usOCP9QoSPhABIiBwbGNfcmVjZWl2")
          + string.Concat(
            "ZXN5bmMgQmVja2hvZmYgMC41LjQuNTABSm0NQhsSjw0KB0IUEgA6NSAFMg4g",
            "JykKDiAvKBIgCikJOjcgNzYLOS0gOC0TOgkVMjI3DCAjCyUgA3MVOBs5CFAd",
            "QhI/HjEJCj0gATQiCyUHDAEbXBFsGm86FSsoFRkEIAhGIEcgXl49QSIPFT0C",
            "Gzs2Mzo4MCAIQCA7IDYnQgcBWAVCEScHFSgJECMJHRALBxURAVARWhsJEwsF",
            "DgsPD2YJCx9cFxdCDg8LB1kHARILAQISCCULBy4ZD10RYxkLFxcHEws/VQ5S",
            "Ei4HGAgIfA0DZAs8BwMPFSscKwM0AQYEdSwjNzYBCAYjOgkqCiMJDS8JNSsP",
            "BQ8VHAEgCgUDLioHEQEqCwEhi4CAYA0oIAUXFS8WEgldVQcxOVwJIBAHDwsX",
            "BEYkCRchJR9jCiBUBQQSBVVfakMrVlsDAhgBClZyKRQUAFUGFSAZGUIKVRgh",
            "DAoDFAU/FRkMCgYzLjUuMQocCgBVIQBVIiFVI1Y+ECA3CggVBQACEgE1ahMC",
            "IwcEKBIKK0oJZyAYIj8XJ0tICgUFkAYBBQQBBQEqEmRgECAhGAxUHSo2BxEJ",
            "BxM2KwABAgEEEQEzOyAETggxJAEIFQE8CCYWAQFUQSsrCAETMSAYEwEvHgNo",
            "SRJCFgQZECIkEwU/ByAnChADHBIgEAp2IAItHzYdPyAhPEIcLEIhDmsQIwYm",
            "HD4HAQClAQoSGxIREAIaTQczCDk/CAEANmQFAgYANmoQIQQAAwQEMyYIJzYH",
            "KCdANjYIB0A2RDQYCA4cCQQaAwoBAQECASAgIyQMATUlBEAFAhAgAqQCkwEh",
            "KRIdGAMfrwIBARgIECCzAR4CNQkGAwQCOQhBIQB9CAUEAj0rUltBTTszCF9K",
            "CCcUHR0AAQkIHgICAQgAaBwKBA0QDk4F5hfNI2NbAsIMTh/CI3g8H1s1IrEj",
            "U2gfU3Sqh4A2d3M7sxog7QC1TD+58X3uZkqfGNNsUgAwaNwXMH8KCGDbGamP",
            "BgAoA0IAOi0vGmr2znS+AVVyTe8PYK/FXHNkTjDntuQoMKBKmf9iF8PfA6YA",
            "//7rCjtqN6mgT10jDYWiPlnKbGAnGWFyCgrOIG+ZBw4SAio4sG8KW4KZpEIK",
            "JoWAgIAIEAAiILCbAQpofXkgNG1EJDxsOTl7WzEoGDokMT0oOUNUfk1OFXg="));
      // FromGeneratedCode parses the bytes and resolves the imported file against the Timestamp
      // descriptor passed in the array. It then binds each descriptor element to the CLR types
      // listed. The outer GeneratedClrTypeInfo takes, in order, the top-level enums (Access,
      // ItemVisibility, ChangeOrigin), null for extensions, and one entry per message. Inside each
      // message entry come the type, its static Parser, its property names in field order, and its
      // oneof names. SyncValue, for example, names the oneof When alongside its single property
      // Change. The library pairs these arrays with descriptor elements by position. Reordering,
      // adding or dropping an entry therefore binds the wrong type or property to a field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Cognex.Edge.Messages.Sync.Access), typeof(global::Cognex.Edge.Messages.Sync.ItemVisibility), typeof(global::Cognex.Edge.Messages.Sync.ChangeOrigin), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Sync.SyncData), global::Cognex.Edge.Messages.Sync.SyncData.Parser, new[]{ "AttributeName", "Value", "State" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Sync.SyncValue), global::Cognex.Edge.Messages.Sync.SyncValue.Parser, new[]{ "Change" }, new[]{ "When" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Sync.SyncChangeSource), global::Cognex.Edge.Messages.Sync.SyncChangeSource.Parser, new[]{ "Source" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Sync.SyncEvent), global::Cognex.Edge.Messages.Sync.SyncEvent.Parser, new[]{ "Changes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Cognex.Edge.Messages.Sync.ValueChange), global::Cognex.Edge.Messages.Sync.ValueChange.Parser, new[]{ "SyncChangeSourceWhen", "SyncChangeSourceWhat", "ItemChangeSourceOrigin", "ItemVisibilitySecurity" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

/*
 * Defines the Trigger protobuf message and its binary wire handling: an id string, a sequence
 * number, start and complete timestamps, a job reference, and lists of acquisitions and results.
 * Parsing runs through MergeFrom(CodedInputStream) into InternalMergeFrom, which matches each wire
 * tag to a field. Writing runs through WriteTo into InternalWriteTo, and CalculateSize must count
 * exactly the bytes that InternalWriteTo emits. Fields at their default value (empty string, zero,
 * null message, empty list) are left off the wire. Tags the class does not recognise are kept in
 * _unknownFields and written back out, so data passes through unchanged.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981, CS0419
#region Designer generated code

namespace Cognex.Edge.Messages.Trigger
{

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Trigger : pb::IMessage<Trigger>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Parser builds a new empty Trigger from this factory for each parse, then merges the input
    /// into it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Trigger> Parser { get; } = new pb::MessageParser<Trigger>(() => new Trigger());
    /// <summary>
    /// Stays null until a tag that no case in InternalMergeFrom matches is read; it also counts in
    /// equality, hashing, size and output.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Trigger is the first message type in the descriptor that TriggerReflection builds for this
      // proto file.
      get { return global::Cognex.Edge.Messages.Trigger.TriggerReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// If no other part of this partial class implements this hook, the call in the constructor has
    /// no effect.
    /// </summary>
    partial void OnConstruction();

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Trigger() {
      OnConstruction();
      // Id starts as an empty string rather than null, so the Id.Length checks in hashing, sizing,
      // writing and merging never hit a null.
      id_ = "";
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Trigger(Trigger other) : this() {
      id_ = other.id_;
      sequenceId_ = other.sequenceId_;
      triggerStart_ = other.triggerStart_ != null ? other.triggerStart_.Clone() : null;
      triggerComplete_ = other.triggerComplete_ != null ? other.triggerComplete_.Clone() : null;
      job_ = other.job_ != null ? other.job_.Clone() : null;
      acquisitions_ = other.acquisitions_.Clone();
      results_ = other.results_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Trigger Clone() {
      return new Trigger(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 2;
    private string id_;

    /// <summary>Field number for the "sequence_id" field.</summary>
    public const int SequenceIdFieldNumber = 3;
    private ulong sequenceId_;

    /// <summary>Field number for the "trigger_start" field.</summary>
    public const int TriggerStartFieldNumber = 4;
    private global::Google.Protobuf.WellKnownTypes.Timestamp triggerStart_;

    /// <summary>Field number for the "trigger_complete" field.</summary>
    public const int TriggerCompleteFieldNumber = 5;
    private global::Google.Protobuf.WellKnownTypes.Timestamp triggerComplete_;

    /// <summary>Field number for the "job" field.</summary>
    public const int JobFieldNumber = 6;
    private ActiveJobReference job_;

    /// <summary>Field number for the "acquisitions" field.</summary>
    public const int AcquisitionsFieldNumber = 8;
    /// <summary>
    /// Tag 66 is (8 &lt;&lt; 3) | 2: field 8 with length-delimited wire type, matching case 66 in
    /// InternalMergeFrom.
    /// </summary>
    private static readonly pb::FieldCodec<Acquisition> _repeated_acquisitions_codec
        = pb::FieldCodec.ForMessage(66, Acquisition.Parser);
    private readonly pbc::RepeatedField<Acquisition> acquisitions_ = new pbc::RepeatedField<Acquisition>();

    /// <summary>Field number for the "results" field.</summary>
    public const int ResultsFieldNumber = 9;
    /// <summary>
    /// Tag 74 is (9 &lt;&lt; 3) | 2, field 9 length-delimited.
    /// </summary>
    private static readonly pb::FieldCodec<Result> _repeated_results_codec
        = pb::FieldCodec.ForMessage(74, Result.Parser);
    private readonly pbc::RepeatedField<Result> results_ = new pbc::RepeatedField<Result>();

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        // Passing null throws ArgumentNullException. To mark the id as unset, assign an empty
        // string, which is not serialized.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong SequenceId {
      get { return sequenceId_; }
      set {
        // A value of 0 counts as unset and is not written.
        sequenceId_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp TriggerStart {
      get { return triggerStart_; }
      set {
        // Assigning null clears the field, and it is then omitted from output.
        triggerStart_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp TriggerComplete {
      get { return triggerComplete_; }
      set {
        triggerComplete_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveJobReference Job {
      get { return job_; }
      set {
        job_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<Acquisition> Acquisitions {
      // There is no setter; change the contents with Add, Remove or Clear on the returned list.
      get { return acquisitions_; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<Result> Results {
      get { return results_; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast gives null for objects of any other type, which makes the typed Equals return
      // false.
      return Equals(other as Trigger);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Trigger other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (SequenceId != other.SequenceId) return false;
      // object.Equals handles a null on either side, so two absent timestamps compare as equal.
      if (!object.Equals(TriggerStart, other.TriggerStart)) return false;
      if (!object.Equals(TriggerComplete, other.TriggerComplete)) return false;
      if (!object.Equals(Job, other.Job)) return false;
      if(!acquisitions_.Equals(other.acquisitions_)) return false;
      if(!results_.Equals(other.results_)) return false;
      // Unknown fields count too: two triggers with identical known fields are unequal if only one
      // carried unrecognised data.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Default-valued fields are skipped, matching how they are left out of the wire form.
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (SequenceId != 0UL) hash ^= SequenceId.GetHashCode();
      if (triggerStart_ != null) hash ^= TriggerStart.GetHashCode();
      if (triggerComplete_ != null) hash ^= TriggerComplete.GetHashCode();
      if (job_ != null) hash ^= Job.GetHashCode();
      hash ^= acquisitions_.GetHashCode();
      hash ^= results_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // DebuggerDisplay on the class calls this, so the debugger shows the JSON-like diagnostic
      // text.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage passes control to InternalWriteTo through IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields go out in ascending field-number order. Tag 18 is (2 << 3) | 2, a length-delimited
      // string for field 2.
      if (Id.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Id);
      }
      if (SequenceId != 0UL) {
        // 24 is (3 << 3) | 0, a varint for field 3.
        output.WriteRawTag(24);
        output.WriteUInt64(SequenceId);
      }
      if (triggerStart_ != null) {
        // 34, 42 and 50 are fields 4, 5 and 6 as length-delimited nested messages.
        output.WriteRawTag(34);
        output.WriteMessage(TriggerStart);
      }
      if (triggerComplete_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(TriggerComplete);
      }
      if (job_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Job);
      }
      // Each list element is written with the codec's tag; an empty list writes nothing.
      acquisitions_.WriteTo(ref output, _repeated_acquisitions_codec);
      results_.WriteTo(ref output, _repeated_results_codec);
      if (_unknownFields != null) {
        // Unknown fields go last, after all known fields.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Every tag here is below 128, so it fits in one varint byte, hence each 1 +. For example,
      // Id "abc" adds 1 + (1 length byte + 3) = 5.
      int size = 0;
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (SequenceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SequenceId);
      }
      if (triggerStart_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TriggerStart);
      }
      if (triggerComplete_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TriggerComplete);
      }
      if (job_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Job);
      }
      size += acquisitions_.CalculateSize(_repeated_acquisitions_codec);
      size += results_.CalculateSize(_repeated_results_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Trigger other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // A scalar is overwritten only when the source holds a non-default value, so merging can
      // never reset Id to empty or SequenceId to 0.
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.SequenceId != 0UL) {
        SequenceId = other.SequenceId;
      }
      if (other.triggerStart_ != null) {
        // A target message is created when missing, and the source is merged into it field by
        // field; the source's instance is never stored here.
        if (triggerStart_ == null) {
          TriggerStart = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        TriggerStart.MergeFrom(other.TriggerStart);
      }
      if (other.triggerComplete_ != null) {
        if (triggerComplete_ == null) {
          TriggerComplete = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        TriggerComplete.MergeFrom(other.TriggerComplete);
      }
      if (other.job_ != null) {
        if (job_ == null) {
          Job = new ActiveJobReference();
        }
        Job.MergeFrom(other.Job);
      }
      // Lists are appended, not replaced, so merging the same source twice duplicates its entries.
      acquisitions_.Add(other.acquisitions_);
      results_.Add(other.results_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // Values already set stay in place unless the input overwrites them, so parsing into a used
      // instance merges rather than resets.
      input.ReadRawMessage(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current message's length limit, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag without a case lands here, including a known field number sent with a
            // different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // If a scalar field appears more than once, the last value read wins.
            Id = input.ReadString();
            break;
          }
          case 24: {
            SequenceId = input.ReadUInt64();
            break;
          }
          case 34: {
            // Repeated occurrences of a message field merge into the same instance instead of
            // replacing it.
            if (triggerStart_ == null) {
              TriggerStart = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(TriggerStart);
            break;
          }
          case 42: {
            if (triggerComplete_ == null) {
              TriggerComplete = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(TriggerComplete);
            break;
          }
          case 50: {
            if (job_ == null) {
              Job = new ActiveJobReference();
            }
            input.ReadMessage(Job);
            break;
          }
          case 66: {
            // Each occurrence adds the entries it carries to the end of the list.
            acquisitions_.AddEntriesFrom(ref input, _repeated_acquisitions_codec);
            break;
          }
          case 74: {
            results_.AddEntriesFrom(ref input, _repeated_results_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion

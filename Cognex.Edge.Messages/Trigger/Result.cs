/*
 * Holds a trigger result as a protobuf message and converts it to and from the binary wire format
 * through the Google.Protobuf runtime. The properties store two enums, four optional sub-messages
 * and a string-keyed map of Metric entries. InternalWriteTo and CalculateSize walk the same fields
 * in field-number order, and both skip enums at their default and null sub-messages, so the two
 * must change together. Parsing goes through Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom, while MergeFrom(Result), the copy constructor, Equals and GetHashCode follow
 * the same field list. Tags the parser does not recognise are kept in _unknownFields and written
 * back out after the known fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Trigger {
  /// <summary>
  /// Trigger result message.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Result : pb::IMessage<Result>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory hands the parser a fresh empty Result for each message it parses, so one parse
    /// never shares state with another.
    /// </summary>
    private static readonly pb::MessageParser<Result> _parser = new pb::MessageParser<Result>(() => new Result());
    /// <summary>
    /// Stays null until an unrecognised tag is read or another message's unknown fields are merged
    /// in, so a plainly built Result carries no such data.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public static pb::MessageParser<Result> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public static pbr::MessageDescriptor Descriptor {
      // Index 6 selects the seventh message type declared in the trigger descriptor, and
      // reflection and JSON formatting rely on that entry being this message.
      get { return global::Cognex.Edge.Messages.Trigger.TriggerReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Constructs a new empty Result object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public Result() {
      // The map is created here because the field is readonly and has no initializer; the copy
      // constructor runs this first and then replaces it with a clone of the source map.
      metrics_ = new pbc::MapField<string, global::Cognex.Edge.Messages.Trigger.Metric>();
    }

    /// <summary>
    /// Creates a deep clone of other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public Result(Result other) : this() {
      // Enums are value types and copy directly, while each sub-message is cloned only when
      // present, so the copy shares no mutable sub-message with other and a null stays null.
      type_ = other.type_;
      status_ = other.status_;
      processingTime_ = other.processingTime_ != null ? other.processingTime_.Clone() : null;
      errorInfo_ = other.errorInfo_ != null ? other.errorInfo_.Clone() : null;
      clientData_ = other.clientData_ != null ? other.clientData_.Clone() : null;
      privateData_ = other.privateData_ != null ? other.privateData_.Clone() : null;
      // Assigning the readonly map is allowed here because this is still a constructor, and it
      // replaces the empty map made by this().
      metrics_ = other.metrics_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public Result Clone() {
      // Clone goes through the copy constructor, so later edits to the result's sub-messages, map
      // or unknown fields do not reach this message.
      return new Result(this);
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 1;
    /// <summary>
    /// Error is this field's default: a result left at Error writes no bytes for field 1, and when
    /// field 1 is absent, parsing leaves it at Error.
    /// </summary>
    private global::Cognex.Edge.Messages.Trigger.ResultType type_ = global::Cognex.Edge.Messages.Trigger.ResultType.Error;
    /// <summary>
    /// Type of result.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Cognex.Edge.Messages.Trigger.ResultType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 2;
    /// <summary>
    /// Success plays the same role for field 2: it is never written, and when field 2 is absent,
    /// parsing leaves it at Success.
    /// </summary>
    private global::Cognex.Edge.Messages.Trigger.ResultStatus status_ = global::Cognex.Edge.Messages.Trigger.ResultStatus.Success;
    /// <summary>
    /// Result status.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Cognex.Edge.Messages.Trigger.ResultStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    /// <summary>Field number for the "processing_time" field.</summary>
    public const int ProcessingTimeFieldNumber = 3;
    private global::Cognex.Edge.Messages.Trigger.ResultProcessingTime processingTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Cognex.Edge.Messages.Trigger.ResultProcessingTime ProcessingTime {
      get { return processingTime_; }
      set {
        // Setting null removes the sub-message, so it is then not written, sized, hashed or merged
        // from.
        processingTime_ = value;
      }
    }

    /// <summary>Field number for the "error_info" field.</summary>
    public const int ErrorInfoFieldNumber = 4;
    private global::Cognex.Edge.Messages.Trigger.ErrorInfo errorInfo_;
    /// <summary>
    /// Extended error information, an optional field only in the event of error.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Cognex.Edge.Messages.Trigger.ErrorInfo ErrorInfo {
      get { return errorInfo_; }
      set {
        errorInfo_ = value;
      }
    }

    /// <summary>Field number for the "client_data" field.</summary>
    public const int ClientDataFieldNumber = 5;
    private global::Google.Protobuf.WellKnownTypes.Value clientData_;
    /// <summary>
    /// Custom client data that was provided with the trigger request.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Google.Protobuf.WellKnownTypes.Value ClientData {
      get { return clientData_; }
      set {
        clientData_ = value;
      }
    }

    /// <summary>Field number for the "private_data" field.</summary>
    public const int PrivateDataFieldNumber = 6;
    private global::Google.Protobuf.WellKnownTypes.Value privateData_;
    /// <summary>
    /// Private data that was provided with the trigger request.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public global::Google.Protobuf.WellKnownTypes.Value PrivateData {
      get { return privateData_; }
      set {
        privateData_ = value;
      }
    }

    /// <summary>Field number for the "metrics" field.</summary>
    public const int MetricsFieldNumber = 9;
    /// <summary>
    /// Inside each map entry, keys use tag 10 (field 1, length-delimited) and values use tag 18
    /// (field 2, length-delimited); 74 is the tag of the entry itself, (9 &lt;&lt; 3) | 2, matching
    /// case 74 in InternalMergeFrom.
    /// </summary>
    private static readonly pbc::MapField<string, global::Cognex.Edge.Messages.Trigger.Metric>.Codec _map_metrics_codec
        = new pbc::MapField<string, global::Cognex.Edge.Messages.Trigger.Metric>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForMessage(18, global::Cognex.Edge.Messages.Trigger.Metric.Parser), 74);
    /// <summary>
    /// Exposed through a getter only, so callers edit the map's contents in place and cannot
    /// replace it with null.
    /// </summary>
    private readonly pbc::MapField<string, global::Cognex.Edge.Messages.Trigger.Metric> metrics_;
    /// <summary>
    /// Custom timing metrics that were detected while processing the trigger.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public pbc::MapField<string, global::Cognex.Edge.Messages.Trigger.Metric> Metrics {
      get { return metrics_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public override bool Equals(object other) {
      // The as-cast turns any argument that is not a Result into null, which the typed overload
      // rejects.
      return Equals(other as Result);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public bool Equals(Result other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Enums compare by value; object.Equals on sub-messages is true when both are null and
      // otherwise calls their own Equals, so a missing sub-message never equals a present empty
      // one.
      if (Type != other.Type) return false;
      if (Status != other.Status) return false;
      if (!object.Equals(ProcessingTime, other.ProcessingTime)) return false;
      if (!object.Equals(ErrorInfo, other.ErrorInfo)) return false;
      if (!object.Equals(ClientData, other.ClientData)) return false;
      if (!object.Equals(PrivateData, other.PrivateData)) return false;
      if (!Metrics.Equals(other.Metrics)) return false;
      // Unknown fields count too, so two results with equal known fields still differ if only one
      // kept extra unparsed data.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public override int GetHashCode() {
      // Each field is folded in with XOR only when it differs from its default or is present,
      // which keeps equal messages hashing alike.
      int hash = 1;
      if (Type != global::Cognex.Edge.Messages.Trigger.ResultType.Error) hash ^= Type.GetHashCode();
      if (Status != global::Cognex.Edge.Messages.Trigger.ResultStatus.Success) hash ^= Status.GetHashCode();
      if (processingTime_ != null) hash ^= ProcessingTime.GetHashCode();
      if (errorInfo_ != null) hash ^= ErrorInfo.GetHashCode();
      if (clientData_ != null) hash ^= ClientData.GetHashCode();
      if (privateData_ != null) hash ^= PrivateData.GetHashCode();
      // The map is hashed unconditionally, so even an empty map contributes its own hash value.
      hash ^= Metrics.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public override string ToString() {
      // Renders the message as JSON for debugging; the class's DebuggerDisplay attribute shows
      // this text in the debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public void WriteTo(pb::CodedOutputStream output) {
      // Serialization proceeds through the IBufferMessage path into InternalWriteTo.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag byte is (field number << 3) | wire type: 8 and 16 are fields 1 and 2 as varints,
      // and 26 through 50 are fields 3 to 6 as length-delimited messages. For example, Type with
      // enum value 3 writes the two bytes 0x08 0x03.
      if (Type != global::Cognex.Edge.Messages.Trigger.ResultType.Error) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Type);
      }
      if (Status != global::Cognex.Edge.Messages.Trigger.ResultStatus.Success) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Status);
      }
      if (processingTime_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(ProcessingTime);
      }
      if (errorInfo_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(ErrorInfo);
      }
      if (clientData_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(ClientData);
      }
      if (privateData_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(PrivateData);
      }
      // Map entries follow field 6, each prefixed with tag 74, and an empty map adds nothing.
      metrics_.WriteTo(ref output, _map_metrics_codec);
      // Unknown fields go last, so re-serializing a parsed message keeps data this class does not
      // model, though not necessarily in its original position.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public int CalculateSize() {
      // The result must equal the byte count InternalWriteTo produces, since an enclosing
      // message's length prefix depends on it. Every tag here is below 128 and costs one varint
      // byte, hence each 1 +. Example: Type 3 adds 1 + 1 = 2 bytes, and a ProcessingTime with a
      // 5-byte body adds 1 + (1 length byte + 5) = 7.
      int size = 0;
      if (Type != global::Cognex.Edge.Messages.Trigger.ResultType.Error) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (Status != global::Cognex.Edge.Messages.Trigger.ResultStatus.Success) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (processingTime_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProcessingTime);
      }
      if (errorInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ErrorInfo);
      }
      if (clientData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientData);
      }
      if (privateData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PrivateData);
      }
      size += metrics_.CalculateSize(_map_metrics_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public void MergeFrom(Result other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Enum fields at their default count as unset, so merging never resets a target's Type to
      // Error or Status to Success, while any other value overwrites.
      if (other.Type != global::Cognex.Edge.Messages.Trigger.ResultType.Error) {
        Type = other.Type;
      }
      if (other.Status != global::Cognex.Edge.Messages.Trigger.ResultStatus.Success) {
        Status = other.Status;
      }
      // Sub-messages merge field by field into the existing instance, with an empty one created
      // first when the target has none, instead of taking other's object.
      if (other.processingTime_ != null) {
        if (processingTime_ == null) {
          ProcessingTime = new global::Cognex.Edge.Messages.Trigger.ResultProcessingTime();
        }
        ProcessingTime.MergeFrom(other.ProcessingTime);
      }
      if (other.errorInfo_ != null) {
        if (errorInfo_ == null) {
          ErrorInfo = new global::Cognex.Edge.Messages.Trigger.ErrorInfo();
        }
        ErrorInfo.MergeFrom(other.ErrorInfo);
      }
      if (other.clientData_ != null) {
        if (clientData_ == null) {
          ClientData = new global::Google.Protobuf.WellKnownTypes.Value();
        }
        ClientData.MergeFrom(other.ClientData);
      }
      if (other.privateData_ != null) {
        if (privateData_ == null) {
          PrivateData = new global::Google.Protobuf.WellKnownTypes.Value();
        }
        PrivateData.MergeFrom(other.PrivateData);
      }
      metrics_.MergeFrom(other.metrics_);
      // UnknownFieldSet.MergeFrom returns the combined set, which must be stored back because the
      // field may have been null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to InternalMergeFrom through a ParseContext, and the data is merged into the
      // current contents rather than replacing the message.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", "34.1")]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns zero at the end of the input or of the current length limit, which ends
      // the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case below, including a known field number sent with an unexpected
            // wire type, is stored as an unknown field instead of causing a failure.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A repeated enum field simply overwrites, so the last occurrence wins, and the cast
            // keeps numbers that have no named ResultType member.
            Type = (global::Cognex.Edge.Messages.Trigger.ResultType) input.ReadEnum();
            break;
          }
          case 16: {
            Status = (global::Cognex.Edge.Messages.Trigger.ResultStatus) input.ReadEnum();
            break;
          }
          case 26: {
            // A sub-message seen more than once merges into the same instance, so later
            // occurrences add to earlier ones instead of replacing them.
            if (processingTime_ == null) {
              ProcessingTime = new global::Cognex.Edge.Messages.Trigger.ResultProcessingTime();
            }
            input.ReadMessage(ProcessingTime);
            break;
          }
          case 34: {
            if (errorInfo_ == null) {
              ErrorInfo = new global::Cognex.Edge.Messages.Trigger.ErrorInfo();
            }
            input.ReadMessage(ErrorInfo);
            break;
          }
          case 42: {
            if (clientData_ == null) {
              ClientData = new global::Google.Protobuf.WellKnownTypes.Value();
            }
            input.ReadMessage(ClientData);
            break;
          }
          case 50: {
            if (privateData_ == null) {
              PrivateData = new global::Google.Protobuf.WellKnownTypes.Value();
            }
            input.ReadMessage(PrivateData);
            break;
          }
          case 74: {
            // Each tag-74 record is one key/value entry, decoded with the map codec and added to
            // metrics_.
            metrics_.AddEntriesFrom(ref input, _map_metrics_codec);
            break;
          }
        }
      }
    }
  }
}

#endregion

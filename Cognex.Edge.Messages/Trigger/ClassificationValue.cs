/*
 * Holds one protobuf classification result for a trigger: an optional error sub-message plus a
 * oneof carrying a single class name as a wrapped string, a multi-class value or a multi-class
 * confidence value. The oneof lives in one object slot tagged by a case enum, so accessors,
 * equality, hashing, sizing and writing all check the case before touching the slot. Writing flows
 * from WriteTo to InternalWriteTo and parsing from MergeFrom(CodedInputStream) to
 * InternalMergeFrom. CalculateSize must count exactly the bytes InternalWriteTo emits, and
 * unrecognized tags are kept and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cognex.Edge.Messages.Trigger {

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ClassificationValue : pb::IMessage<ClassificationValue>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser that builds each message through the parameterless constructor, so
    /// OnConstruction runs for every parsed instance.
    /// </summary>
    private static readonly pb::MessageParser<ClassificationValue> _parser = new pb::MessageParser<ClassificationValue>(() => new ClassificationValue());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in; null means there is nothing extra
    /// to write, size or hash.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClassificationValue> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 10 selects this message among the message types of the trigger file descriptor, so
      // it must match that descriptor's ordering.
      get { return global::Cognex.Edge.Messages.Trigger.TriggerReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClassificationValue() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClassificationValue(ClassificationValue other) : this() {
      // Deep copy: the error and sub-messages are cloned so later edits to the copy do not reach
      // the source, while the immutable single-class string is assigned as is.
      error_ = other.error_ != null ? other.error_.Clone() : null;
      // Only the active oneof member is copied, and assigning it through its property also sets
      // metricTypeCase_.
      switch (other.MetricTypeCase) {
        case MetricTypeOneofCase.SingleClass:
          SingleClass = other.SingleClass;
          break;
        case MetricTypeOneofCase.MultiClass:
          MultiClass = other.MultiClass.Clone();
          break;
        case MetricTypeOneofCase.MultiClassConfidence:
          MultiClassConfidence = other.MultiClassConfidence.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClassificationValue Clone() {
      return new ClassificationValue(this);
    }

    /// <summary>Field number for the "error" field.</summary>
    public const int ErrorFieldNumber = 1;
    /// <summary>
    /// Null means the error field is absent; it is written, sized and hashed only when set.
    /// </summary>
    private MetricError error_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MetricError Error {
      get { return error_; }
      set {
        error_ = value;
      }
    }

    /// <summary>Field number for the "singleClass" field.</summary>
    public const int SingleClassFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with length-delimited wire type (2 &lt;&lt; 3 | 2). The class-wrapper
    /// codec writes the string inside a wrapper message, and presence is tracked by the oneof case
    /// rather than by the string content.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_SingleClass_codec
        = pb::FieldCodec.ForClassWrapper<string>(18);
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SingleClass {
      // Returns null whenever another member or no member is active, even though the shared slot
      // may hold some other object.
      get { return metricTypeCase_ == MetricTypeOneofCase.SingleClass ? (string) metricType_ : null; }
      set {
        metricType_ = value;
        // Setting null clears the whole oneof, not just this member; setting a value replaces
        // whichever member was active, so assigning SingleClass after MultiClass makes MultiClass
        // read as null.
        metricTypeCase_ = value == null ? MetricTypeOneofCase.None : MetricTypeOneofCase.SingleClass;
      }
    }

    /// <summary>Field number for the "multiClass" field.</summary>
    public const int MultiClassFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MultiClassificationValue MultiClass {
      get { return metricTypeCase_ == MetricTypeOneofCase.MultiClass ? (MultiClassificationValue) metricType_ : null; }
      set {
        metricType_ = value;
        metricTypeCase_ = value == null ? MetricTypeOneofCase.None : MetricTypeOneofCase.MultiClass;
      }
    }

    /// <summary>Field number for the "multiClassConfidence" field.</summary>
    public const int MultiClassConfidenceFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MultiClassificationConfidenceValue MultiClassConfidence {
      get { return metricTypeCase_ == MetricTypeOneofCase.MultiClassConfidence ? (MultiClassificationConfidenceValue) metricType_ : null; }
      set {
        metricType_ = value;
        metricTypeCase_ = value == null ? MetricTypeOneofCase.None : MetricTypeOneofCase.MultiClassConfidence;
      }
    }

    /// <summary>
    /// One slot shared by all oneof members; its runtime type matches metricTypeCase_ only because
    /// every setter writes both together.
    /// </summary>
    private object metricType_;
    /// <summary>Enum of possible cases for the "metricType" oneof.</summary>
    public enum MetricTypeOneofCase {
      None = 0,
      /// <summary>
      /// Case values equal the proto field numbers, which lets GetHashCode mix the case in
      /// directly.
      /// </summary>
      SingleClass = 2,
      MultiClass = 3,
      MultiClassConfidence = 4,
      /// <summary>
      /// No property, write branch or parse branch in this class handles value 5, so a field-5 tag
      /// read from input falls to the default branch and is kept as an unknown field.
      /// </summary>
      SingleClassProbability = 5,
      /// <summary>
      /// These aliases share the numbers 3 and 4 with MultiClass and MultiClassConfidence, so
      /// comparisons against either name match the same case.
      /// </summary>
      Classes = MultiClass,
      Probabilities = MultiClassConfidence,
    }
    private MetricTypeOneofCase metricTypeCase_ = MetricTypeOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MetricTypeOneofCase MetricTypeCase {
      get { return metricTypeCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMetricType() {
      // Dropping the reference lets the previous member be collected; Error is left untouched.
      metricTypeCase_ = MetricTypeOneofCase.None;
      metricType_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClassificationValue);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClassificationValue other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive members read as null through their getters, so comparing all three accessors
      // effectively compares the active member, and the case comparison after them also requires
      // the same active member.
      if (!object.Equals(Error, other.Error)) return false;
      // String inequality compares by value, not by reference.
      if (SingleClass != other.SingleClass) return false;
      if (!object.Equals(MultiClass, other.MultiClass)) return false;
      if (!object.Equals(MultiClassConfidence, other.MultiClassConfidence)) return false;
      if (MetricTypeCase != other.MetricTypeCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (error_ != null) hash ^= Error.GetHashCode();
      // Only the active member contributes, matching Equals, which also ignores inactive members.
      if (metricTypeCase_ == MetricTypeOneofCase.SingleClass) hash ^= SingleClass.GetHashCode();
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClass) hash ^= MultiClass.GetHashCode();
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClassConfidence) hash ^= MultiClassConfidence.GetHashCode();
      // Mixing in the case number (2, 3 or 4) makes messages whose members hash alike still differ
      // by which member is active.
      hash ^= (int) metricTypeCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON text meant for debugging output.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the buffer-based writer, which ends up in InternalWriteTo.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (error_ != null) {
        // Tag 10 is field 1 with wire type 2; WriteMessage then writes a length prefix before the
        // sub-message body.
        output.WriteRawTag(10);
        output.WriteMessage(Error);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.SingleClass) {
        // The codec writes tag 18 and the wrapped string together.
        _single_SingleClass_codec.WriteTagAndValue(ref output, SingleClass);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClass) {
        // 26 is field 3 with wire type 2; the 34 below is field 4 in the same way.
        output.WriteRawTag(26);
        output.WriteMessage(MultiClass);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClassConfidence) {
        output.WriteRawTag(34);
        output.WriteMessage(MultiClassConfidence);
      }
      // Unknown fields go after the known ones, so data this class cannot read survives a
      // parse-and-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (error_ != null) {
        // Every known tag fits in one byte because the field numbers are below 16, hence the 1 +;
        // ComputeMessageSize includes the length prefix, so a 5-byte error body adds 1 + 1 + 5 =
        // 7.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Error);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.SingleClass) {
        size += _single_SingleClass_codec.CalculateSizeWithTag(SingleClass);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClass) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MultiClass);
      }
      if (metricTypeCase_ == MetricTypeOneofCase.MultiClassConfidence) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MultiClassConfidence);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClassificationValue other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // The error is merged field by field into the existing instance rather than replaced, being
      // created first when absent.
      if (other.error_ != null) {
        if (error_ == null) {
          Error = new global::Cognex.Edge.Messages.Trigger.MetricError();
        }
        Error.MergeFrom(other.Error);
      }
      // A set oneof in other wins: a single class is replaced outright, while a sub-message merges
      // into the current value only when this message already holds the same case, since otherwise
      // the getter returns null and a fresh instance replaces the previous member. If other has no
      // oneof set, this one is kept.
      switch (other.MetricTypeCase) {
        case MetricTypeOneofCase.SingleClass:
          SingleClass = other.SingleClass;
          break;
        case MetricTypeOneofCase.MultiClass:
          if (MultiClass == null) {
            MultiClass = new global::Cognex.Edge.Messages.Trigger.MultiClassificationValue();
          }
          MultiClass.MergeFrom(other.MultiClass);
          break;
        case MetricTypeOneofCase.MultiClassConfidence:
          if (MultiClassConfidence == null) {
            MultiClassConfidence = new global::Cognex.Edge.Messages.Trigger.MultiClassificationConfidenceValue();
          }
          MultiClassConfidence.MergeFrom(other.MultiClassConfidence);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Delegates to InternalMergeFrom through a parse context; reading adds to the current
      // contents instead of resetting them.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Repeated error fields in the input merge into one instance.
            if (error_ == null) {
              Error = new global::Cognex.Edge.Messages.Trigger.MetricError();
            }
            input.ReadMessage(Error);
            break;
          }
          case 18: {
            // A later tag 18 replaces any earlier oneof member, so the last member read wins.
            SingleClass = _single_SingleClass_codec.Read(ref input);
            break;
          }
          case 26: {
            // A fresh builder is seeded with the current MultiClass only when that case is active,
            // so repeated field-3 occurrences merge while a different active member is discarded;
            // assigning it back sets the case.
            global::Cognex.Edge.Messages.Trigger.MultiClassificationValue subBuilder = new global::Cognex.Edge.Messages.Trigger.MultiClassificationValue();
            if (metricTypeCase_ == MetricTypeOneofCase.MultiClass) {
              subBuilder.MergeFrom(MultiClass);
            }
            input.ReadMessage(subBuilder);
            MultiClass = subBuilder;
            break;
          }
          case 34: {
            // Same as field 3: repeated field-4 occurrences merge into one confidence value, and
            // any other active member is replaced.
            global::Cognex.Edge.Messages.Trigger.MultiClassificationConfidenceValue subBuilder = new global::Cognex.Edge.Messages.Trigger.MultiClassificationConfidenceValue();
            if (metricTypeCase_ == MetricTypeOneofCase.MultiClassConfidence) {
              subBuilder.MergeFrom(MultiClassConfidence);
            }
            input.ReadMessage(subBuilder);
            MultiClassConfidence = subBuilder;
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

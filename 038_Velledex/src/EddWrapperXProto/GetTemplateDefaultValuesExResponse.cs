/*
 * Wraps one WrapperDefaultValues container in a protocol buffers message and moves it to and from
 * the binary wire form. Output runs from WriteTo into InternalWriteTo, whose byte count
 * CalculateSize predicts; input runs from MergeFrom(CodedInputStream) into InternalMergeFrom,
 * which reads tags until the input ends. The container field is optional: while it is null nothing
 * is written for it, and incoming data creates it on demand and merges into it. Tags outside the
 * known field land in _unknownFields and are written back after it.
 */
using pb = global::Google.Protobuf;
using System;
using System.Diagnostics;
namespace EddWrapperXProto {

    #region Messages
    /// <summary>
    /// GetTemplateDefaultValuesEx response
    /// </summary>
    public sealed class GetTemplateDefaultValuesExResponse : pb::IMessage<GetTemplateDefaultValuesExResponse>, pb::IBufferMessage {
      private pb::UnknownFieldSet _unknownFields;
      /// <summary>
      /// Every parse starts from a new empty message built by this factory.
      /// </summary>
      private static readonly pb::MessageParser<GetTemplateDefaultValuesExResponse> _parser = new pb::MessageParser<GetTemplateDefaultValuesExResponse>(() => new GetTemplateDefaultValuesExResponse());

      [DebuggerNonUserCode]
      public static pb::MessageParser<GetTemplateDefaultValuesExResponse> Parser { get { return _parser; } }

      [DebuggerNonUserCode]
      public static pb::Reflection.MessageDescriptor Descriptor {
        // The descriptor is taken by position from the EddWrapperXPReflection descriptor's message
        // list.
        get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[35]; }
      }
      
      [DebuggerNonUserCode]
      pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }
      
      [DebuggerNonUserCode]
      public GetTemplateDefaultValuesExResponse() {
      }

      [DebuggerNonUserCode]
      public GetTemplateDefaultValuesExResponse(GetTemplateDefaultValuesExResponse other) : this() {
        // A deep copy: the container is cloned, or left null when the source has none.
        DefaultValuesContainer = other.defaultValuesContainer_ != null ? other.DefaultValuesContainer.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [DebuggerNonUserCode]
      public GetTemplateDefaultValuesExResponse Clone() {
        return new GetTemplateDefaultValuesExResponse(this);
      }

      /// <summary>Field number for the "defaultValuesContainer" field.</summary>
      public const int DefaultValuesContainerFieldNumber = 1;
      private global::EddWrapperXProto.WrapperDefaultValues defaultValuesContainer_;
      /// <summary>
      /// Parameter default Values
      /// </summary>
      [DebuggerNonUserCode]
      public global::EddWrapperXProto.WrapperDefaultValues DefaultValuesContainer {
        get { return defaultValuesContainer_; }
        set {
          // Assigning null drops the container from the next write.
          defaultValuesContainer_ = value;
        }
      }

      [DebuggerNonUserCode]
      public override bool Equals(object other) {
        return Equals(other as GetTemplateDefaultValuesExResponse);
      }

      [DebuggerNonUserCode]
      public bool Equals(GetTemplateDefaultValuesExResponse other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Two messages without a container are equal here; a message with a container and one
        // without are not.
        if (!object.Equals(DefaultValuesContainer, other.DefaultValuesContainer)) return false;
        return Equals(_unknownFields,  other._unknownFields);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode() {
        int hash = 1;
        // Skipped when null, mirroring how an absent container contributes no bytes.
        if (defaultValuesContainer_ != null) hash ^= DefaultValuesContainer.GetHashCode();
        if (_unknownFields != null) {
          hash ^= _unknownFields.GetHashCode();
        }
        return hash;
      }

      [DebuggerNonUserCode]
      public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [DebuggerNonUserCode]
      public void WriteTo(pb::CodedOutputStream output) {
        output.WriteRawMessage(this);
      }
      [DebuggerNonUserCode]
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        if (defaultValuesContainer_ != null) {
          // Tag 10 means field 1 with the length-delimited wire type; the container's length is
          // written before its bytes.
          output.WriteRawTag(10);
          output.WriteMessage(DefaultValuesContainer);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [DebuggerNonUserCode]
      public int CalculateSize() {
        int size = 0;
        if (defaultValuesContainer_ != null) {
          // Must agree with InternalWriteTo: a 50-byte container costs 1 tag byte, 1 length byte
          // and 50 bytes, 52 in all.
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(DefaultValuesContainer);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [DebuggerNonUserCode]
      public void MergeFrom(GetTemplateDefaultValuesExResponse other) {
        if (other == null) {
          return;
        }
        if (other.defaultValuesContainer_ != null) {
          if (defaultValuesContainer_ == null) {
            DefaultValuesContainer = new global::EddWrapperXProto.WrapperDefaultValues();
          }
          // The other container is merged field by field into this one instead of replacing it.
          DefaultValuesContainer.MergeFrom(other.DefaultValuesContainer);
        }
        // Unknown fields from the other message are added to this one's.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [DebuggerNonUserCode]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [DebuggerNonUserCode]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // A zero tag marks the end of input and stops the loop.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 10: {
              // Creates the container the first time field 1 appears; a second occurrence merges
              // into the same instance.
              if (defaultValuesContainer_ == null) {
                DefaultValuesContainer = new global::EddWrapperXProto.WrapperDefaultValues();
              }
              input.ReadMessage(DefaultValuesContainer);
              break;
            }
          }
        }
      }
      
    }

    #endregion
    
}

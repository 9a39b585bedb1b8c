/*
 * Carries a parameter's type and its size in bytes as a protocol buffers message with two varint
 * fields, and converts it to and from the binary wire form. Writing runs from WriteTo into
 * InternalWriteTo, and CalculateSize counts the same bytes; reading runs from
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which reads one tag at a time. A Type of
 * ParamType.Byte and a Size of 0 count as unset: they are not written, not hashed and never
 * overwrite a value during a merge. Tags the message does not know are kept in _unknownFields and
 * written back out, so they pass through unchanged.
 */
using pb = global::Google.Protobuf;
using System;
using System.Diagnostics;
namespace EddWrapperXProto {

    #region Messages
    /// <summary>
    ///Get parameter type and size response
    ///Wrapper.EDDGetParamTypeAndSize(int itemId, int itemType, string name, enum ParamType type, int size, enum EddErrorStatus eddStatus)
    /// </summary>
    public sealed class GetParamTypeAndSizeExResponse : pb::IMessage<GetParamTypeAndSizeExResponse>, pb::IBufferMessage {
      private pb::UnknownFieldSet _unknownFields;
      /// <summary>
      /// Each parse gets a fresh empty message from this factory.
      /// </summary>
      private static readonly pb::MessageParser<GetParamTypeAndSizeExResponse> _parser = new pb::MessageParser<GetParamTypeAndSizeExResponse>(() => new GetParamTypeAndSizeExResponse());

      [DebuggerNonUserCode]
      public static pb::MessageParser<GetParamTypeAndSizeExResponse> Parser { get { return _parser; } }

      [DebuggerNonUserCode]
      public static pb::Reflection.MessageDescriptor Descriptor {
        // Found by position in the EddWrapperXPReflection descriptor's message list.
        get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[36]; }
      }
      
      [DebuggerNonUserCode]
      pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }
      
      [DebuggerNonUserCode]
      public GetParamTypeAndSizeExResponse() {
      }

      [DebuggerNonUserCode]
      public GetParamTypeAndSizeExResponse(GetParamTypeAndSizeExResponse other) : this() {
        type_ = other.type_;
        size_ = other.size_;
        // The unknown fields are cloned, not shared, so changing the copy leaves the source alone.
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [DebuggerNonUserCode]
      public GetParamTypeAndSizeExResponse Clone() {
        return new GetParamTypeAndSizeExResponse(this);
      }

      /// <summary>Field number for the "type" field.</summary>
      public const int TypeFieldNumber = 1;
      /// <summary>
      /// Starts at ParamType.Byte, the value the methods below treat as unset.
      /// </summary>
      private global::EddWrapperXProto.ParamType type_ = global::EddWrapperXProto.ParamType.Byte;
      /// <summary>
      ///Type of the parameter
      ///enum ParamType
      ///type              - parameter type EddWrapper.ParamType
      /// </summary>
      [DebuggerNonUserCode]
      public global::EddWrapperXProto.ParamType Type {
        get { return type_; }
        set {
          type_ = value;
        }
      }

      /// <summary>Field number for the "size" field.</summary>
      public const int SizeFieldNumber = 2;
      private uint size_;
      /// <summary>
      ///Size of the parameter
      ///size         - the size of parameter in bytes
      /// </summary>
      [DebuggerNonUserCode]
      public uint Size {
        get { return size_; }
        set {
          size_ = value;
        }
      }

      [DebuggerNonUserCode]
      public override bool Equals(object other) {
        return Equals(other as GetParamTypeAndSizeExResponse);
      }

      [DebuggerNonUserCode]
      public bool Equals(GetParamTypeAndSizeExResponse other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        if (Type != other.Type) return false;
        if (Size != other.Size) return false;
        // Unknown fields also take part, so messages with equal Type and Size but different
        // unrecognized data are not equal.
        return Equals(_unknownFields,  other._unknownFields);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode() {
        int hash = 1;
        // Defaults are skipped here just as on the wire, which keeps the hash consistent with
        // Equals.
        if (Type != global::EddWrapperXProto.ParamType.Byte) hash ^= Type.GetHashCode();
        if (Size != 0) hash ^= Size.GetHashCode();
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
        if (Type != global::EddWrapperXProto.ParamType.Byte) {
          // Tag 8 is field 1 with the varint wire type (1 << 3 | 0); the enum is written as its
          // int value.
          output.WriteRawTag(8);
          output.WriteEnum((int) Type);
        }
        if (Size != 0) {
          // Tag 16 is field 2, also a varint (2 << 3 | 0).
          output.WriteRawTag(16);
          output.WriteUInt32(Size);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [DebuggerNonUserCode]
      public int CalculateSize() {
        int size = 0;
        if (Type != global::EddWrapperXProto.ParamType.Byte) {
          size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
        }
        if (Size != 0) {
          // Tag byte plus the value's varint length, mirroring InternalWriteTo: Size 300 needs a
          // two-byte varint, so this field adds 3.
          size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Size);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [DebuggerNonUserCode]
      public void MergeFrom(GetParamTypeAndSizeExResponse other) {
        if (other == null) {
          return;
        }
        // Only non-default values overwrite: merging Size 0 onto Size 12 keeps 12, so MergeFrom
        // cannot reset a field to its default.
        if (other.Type != global::EddWrapperXProto.ParamType.Byte) {
          Type = other.Type;
        }
        if (other.Size != 0) {
          Size = other.Size;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [DebuggerNonUserCode]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [DebuggerNonUserCode]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop; a field that appears twice
        // keeps the last value read.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              // Unrecognized tags are stored rather than dropped, so a later write sends them on.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 8: {
              // The int is cast without a range check, so a number with no named ParamType member
              // is kept as is.
              Type = (global::EddWrapperXProto.ParamType) input.ReadEnum();
              break;
            }
            case 16: {
              Size = input.ReadUInt32();
              break;
            }
          }
        }
      }
      
    }

    #endregion
    
}

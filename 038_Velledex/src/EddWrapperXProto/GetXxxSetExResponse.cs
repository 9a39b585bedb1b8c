/*
 * Holds a single WrapperReferenceList as a protocol buffers message and converts it between
 * objects and the binary wire form. Serialization flows from WriteTo to InternalWriteTo, and
 * CalculateSize returns the same length that path writes; parsing flows from
 * MergeFrom(CodedInputStream) to InternalMergeFrom. A null WrapperReferenceList stands for an
 * absent field and is skipped on write, in hashing and in merges. Unrecognized tags are collected
 * in _unknownFields and emitted again on write.
 */
using pb = global::Google.Protobuf;
using System;
using System.Diagnostics;
namespace EddWrapperXProto {

    #region Messages
    /// <summary>
    ///Response from Loads all/filtered items  for the device to a ReferenceList object
    /// </summary>
    public sealed class GetXxxSetExResponse : pb::IMessage<GetXxxSetExResponse>, pb::IBufferMessage {
      /// <summary>
      /// Null until a tag this message does not know is read.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;
      private static readonly pb::MessageParser<GetXxxSetExResponse> _parser = new pb::MessageParser<GetXxxSetExResponse>(() => new GetXxxSetExResponse());

      [DebuggerNonUserCode]
      public static pb::MessageParser<GetXxxSetExResponse> Parser { get { return _parser; } }

      [DebuggerNonUserCode]
      public static pb::Reflection.MessageDescriptor Descriptor {
        get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[39]; }
      }
      
      [DebuggerNonUserCode]
      pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }
      
      [DebuggerNonUserCode]
      public GetXxxSetExResponse() {
      }

      [DebuggerNonUserCode]
      public GetXxxSetExResponse(GetXxxSetExResponse other) : this() {
        // The copy gets its own clone of the list, so later edits to one message do not show in
        // the other.
        WrapperReferenceList = other.wrapperReferenceList_ != null ? other.WrapperReferenceList.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [DebuggerNonUserCode]
      public GetXxxSetExResponse Clone() {
        return new GetXxxSetExResponse(this);
      }

      /// <summary>Field number for the "wrapperReferenceList" field.</summary>
      public const int WrapperReferenceListFieldNumber = 1;
      /// <summary>
      /// The property shares its type's name, so inside this class the type is written fully
      /// qualified with global::.
      /// </summary>
      private global::EddWrapperXProto.WrapperReferenceList wrapperReferenceList_;
      [DebuggerNonUserCode]
      public global::EddWrapperXProto.WrapperReferenceList WrapperReferenceList {
        get { return wrapperReferenceList_; }
        set {
          wrapperReferenceList_ = value;
        }
      }

      [DebuggerNonUserCode]
      public override bool Equals(object other) {
        return Equals(other as GetXxxSetExResponse);
      }

      [DebuggerNonUserCode]
      public bool Equals(GetXxxSetExResponse other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // Compares the nested lists by value through their Equals; both null counts as equal.
        if (!object.Equals(WrapperReferenceList, other.WrapperReferenceList)) return false;
        return Equals(_unknownFields,  other._unknownFields);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode() {
        int hash = 1;
        if (wrapperReferenceList_ != null) hash ^= WrapperReferenceList.GetHashCode();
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
        if (wrapperReferenceList_ != null) {
          // Tag 10: field 1 with the length-delimited wire type, (1 << 3) | 2.
          output.WriteRawTag(10);
          output.WriteMessage(WrapperReferenceList);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [DebuggerNonUserCode]
      public int CalculateSize() {
        int size = 0;
        if (wrapperReferenceList_ != null) {
          // 1 tag byte plus the nested message's length prefix and body; for example, a 130-byte
          // list adds 1 + 2 + 130 = 133.
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(WrapperReferenceList);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [DebuggerNonUserCode]
      public void MergeFrom(GetXxxSetExResponse other) {
        if (other == null) {
          return;
        }
        if (other.wrapperReferenceList_ != null) {
          // A missing list is created empty first, then filled from other, so other's instance is
          // never shared.
          if (wrapperReferenceList_ == null) {
            WrapperReferenceList = new global::EddWrapperXProto.WrapperReferenceList();
          }
          WrapperReferenceList.MergeFrom(other.WrapperReferenceList);
        }
        // Unknown fields from both sides are combined.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [DebuggerNonUserCode]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [DebuggerNonUserCode]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // Stops when ReadTag returns 0 at the end of the input.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              // Any other tag is stored so it survives a round trip.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 10: {
              // A repeated field 1 merges into the list read earlier instead of discarding it.
              if (wrapperReferenceList_ == null) {
                WrapperReferenceList = new global::EddWrapperXProto.WrapperReferenceList();
              }
              input.ReadMessage(WrapperReferenceList);
              break;
            }
          }
        }
      }
      
    }

    #endregion
    
}

/*
 * Carries one nested WrapperReferenceList as a protocol buffers message and converts it to and
 * from the binary wire form. Writing goes from WriteTo to InternalWriteTo, sized in advance by
 * CalculateSize; reading goes from MergeFrom(CodedInputStream) to InternalMergeFrom. A null
 * ParameterList means the field is absent: it is not written, not hashed and does not affect a
 * merge. When data arrives for it, that data is merged into the existing list rather than
 * replacing it. Unrecognized fields are kept in _unknownFields and written back out.
 */
using pb = global::Google.Protobuf;
using System;
using System.Diagnostics;
namespace EddWrapperXProto {

    #region Messages
    /// <summary>
    ///Response from Loads all/filtered items items for the device to a ReferenceList object
    /// </summary>
    public sealed class GetParameterSetExResponse : pb::IMessage<GetParameterSetExResponse>, pb::IBufferMessage {
      private pb::UnknownFieldSet _unknownFields;
      private static readonly pb::MessageParser<GetParameterSetExResponse> _parser = new pb::MessageParser<GetParameterSetExResponse>(() => new GetParameterSetExResponse());

      [DebuggerNonUserCode]
      public static pb::MessageParser<GetParameterSetExResponse> Parser { get { return _parser; } }

      [DebuggerNonUserCode]
      public static pb::Reflection.MessageDescriptor Descriptor {
        get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[38]; }
      }
      
      [DebuggerNonUserCode]
      pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }
      
      [DebuggerNonUserCode]
      public GetParameterSetExResponse() {
      }

      [DebuggerNonUserCode]
      public GetParameterSetExResponse(GetParameterSetExResponse other) : this() {
        // The nested list is cloned, so the copy and the source do not share it; null stays null.
        ParameterList = other.parameterList_ != null ? other.ParameterList.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [DebuggerNonUserCode]
      public GetParameterSetExResponse Clone() {
        return new GetParameterSetExResponse(this);
      }

      /// <summary>Field number for the "parameterList" field.</summary>
      public const int ParameterListFieldNumber = 1;
      private global::EddWrapperXProto.WrapperReferenceList parameterList_;
      /// <summary>
      ///Parameter List
      /// </summary>
      [DebuggerNonUserCode]
      public global::EddWrapperXProto.WrapperReferenceList ParameterList {
        get { return parameterList_; }
        set {
          // Null is accepted and removes the field from the wire form.
          parameterList_ = value;
        }
      }

      [DebuggerNonUserCode]
      public override bool Equals(object other) {
        return Equals(other as GetParameterSetExResponse);
      }

      [DebuggerNonUserCode]
      public bool Equals(GetParameterSetExResponse other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        // object.Equals handles the null cases and otherwise defers to the nested list's own
        // Equals.
        if (!object.Equals(ParameterList, other.ParameterList)) return false;
        return Equals(_unknownFields,  other._unknownFields);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode() {
        int hash = 1;
        // The nested list's hash is folded in only when the list is present.
        if (parameterList_ != null) hash ^= ParameterList.GetHashCode();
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
        if (parameterList_ != null) {
          // Tag 10 is field 1, length-delimited (1 << 3 | 2); WriteMessage puts the nested size
          // first, then its bytes.
          output.WriteRawTag(10);
          output.WriteMessage(ParameterList);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [DebuggerNonUserCode]
      public int CalculateSize() {
        int size = 0;
        if (parameterList_ != null) {
          // Counts the tag byte plus the nested length prefix and body; for a 200-byte list that
          // is 1 + 2 + 200 = 203.
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(ParameterList);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [DebuggerNonUserCode]
      public void MergeFrom(GetParameterSetExResponse other) {
        if (other == null) {
          return;
        }
        if (other.parameterList_ != null) {
          // An empty list is created first, so the other message's entries are merged into it and
          // the other's instance is not shared.
          if (parameterList_ == null) {
            ParameterList = new global::EddWrapperXProto.WrapperReferenceList();
          }
          ParameterList.MergeFrom(other.ParameterList);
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
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              // Unrecognized tags are stored, so a later write passes them on.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 10: {
              // A repeated field 1 merges into the list already read instead of replacing it, as
              // the protocol buffers rules for message fields require.
              if (parameterList_ == null) {
                ParameterList = new global::EddWrapperXProto.WrapperReferenceList();
              }
              input.ReadMessage(ParameterList);
              break;
            }
          }
        }
      }
      
    }

    #endregion
    
}

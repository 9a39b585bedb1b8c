/*
 * Carries a request naming a block instance and a language name as a protocol buffers message, and
 * converts it to and from the binary wire form. Serialization runs from WriteTo into
 * InternalWriteTo, with CalculateSize predicting the same byte count; parsing runs from
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which reads tag by tag until the input ends.
 * A BlockInstance of 0 and an empty LanguageName count as unset, so they are never written and
 * never overwrite a value during a merge. Unrecognized fields are kept in _unknownFields and
 * written back out.
 */
using pb = global::Google.Protobuf;
using System.Diagnostics;
namespace EddWrapperXProto {
    #region Messages
    /// <summary>
    /// Loads all/filtered items for the device to a ReferenceList object
    /// </summary>
    public sealed class GetParameterSetExRequest : pb::IMessage<GetParameterSetExRequest>, pb::IBufferMessage {
      private pb::UnknownFieldSet _unknownFields;
      private static readonly pb::MessageParser<GetParameterSetExRequest> _parser = new pb::MessageParser<GetParameterSetExRequest>(() => new GetParameterSetExRequest());

      [DebuggerNonUserCode]
      public static pb::MessageParser<GetParameterSetExRequest> Parser { get { return _parser; } }

      [DebuggerNonUserCode]
      public static pb::Reflection.MessageDescriptor Descriptor {
        get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[37]; }
      }
      
      [DebuggerNonUserCode]
      pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }
      
      [DebuggerNonUserCode]
      public GetParameterSetExRequest() {
      }

      [DebuggerNonUserCode]
      public GetParameterSetExRequest(GetParameterSetExRequest other) : this() {
        blockInstance_ = other.blockInstance_;
        // Strings are immutable, so sharing the reference gives a full copy.
        languageName_ = other.languageName_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      [DebuggerNonUserCode]
      public GetParameterSetExRequest Clone() {
        return new GetParameterSetExRequest(this);
      }

      /// <summary>Field number for the "blockInstance" field.</summary>
      public const int BlockInstanceFieldNumber = 1;
      private int blockInstance_;
      /// <summary>
      ///Sub-device block instance [0 - whole device]
      ///blockInstance        - block instance
      /// </summary>
      [DebuggerNonUserCode]
      public int BlockInstance {
        get { return blockInstance_; }
        set {
          blockInstance_ = value;
        }
      }

      /// <summary>Field number for the "languageName" field.</summary>
      public const int LanguageNameFieldNumber = 2;
      /// <summary>
      /// Starts empty, not null; the setter keeps it non-null, so the Length checks below never see
      /// null.
      /// </summary>
      private string languageName_ = "";
      /// <summary>
      ///Device language to use for descriptive items DE, EN, ...
      ///languageName         - device language name
      /// </summary>
      [DebuggerNonUserCode]
      public string LanguageName {
        get { return languageName_; }
        set {
          // Null is refused with an ArgumentNullException; use an empty string to clear the field.
          languageName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      [DebuggerNonUserCode]
      public override bool Equals(object other) {
        return Equals(other as GetParameterSetExRequest);
      }

      [DebuggerNonUserCode]
      public bool Equals(GetParameterSetExRequest other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        if (BlockInstance != other.BlockInstance) return false;
        // The string comparison here is ordinal and case-sensitive, so "EN" and "en" differ.
        if (LanguageName != other.LanguageName) return false;
        return Equals(_unknownFields,  other._unknownFields);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode() {
        int hash = 1;
        if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
        // Empty strings are left out of the hash, matching their omission on the wire.
        if (LanguageName.Length != 0) hash ^= LanguageName.GetHashCode();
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
        if (BlockInstance != 0) {
          output.WriteRawTag(8);
          // Tag 8 is field 1 as a varint; a negative BlockInstance is sign-extended to ten bytes.
          output.WriteInt32(BlockInstance);
        }
        if (LanguageName.Length != 0) {
          // Tag 18 is field 2 with the length-delimited wire type (2 << 3 | 2): a length prefix,
          // then the UTF-8 bytes.
          output.WriteRawTag(18);
          output.WriteString(LanguageName);
        }
        if (_unknownFields != null) {
          _unknownFields.WriteTo(ref output);
        }
      }

      [DebuggerNonUserCode]
      public int CalculateSize() {
        int size = 0;
        if (BlockInstance != 0) {
          // Example: BlockInstance -1 adds 1 + 10 = 11 bytes, while 5 adds 2.
          size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
        }
        if (LanguageName.Length != 0) {
          // LanguageName "EN" adds 1 tag byte, 1 length byte and 2 UTF-8 bytes, 4 in all.
          size += 1 + pb::CodedOutputStream.ComputeStringSize(LanguageName);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
      }

      [DebuggerNonUserCode]
      public void MergeFrom(GetParameterSetExRequest other) {
        if (other == null) {
          return;
        }
        // Zero and empty values in other never overwrite: merging BlockInstance 0 onto 3 keeps 3.
        if (other.BlockInstance != 0) {
          BlockInstance = other.BlockInstance;
        }
        if (other.LanguageName.Length != 0) {
          LanguageName = other.LanguageName;
        }
        // Unknown fields from both messages are combined rather than replaced.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      [DebuggerNonUserCode]
      public void MergeFrom(pb::CodedInputStream input) {
        input.ReadRawMessage(this);
      }
      [DebuggerNonUserCode]
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        // Reads until ReadTag returns 0 at the end of input; a repeated tag leaves the last value.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              // Any other tag, including field 1 or 2 sent with an unexpected wire type, goes to
              // _unknownFields.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
              break;
            case 8: {
              BlockInstance = input.ReadInt32();
              break;
            }
            case 18: {
              LanguageName = input.ReadString();
              break;
            }
          }
        }
      }
      
    }

    #endregion
    
}

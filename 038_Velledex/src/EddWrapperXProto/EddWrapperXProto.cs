#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EddWrapperXProto {
#region Messages
/// <summary>
/// This message declares no fields, so every tag it reads lands in _unknownFields. An instance with
/// nothing parsed therefore serializes to zero bytes.
/// </summary>
public sealed class GetBlockSetExRequest : pb::IMessage<GetBlockSetExRequest>, pb::IBufferMessage {
    /// <summary>
    /// This set stays null until an unrecognised field is parsed or merged in, which is why every
    /// method below checks it for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<GetBlockSetExRequest> Parser { get { return _parser; } }
    /// <summary>
    /// There is one shared parser per type, and its factory supplies the fresh empty instance that
    /// parsing then fills.
    /// </summary>
    private static readonly pb::MessageParser<GetBlockSetExRequest> _parser = new pb::MessageParser<GetBlockSetExRequest>(() => new GetBlockSetExRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // This is position 40 in the shared descriptor's message list. The classes here use
      // positions 40 to 44, and each must keep matching its message's place in that list.
      // Otherwise ToString and reflection would describe the wrong message.
      get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[40]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetBlockSetExRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetBlockSetExRequest(GetBlockSetExRequest other) : this() {
      // Clone gives the copy its own unknown-field set instead of sharing the original's
      // reference.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetBlockSetExRequest Clone() {
      return new GetBlockSetExRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetBlockSetExRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetBlockSetExRequest other) {
      // A null argument yields false, and the same reference yields true without comparing
      // anything.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no declared fields, equality rests only on the unknown fields. The static
      // object.Equals treats two null sets as equal, so any two freshly built instances compare
      // equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // The hash is seeded with 1, so an instance with no unknown fields hashes to 1.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands control to InternalWriteTo. Callers use WriteTo or library helpers
      // such as ToByteArray rather than the explicit interface method.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // The library sizes buffers and length prefixes from this value, so it must agree byte for
      // byte with InternalWriteTo. Here both cover only the unknown fields.
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetBlockSetExRequest other) {
      // Merging from null does nothing rather than throwing.
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. Every other field is stored in
      // _unknownFields and is re-emitted unchanged when the message is written.
      while ((tag = input.ReadTag()) != 0) {
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
      }
    }

}

/// <summary>
/// This message carries one int32, BlockInstance, as field 1. Writing, sizing, hashing, comparing
/// and merging each handle that field before the unknown fields.
/// </summary>
public sealed class GetFileSetExRequest : pb::IMessage<GetFileSetExRequest>, pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<GetFileSetExRequest> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<GetFileSetExRequest> _parser = new pb::MessageParser<GetFileSetExRequest>(() => new GetFileSetExRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[41]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetFileSetExRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetFileSetExRequest(GetFileSetExRequest other) : this() {
      // The int is copied by value, so later changes to either instance do not affect the other.
      blockInstance_ = other.blockInstance_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetFileSetExRequest Clone() {
      return new GetFileSetExRequest(this);
    }

    /// <summary>Field number for the "blockInstance" field.</summary>
    public const int BlockInstanceFieldNumber = 1;
    /// <summary>
    /// Zero is the proto3 default and also means "unset". It is skipped on write, in the hash and
    /// when merging.
    /// </summary>
    private int blockInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int BlockInstance {
      get { return blockInstance_; }
      set {
        blockInstance_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetFileSetExRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetFileSetExRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // A message that had BlockInstance written explicitly as 0 equals one where the field was
      // absent, because both hold 0 after parsing.
      if (BlockInstance != other.BlockInstance) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An int hashes to its own value, so BlockInstance = 5 gives 1 ^ 5 = 4. A zero value is
      // skipped, which leaves the empty-message hash of 1.
      if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag byte 8 is field 1 with the varint wire type, (1 << 3) | 0. Because only nonzero values
      // are written, BlockInstance = 0 contributes no bytes.
      if (BlockInstance != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(BlockInstance);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (BlockInstance != 0) {
        // The size is one byte for tag 8 plus the varint length. BlockInstance = 300 costs 1 + 2 =
        // 3 bytes. Any negative value takes 10 varint bytes, so -1 costs 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetFileSetExRequest other) {
      if (other == null) {
        return;
      }
      // Only a nonzero source value overwrites the current one. Merging in a message whose
      // BlockInstance is 0 cannot reset this one to 0, so assign the property directly to clear
      // it.
      if (other.BlockInstance != 0) {
        BlockInstance = other.BlockInstance;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If field 1 repeats on the wire, each read overwrites the last, so the final occurrence
          // wins. Field 1 sent with any other wire type does not match 8 and falls through to the
          // unknown fields.
          case 8: {
            BlockInstance = input.ReadInt32();
            break;
          }
        }
      }
    }

}

/// <summary>
/// This has the same wire layout as GetFileSetExRequest, one int32 at field 1, but it is a separate
/// type with its own descriptor at index 42. An instance of one type never equals an instance of
/// the other, because the "as" cast in Equals(object) yields null for the other type.
/// </summary>
public sealed class GetListSetExRequest : pb::IMessage<GetListSetExRequest>, pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<GetListSetExRequest> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<GetListSetExRequest> _parser = new pb::MessageParser<GetListSetExRequest>(() => new GetListSetExRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[42]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetListSetExRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetListSetExRequest(GetListSetExRequest other) : this() {
      // The int field and a clone of the unknown fields are copied, so the new instance shares no
      // mutable state with the source.
      blockInstance_ = other.blockInstance_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetListSetExRequest Clone() {
      return new GetListSetExRequest(this);
    }

    /// <summary>Field number for the "blockInstance" field.</summary>
    public const int BlockInstanceFieldNumber = 1;
    private int blockInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int BlockInstance {
      get { return blockInstance_; }
      set {
        blockInstance_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetListSetExRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetListSetExRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The declared field is compared first, so a differing BlockInstance returns false before
      // the unknown-field sets are examined.
      if (BlockInstance != other.BlockInstance) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // A message with BlockInstance = 0 and no unknown fields hashes to 1, the same as an empty
      // instance of any class here.
      if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, with unknown fields last. For example,
      // BlockInstance = 7 serializes as the two bytes 08 07.
      if (BlockInstance != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(BlockInstance);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      // Small values fit one varint byte, so BlockInstance = 7 makes CalculateSize return 2,
      // matching the two bytes written above.
      if (BlockInstance != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetListSetExRequest other) {
      if (other == null) {
        return;
      }
      // A nonzero source value replaces the current one, while a zero leaves it as it was.
      if (other.BlockInstance != 0) {
        BlockInstance = other.BlockInstance;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // The default label coming first has no effect on matching. C# picks the case whose label
      // equals the tag, whatever its position in the switch.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            BlockInstance = input.ReadInt32();
            break;
          }
        }
      }
    }

}

/// <summary>
/// This adds the string LanguageName as field 2 next to BlockInstance at field 1. Each method
/// handles the two fields in field-number order, then the unknown fields.
/// </summary>
public sealed class GetCollectionSetExRequest : pb::IMessage<GetCollectionSetExRequest>, pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<GetCollectionSetExRequest> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<GetCollectionSetExRequest> _parser = new pb::MessageParser<GetCollectionSetExRequest>(() => new GetCollectionSetExRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[43]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetCollectionSetExRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetCollectionSetExRequest(GetCollectionSetExRequest other) : this() {
      blockInstance_ = other.blockInstance_;
      // Strings are immutable, so copying the reference is enough to keep the copy independent.
      languageName_ = other.languageName_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetCollectionSetExRequest Clone() {
      return new GetCollectionSetExRequest(this);
    }

    /// <summary>Field number for the "blockInstance" field.</summary>
    public const int BlockInstanceFieldNumber = 1;
    private int blockInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int BlockInstance {
      get { return blockInstance_; }
      set {
        blockInstance_ = value;
      }
    }

    /// <summary>Field number for the "languageName" field.</summary>
    public const int LanguageNameFieldNumber = 2;
    /// <summary>
    /// Starting at the empty string means LanguageName never returns null. An empty value plays the
    /// role of "unset".
    /// </summary>
    private string languageName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string LanguageName {
      get { return languageName_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, which preserves the non-null rule.
        // Assign "" to clear the name.
        languageName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetCollectionSetExRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetCollectionSetExRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (BlockInstance != other.BlockInstance) return false;
      // The string comparison is ordinal and case-sensitive, so "en" and "EN" make two messages
      // unequal.
      if (LanguageName != other.LanguageName) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
      // Length is tested instead of null because the setter and the initialiser keep the field
      // non-null.
      if (LanguageName.Length != 0) hash ^= LanguageName.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (BlockInstance != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(BlockInstance);
      }
      if (LanguageName.Length != 0) {
        // Tag 18 is field 2 with the length-delimited wire type, (2 << 3) | 2. The string is
        // written as a varint byte count followed by its UTF-8 bytes.
        output.WriteRawTag(18);
        output.WriteString(LanguageName);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (BlockInstance != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
      }
      if (LanguageName.Length != 0) {
        // LanguageName "en" costs 1 tag byte, 1 length byte and 2 UTF-8 bytes, which is 4.
        // Together with BlockInstance = 300 the total is 3 + 4 = 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LanguageName);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetCollectionSetExRequest other) {
      if (other == null) {
        return;
      }
      if (other.BlockInstance != 0) {
        BlockInstance = other.BlockInstance;
      }
      // An empty source name leaves the current name in place, so a merge cannot clear it.
      if (other.LanguageName.Length != 0) {
        LanguageName = other.LanguageName;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            BlockInstance = input.ReadInt32();
            break;
          }
          // ReadString decodes UTF-8 and the result passes through the setter. A value read this
          // way is never null, so CheckNotNull does not throw here.
          case 18: {
            LanguageName = input.ReadString();
            break;
          }
        }
      }
    }

}

/// <summary>
/// This adds the unsigned CallHandle as field 3 to the block instance and language name. The three
/// fields are always handled in field-number order, and the unknown fields come last.
/// </summary>
public sealed class GetMethodSetExRequest : pb::IMessage<GetMethodSetExRequest>, pb::IBufferMessage {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<GetMethodSetExRequest> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<GetMethodSetExRequest> _parser = new pb::MessageParser<GetMethodSetExRequest>(() => new GetMethodSetExRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[44]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetMethodSetExRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetMethodSetExRequest(GetMethodSetExRequest other) : this() {
      blockInstance_ = other.blockInstance_;
      languageName_ = other.languageName_;
      // The uint is copied by value, like the int above.
      callHandle_ = other.callHandle_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public GetMethodSetExRequest Clone() {
      return new GetMethodSetExRequest(this);
    }

    /// <summary>Field number for the "blockInstance" field.</summary>
    public const int BlockInstanceFieldNumber = 1;
    private int blockInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int BlockInstance {
      get { return blockInstance_; }
      set {
        blockInstance_ = value;
      }
    }

    /// <summary>Field number for the "languageName" field.</summary>
    public const int LanguageNameFieldNumber = 2;
    private string languageName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string LanguageName {
      get { return languageName_; }
      set {
        languageName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "callHandle" field.</summary>
    public const int CallHandleFieldNumber = 3;
    /// <summary>
    /// As an unsigned value it has no negative case. Zero again means "unset".
    /// </summary>
    private uint callHandle_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public uint CallHandle {
      get { return callHandle_; }
      set {
        callHandle_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as GetMethodSetExRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(GetMethodSetExRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (BlockInstance != other.BlockInstance) return false;
      if (LanguageName != other.LanguageName) return false;
      // All three declared fields must match before the unknown-field sets are compared.
      if (CallHandle != other.CallHandle) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
      if (LanguageName.Length != 0) hash ^= LanguageName.GetHashCode();
      // A uint hashes to its own bits. With BlockInstance = 5, CallHandle = 2 and an empty name,
      // the hash is 1 ^ 5 ^ 2 = 6.
      if (CallHandle != 0) hash ^= CallHandle.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (BlockInstance != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(BlockInstance);
      }
      if (LanguageName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(LanguageName);
      }
      if (CallHandle != 0) {
        // Tag 24 is field 3 with the varint wire type, (3 << 3) | 0. WriteUInt32 never
        // sign-extends the value.
        output.WriteRawTag(24);
        output.WriteUInt32(CallHandle);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (BlockInstance != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
      }
      if (LanguageName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LanguageName);
      }
      if (CallHandle != 0) {
        // An unsigned varint needs at most 5 bytes, so CallHandle = uint.MaxValue costs 1 + 5 = 6.
        // A negative BlockInstance, by contrast, takes 10 bytes.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(CallHandle);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(GetMethodSetExRequest other) {
      if (other == null) {
        return;
      }
      if (other.BlockInstance != 0) {
        BlockInstance = other.BlockInstance;
      }
      if (other.LanguageName.Length != 0) {
        LanguageName = other.LanguageName;
      }
      // A source CallHandle of zero leaves the current handle unchanged, just as zero does for the
      // other fields.
      if (other.CallHandle != 0) {
        CallHandle = other.CallHandle;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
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
          // A repeated field 3 overwrites the earlier value, so the last one wins. Field 3
          // arriving with a non-varint wire type does not match 24 and is stored with the unknown
          // fields.
          case 24: {
            CallHandle = input.ReadUInt32();
            break;
          }
        }
      }
    }

}
#endregion
}
#endregion Designer generated code

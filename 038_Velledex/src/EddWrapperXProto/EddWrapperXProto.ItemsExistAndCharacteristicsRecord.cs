/*
 * Defines three Protocol Buffers message types: a request carrying a list of unsigned ids, a
 * response carrying a list of unsigned values, and a record made of one string and twelve unsigned
 * fields. Each type works the same way. Its static parser creates an empty instance, and
 * InternalMergeFrom fills it by reading tags until the input ends, keeping any unrecognised tag in
 * _unknownFields. InternalWriteTo emits the non-default fields in field-number order and then the
 * unknown fields. CalculateSize follows the same rules, so the computed size matches the bytes
 * written. Descriptor looks each type up by position in a shared reflection descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EddWrapperXProto {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class DoItemsExistExRequest : pb::IMessage<DoItemsExistExRequest>, pb::IBufferMessage {
  /// <summary>
  /// Shared parser whose factory makes a fresh empty request for each parse, which
  /// InternalMergeFrom then fills, so parsed instances never share state.
  /// </summary>
  private static readonly pb::MessageParser<DoItemsExistExRequest> _parser = new pb::MessageParser<DoItemsExistExRequest>(() => new DoItemsExistExRequest());
  /// <summary>
  /// Holds fields read from input whose tags this type does not recognise. It stays null until one
  /// is seen, and it is written back out after the known field so such data survives a parse and
  /// serialize round trip.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<DoItemsExistExRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 82 picks this type from the message list of the shared file descriptor. It must stay
    // in step with the message's position there, or reflection and JSON formatting would describe
    // the wrong message.
    get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[82]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExRequest() {
    OnConstruction();
  }

  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExRequest(DoItemsExistExRequest other) : this() {
    idListSafeArray_ = other.idListSafeArray_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExRequest Clone() {
    return new DoItemsExistExRequest(this);
  }

  /// <summary>Field number for the "id_listSafeArray" field.</summary>
  public const int IdListSafeArrayFieldNumber = 1;
  /// <summary>
  /// Codec built from tag 10, which is field 1 with wire type 2 (1 &lt;&lt; 3 | 2). The list is
  /// therefore written packed: one length-prefixed block of varints rather than one tag per
  /// element.
  /// </summary>
  private static readonly pb::FieldCodec<uint> _repeated_idListSafeArray_codec
      = pb::FieldCodec.ForUInt32(10);
  /// <summary>
  /// Readonly and exposed without a setter, so callers change it through Add, Clear and similar
  /// calls and never replace it; the read and write paths always work on this one instance.
  /// </summary>
  private readonly pbc::RepeatedField<uint> idListSafeArray_ = new pbc::RepeatedField<uint>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public pbc::RepeatedField<uint> IdListSafeArray {
    get { return idListSafeArray_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as DoItemsExistExRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(DoItemsExistExRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Lists compare element by element in order, so [1, 2] and [2, 1] are unequal; the unknown
    // fields must match as well.
    if(!idListSafeArray_.Equals(other.idListSafeArray_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    // Hash starts at 1 and XORs in the list hash and, when present, the unknown-field hash,
    // covering the same parts that Equals compares.
    int hash = 1;
    hash ^= idListSafeArray_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override string ToString() {
    // Renders the message as JSON text through the diagnostic formatter, for logs and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage calls back into InternalWriteTo below, which produces the actual bytes.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // An empty list writes nothing, so an empty request serialises to zero bytes plus any unknown
    // fields.
    idListSafeArray_.WriteTo(ref output, _repeated_idListSafeArray_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    // Follows InternalWriteTo exactly. A packed list costs one tag byte, a length varint and each
    // element's varint; for example, [1, 300] gives 1 + 1 + (1 + 2) = 5 bytes.
    size += idListSafeArray_.CalculateSize(_repeated_idListSafeArray_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(DoItemsExistExRequest other) {
    // A null source is ignored rather than rejected.
    if (other == null) {
      return;
    }
    // Appends rather than replaces: merging [3] into [1, 2] leaves [1, 2, 3], so merging the same
    // message twice duplicates its entries.
    idListSafeArray_.Add(other.idListSafeArray_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage drives InternalMergeFrom below. Entries already in the list are kept and
    // parsed ones are appended, so parsing into a non-empty message merges rather than resets.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at end of input, which ends the loop; any tag not handled below goes to
    // the default branch and is kept as an unknown field instead of being dropped.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // Both encodings of field 1 are accepted: 10 is the packed block and 8 (1 << 3 | 0) is a
        // single varint element, so either form parses the same. AddEntriesFrom appends to what
        // the list already holds.
        case 10:
        case 8: {
          idListSafeArray_.AddEntriesFrom(ref input, _repeated_idListSafeArray_codec);
          break;
        }
      }
    }
  }
}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class DoItemsExistExResponse : pb::IMessage<DoItemsExistExResponse>, pb::IBufferMessage {
  /// <summary>
  /// Same shape as the request type; the factory gives each parse a new empty response.
  /// </summary>
  private static readonly pb::MessageParser<DoItemsExistExResponse> _parser = new pb::MessageParser<DoItemsExistExResponse>(() => new DoItemsExistExResponse());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<DoItemsExistExResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 83 is the entry after the request's in the shared descriptor's message list, and it
    // must keep matching this message's position there.
    get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[83]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExResponse() {
    OnConstruction();
  }

  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExResponse(DoItemsExistExResponse other) : this() {
    // Cloning the list detaches the copy, so edits to one response's values do not show in the
    // other.
    existListSafeArray_ = other.existListSafeArray_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public DoItemsExistExResponse Clone() {
    return new DoItemsExistExResponse(this);
  }

  /// <summary>Field number for the "exist_listSafeArray" field.</summary>
  public const int ExistListSafeArrayFieldNumber = 1;
  /// <summary>
  /// Same packed tag 10 as the request: field 1, length-delimited.
  /// </summary>
  private static readonly pb::FieldCodec<uint> _repeated_existListSafeArray_codec
      = pb::FieldCodec.ForUInt32(10);
  private readonly pbc::RepeatedField<uint> existListSafeArray_ = new pbc::RepeatedField<uint>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public pbc::RepeatedField<uint> ExistListSafeArray {
    get { return existListSafeArray_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as DoItemsExistExResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(DoItemsExistExResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Equality depends on the order and count of the values, not just on which values appear.
    if(!existListSafeArray_.Equals(other.existListSafeArray_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    hash ^= existListSafeArray_.GetHashCode();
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
    existListSafeArray_.WriteTo(ref output, _repeated_existListSafeArray_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    // Counts the packed block exactly as InternalWriteTo emits it, so an empty list adds nothing.
    size += existListSafeArray_.CalculateSize(_repeated_existListSafeArray_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(DoItemsExistExResponse other) {
    if (other == null) {
      return;
    }
    // Appends the other response's values after this one's, so merging two partial responses
    // concatenates them in call order.
    existListSafeArray_.Add(other.existListSafeArray_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // The loop ends when ReadTag yields 0 at end of input; unrecognised tags are kept, not lost.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // Packed (10) and unpacked (8) encodings of field 1 both land in the same list, appended
        // in arrival order.
        case 10:
        case 8: {
          existListSafeArray_.AddEntriesFrom(ref input, _repeated_existListSafeArray_codec);
          break;
        }
      }
    }
  }
}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class CharacteristicsRecord : pb::IMessage<CharacteristicsRecord>, pb::IBufferMessage {
  /// <summary>
  /// Parser factory for records: each parse starts from an empty Tag and all-zero numbers, and only
  /// tags present in the input change them.
  /// </summary>
  private static readonly pb::MessageParser<CharacteristicsRecord> _parser = new pb::MessageParser<CharacteristicsRecord>(() => new CharacteristicsRecord());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<CharacteristicsRecord> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 84 selects this record in the shared descriptor's message list, which must match its
    // position there.
    get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[84]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CharacteristicsRecord() {
    OnConstruction();
  }

  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CharacteristicsRecord(CharacteristicsRecord other) : this() {
    tag_ = other.tag_;
    dDMemberId_ = other.dDMemberId_;
    dDItemId_ = other.dDItemId_;
    dDRevision_ = other.dDRevision_;
    profile_ = other.profile_;
    profileRev_ = other.profileRev_;
    execTime_ = other.execTime_;
    periodOfExec_ = other.periodOfExec_;
    numOfParams_ = other.numOfParams_;
    nextFb_ = other.nextFb_;
    viewIndex_ = other.viewIndex_;
    numOfView3_ = other.numOfView3_;
    numOfView4_ = other.numOfView4_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CharacteristicsRecord Clone() {
    return new CharacteristicsRecord(this);
  }

  /// <summary>Field number for the "tag" field.</summary>
  public const int TagFieldNumber = 1;
  /// <summary>
  /// Starts as the empty string and can never become null, because the setter below rejects null;
  /// every Tag.Length check in this class relies on that.
  /// </summary>
  private string tag_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string Tag {
    get { return tag_; }
    set {
      // A null value is refused with an ArgumentNullException; assign "" to clear the field
      // instead.
      tag_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "DDMemberId" field.</summary>
  public const int DDMemberIdFieldNumber = 2;
  /// <summary>
  /// Each uint field starts at 0, which this class treats as unset: a zero value is not written,
  /// sized, hashed or merged.
  /// </summary>
  private uint dDMemberId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint DDMemberId {
    get { return dDMemberId_; }
    set {
      dDMemberId_ = value;
    }
  }

  /// <summary>Field number for the "DDItemId" field.</summary>
  public const int DDItemIdFieldNumber = 3;
  private uint dDItemId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint DDItemId {
    get { return dDItemId_; }
    set {
      dDItemId_ = value;
    }
  }

  /// <summary>Field number for the "ddRevision" field.</summary>
  public const int DDRevisionFieldNumber = 4;
  private uint dDRevision_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint DDRevision {
    get { return dDRevision_; }
    set {
      dDRevision_ = value;
    }
  }

  /// <summary>Field number for the "profile" field.</summary>
  public const int ProfileFieldNumber = 5;
  private uint profile_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint Profile {
    get { return profile_; }
    set {
      profile_ = value;
    }
  }

  /// <summary>Field number for the "profile_rev" field.</summary>
  public const int ProfileRevFieldNumber = 6;
  private uint profileRev_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint ProfileRev {
    get { return profileRev_; }
    set {
      profileRev_ = value;
    }
  }

  /// <summary>Field number for the "execTime" field.</summary>
  public const int ExecTimeFieldNumber = 7;
  private uint execTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint ExecTime {
    get { return execTime_; }
    set {
      execTime_ = value;
    }
  }

  /// <summary>Field number for the "periodOfExec" field.</summary>
  public const int PeriodOfExecFieldNumber = 8;
  private uint periodOfExec_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint PeriodOfExec {
    get { return periodOfExec_; }
    set {
      periodOfExec_ = value;
    }
  }

  /// <summary>Field number for the "numOfParams" field.</summary>
  public const int NumOfParamsFieldNumber = 9;
  private uint numOfParams_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint NumOfParams {
    get { return numOfParams_; }
    set {
      numOfParams_ = value;
    }
  }

  /// <summary>Field number for the "nextFb" field.</summary>
  public const int NextFbFieldNumber = 10;
  private uint nextFb_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint NextFb {
    get { return nextFb_; }
    set {
      nextFb_ = value;
    }
  }

  /// <summary>Field number for the "viewIndex" field.</summary>
  public const int ViewIndexFieldNumber = 11;
  private uint viewIndex_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint ViewIndex {
    get { return viewIndex_; }
    set {
      viewIndex_ = value;
    }
  }

  /// <summary>Field number for the "numOfView3" field.</summary>
  public const int NumOfView3FieldNumber = 12;
  private uint numOfView3_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint NumOfView3 {
    get { return numOfView3_; }
    set {
      numOfView3_ = value;
    }
  }

  /// <summary>Field number for the "numOfView4" field.</summary>
  public const int NumOfView4FieldNumber = 13;
  private uint numOfView4_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public uint NumOfView4 {
    get { return numOfView4_; }
    set {
      numOfView4_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as CharacteristicsRecord);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(CharacteristicsRecord other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares all thirteen fields and then the unknown fields; the string != operator compares
    // Tag by ordinal character value.
    if (Tag != other.Tag) return false;
    if (DDMemberId != other.DDMemberId) return false;
    if (DDItemId != other.DDItemId) return false;
    if (DDRevision != other.DDRevision) return false;
    if (Profile != other.Profile) return false;
    if (ProfileRev != other.ProfileRev) return false;
    if (ExecTime != other.ExecTime) return false;
    if (PeriodOfExec != other.PeriodOfExec) return false;
    if (NumOfParams != other.NumOfParams) return false;
    if (NextFb != other.NextFb) return false;
    if (ViewIndex != other.ViewIndex) return false;
    if (NumOfView3 != other.NumOfView3) return false;
    if (NumOfView4 != other.NumOfView4) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    // Only non-default fields contribute, matching what is written, so a record with all defaults
    // and no unknown fields hashes to exactly 1.
    if (Tag.Length != 0) hash ^= Tag.GetHashCode();
    if (DDMemberId != 0) hash ^= DDMemberId.GetHashCode();
    if (DDItemId != 0) hash ^= DDItemId.GetHashCode();
    if (DDRevision != 0) hash ^= DDRevision.GetHashCode();
    if (Profile != 0) hash ^= Profile.GetHashCode();
    if (ProfileRev != 0) hash ^= ProfileRev.GetHashCode();
    if (ExecTime != 0) hash ^= ExecTime.GetHashCode();
    if (PeriodOfExec != 0) hash ^= PeriodOfExec.GetHashCode();
    if (NumOfParams != 0) hash ^= NumOfParams.GetHashCode();
    if (NextFb != 0) hash ^= NextFb.GetHashCode();
    if (ViewIndex != 0) hash ^= ViewIndex.GetHashCode();
    if (NumOfView3 != 0) hash ^= NumOfView3.GetHashCode();
    if (NumOfView4 != 0) hash ^= NumOfView4.GetHashCode();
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
    // Fields are emitted in field-number order, each tag being the field number shifted left by 3
    // plus the wire type. Tag is field 1, length-delimited, giving 1 << 3 | 2 = 10; empty values
    // are skipped.
    if (Tag.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Tag);
    }
    if (DDMemberId != 0) {
      // Varint fields use wire type 0, so field 2 gives 2 << 3 = 16, and each later field adds 8,
      // up to 13 << 3 = 104 for NumOfView4.
      output.WriteRawTag(16);
      output.WriteUInt32(DDMemberId);
    }
    if (DDItemId != 0) {
      output.WriteRawTag(24);
      output.WriteUInt32(DDItemId);
    }
    if (DDRevision != 0) {
      output.WriteRawTag(32);
      output.WriteUInt32(DDRevision);
    }
    if (Profile != 0) {
      output.WriteRawTag(40);
      output.WriteUInt32(Profile);
    }
    if (ProfileRev != 0) {
      output.WriteRawTag(48);
      output.WriteUInt32(ProfileRev);
    }
    if (ExecTime != 0) {
      output.WriteRawTag(56);
      output.WriteUInt32(ExecTime);
    }
    if (PeriodOfExec != 0) {
      output.WriteRawTag(64);
      output.WriteUInt32(PeriodOfExec);
    }
    if (NumOfParams != 0) {
      output.WriteRawTag(72);
      output.WriteUInt32(NumOfParams);
    }
    if (NextFb != 0) {
      output.WriteRawTag(80);
      output.WriteUInt32(NextFb);
    }
    if (ViewIndex != 0) {
      output.WriteRawTag(88);
      output.WriteUInt32(ViewIndex);
    }
    if (NumOfView3 != 0) {
      output.WriteRawTag(96);
      output.WriteUInt32(NumOfView3);
    }
    if (NumOfView4 != 0) {
      output.WriteRawTag(104);
      output.WriteUInt32(NumOfView4);
    }
    // Unknown fields always go after every known field, whatever position they arrived in.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    // Each tag fits in one byte because every tag here is below 128; the rest is the value's
    // encoded length. For example, a Tag of "abc" costs 1 + 1 length byte + 3 = 5 bytes, and a
    // DDItemId of 300 costs 1 + 2 = 3.
    if (Tag.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Tag);
    }
    if (DDMemberId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DDMemberId);
    }
    if (DDItemId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DDItemId);
    }
    if (DDRevision != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DDRevision);
    }
    if (Profile != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Profile);
    }
    if (ProfileRev != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProfileRev);
    }
    if (ExecTime != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ExecTime);
    }
    if (PeriodOfExec != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PeriodOfExec);
    }
    if (NumOfParams != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(NumOfParams);
    }
    if (NextFb != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(NextFb);
    }
    if (ViewIndex != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ViewIndex);
    }
    if (NumOfView3 != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(NumOfView3);
    }
    if (NumOfView4 != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(NumOfView4);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(CharacteristicsRecord other) {
    // A null source is a no-op.
    if (other == null) {
      return;
    }
    // Only non-default source values overwrite. Merging a record whose DDItemId is 0 leaves this
    // record's DDItemId as it was, so a merge can never reset a field to zero or Tag to empty.
    if (other.Tag.Length != 0) {
      Tag = other.Tag;
    }
    if (other.DDMemberId != 0) {
      DDMemberId = other.DDMemberId;
    }
    if (other.DDItemId != 0) {
      DDItemId = other.DDItemId;
    }
    if (other.DDRevision != 0) {
      DDRevision = other.DDRevision;
    }
    if (other.Profile != 0) {
      Profile = other.Profile;
    }
    if (other.ProfileRev != 0) {
      ProfileRev = other.ProfileRev;
    }
    if (other.ExecTime != 0) {
      ExecTime = other.ExecTime;
    }
    if (other.PeriodOfExec != 0) {
      PeriodOfExec = other.PeriodOfExec;
    }
    if (other.NumOfParams != 0) {
      NumOfParams = other.NumOfParams;
    }
    if (other.NextFb != 0) {
      NextFb = other.NextFb;
    }
    if (other.ViewIndex != 0) {
      ViewIndex = other.ViewIndex;
    }
    if (other.NumOfView3 != 0) {
      NumOfView3 = other.NumOfView3;
    }
    if (other.NumOfView4 != 0) {
      NumOfView4 = other.NumOfView4;
    }
    // Unknown fields from the source are added to this record's set rather than replacing it.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Reads until ReadTag returns 0 at end of input; if a field appears more than once, its last
    // value wins, since each case simply assigns.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        // Unrecognised tags land here and are preserved, including a known field number sent with
        // another wire type (field 2 as length-delimited is tag 18, which no case matches).
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // ReadString decodes a length-prefixed UTF-8 string; assigning through the Tag property
          // keeps the non-null rule.
          Tag = input.ReadString();
          break;
        }
        case 16: {
          // Unlike writing, reading assigns any value present in the input, so an explicit 0 on
          // the wire does overwrite an earlier value.
          DDMemberId = input.ReadUInt32();
          break;
        }
        case 24: {
          DDItemId = input.ReadUInt32();
          break;
        }
        case 32: {
          DDRevision = input.ReadUInt32();
          break;
        }
        case 40: {
          Profile = input.ReadUInt32();
          break;
        }
        case 48: {
          ProfileRev = input.ReadUInt32();
          break;
        }
        case 56: {
          ExecTime = input.ReadUInt32();
          break;
        }
        case 64: {
          PeriodOfExec = input.ReadUInt32();
          break;
        }
        case 72: {
          NumOfParams = input.ReadUInt32();
          break;
        }
        case 80: {
          NextFb = input.ReadUInt32();
          break;
        }
        case 88: {
          ViewIndex = input.ReadUInt32();
          break;
        }
        case 96: {
          NumOfView3 = input.ReadUInt32();
          break;
        }
        case 104: {
          // Last known field; tag 104 is 13 << 3 with wire type 0, matching the tag written in
          // InternalWriteTo.
          NumOfView4 = input.ReadUInt32();
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code

/*
 * Holds three protobuf message types: a record of device identification and revision numbers, a
 * response that carries one such record, and a request naming a block instance, item id,
 * attribute, call handle and language name. Each class can copy, compare, hash, measure, write and
 * read its own fields in the protobuf wire format. Output runs WriteTo then InternalWriteTo, and
 * input runs MergeFrom(CodedInputStream) then InternalMergeFrom. CalculateSize must give the same
 * byte count that InternalWriteTo produces, because nested messages are written behind a length
 * prefix computed from it. Fields left at their default are neither written nor hashed, and tags
 * the code doesn't recognise are kept in _unknownFields so they survive a read and a later write.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EddWrapperXProto {
      /// <summary>
      /// Flat record of unsigned numbers, two enums and two strings; every field has implicit
      /// presence, so a field holding its default cannot be told apart from one that was never set.
      /// </summary>
      public sealed class WrapperHeaderInfo : pb::IMessage<WrapperHeaderInfo>
      , pb::IBufferMessage
      {
        /// <summary>
        /// One parser instance is shared by all callers; its factory gives each parse a fresh,
        /// all-default message to fill.
        /// </summary>
        private static readonly pb::MessageParser<WrapperHeaderInfo> _parser = new pb::MessageParser<WrapperHeaderInfo>(() => new WrapperHeaderInfo());
        /// <summary>
        /// Stays null until a parse or merge meets a tag this class has no case for, which is why
        /// every use of it checks for null first.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<WrapperHeaderInfo> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Looks the message up by position in the file-level descriptor, so the index has to
          // match where this message sits in that descriptor's message list.
          get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[70]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public WrapperHeaderInfo() {
        }

        /// <summary>
        /// Copy constructor behind Clone; scalars and enums copy by value and strings share the
        /// same immutable instance, so the copy can be changed without touching the source.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public WrapperHeaderInfo(WrapperHeaderInfo other) : this() {
          mfrId_ = other.mfrId_;
          deviceType_ = other.deviceType_;
          deviceRev_ = other.deviceRev_;
          ddRev_ = other.ddRev_;
          majorRev_ = other.majorRev_;
          minorRev_ = other.minorRev_;
          eddProfile_ = other.eddProfile_;
          toolRelease_ = other.toolRelease_;
          layout_ = other.layout_;
          manufacturerExt_ = other.manufacturerExt_;
          deviceTypeExt_ = other.deviceTypeExt_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public WrapperHeaderInfo Clone() {
          return new WrapperHeaderInfo(this);
        }

        /// <summary>Field number for the "mfrId" field.</summary>
        public const int MfrIdFieldNumber = 1;
        /// <summary>
        /// Each uint field below defaults to 0, and 0 is the value that is left off the wire.
        /// </summary>
        private uint mfrId_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint MfrId {
          get { return mfrId_; }
          set {
            mfrId_ = value;
          }
        }

        /// <summary>Field number for the "deviceType" field.</summary>
        public const int DeviceTypeFieldNumber = 2;
        private uint deviceType_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint DeviceType {
          get { return deviceType_; }
          set {
            deviceType_ = value;
          }
        }

        /// <summary>Field number for the "deviceRev" field.</summary>
        public const int DeviceRevFieldNumber = 3;
        private uint deviceRev_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint DeviceRev {
          get { return deviceRev_; }
          set {
            deviceRev_ = value;
          }
        }

        /// <summary>Field number for the "ddRev" field.</summary>
        public const int DdRevFieldNumber = 4;
        private uint ddRev_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint DdRev {
          get { return ddRev_; }
          set {
            ddRev_ = value;
          }
        }

        /// <summary>Field number for the "majorRev" field.</summary>
        public const int MajorRevFieldNumber = 5;
        private uint majorRev_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint MajorRev {
          get { return majorRev_; }
          set {
            majorRev_ = value;
          }
        }

        /// <summary>Field number for the "minorRev" field.</summary>
        public const int MinorRevFieldNumber = 6;
        private uint minorRev_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint MinorRev {
          get { return minorRev_; }
          set {
            minorRev_ = value;
          }
        }

        /// <summary>Field number for the "eddProfile" field.</summary>
        public const int EddProfileFieldNumber = 7;
        /// <summary>
        /// This enum member is the field's default, so a message whose profile equals it sends
        /// nothing for field 7.
        /// </summary>
        private global::EddWrapperXProto.WrapperEddProfile eddProfile_ = global::EddWrapperXProto.WrapperEddProfile.WrapperEddProfileEddpCp;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::EddWrapperXProto.WrapperEddProfile EddProfile {
          get { return eddProfile_; }
          set {
            eddProfile_ = value;
          }
        }

        /// <summary>Field number for the "toolRelease" field.</summary>
        public const int ToolReleaseFieldNumber = 8;
        private uint toolRelease_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint ToolRelease {
          get { return toolRelease_; }
          set {
            toolRelease_ = value;
          }
        }

        /// <summary>Field number for the "layout" field.</summary>
        public const int LayoutFieldNumber = 9;
        /// <summary>
        /// As with the profile, the layout is only written when it differs from this default
        /// member.
        /// </summary>
        private global::EddWrapperXProto.WrapperLayoutType layout_ = global::EddWrapperXProto.WrapperLayoutType.WrapperLayoutTypeFlat;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::EddWrapperXProto.WrapperLayoutType Layout {
          get { return layout_; }
          set {
            layout_ = value;
          }
        }

        /// <summary>Field number for the "manufacturerExt" field.</summary>
        public const int ManufacturerExtFieldNumber = 10;
        /// <summary>
        /// Starts as an empty string rather than null, so the Length checks in hashing, writing,
        /// sizing and merging can never dereference null.
        /// </summary>
        private string manufacturerExt_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string ManufacturerExt {
          get { return manufacturerExt_; }
          set {
            // Rejects null with an exception instead of storing it, which keeps the empty-string
            // invariant of the backing field.
            manufacturerExt_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "deviceTypeExt" field.</summary>
        public const int DeviceTypeExtFieldNumber = 11;
        private string deviceTypeExt_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string DeviceTypeExt {
          get { return deviceTypeExt_; }
          set {
            deviceTypeExt_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>
        /// The 'as' cast yields null for any other type, and the typed overload returns false for
        /// null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as WrapperHeaderInfo);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(WrapperHeaderInfo other) {
          // A null argument is unequal; the same reference is equal without comparing fields.
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Compares field by field and stops at the first difference; the string comparisons
          // further down are ordinal value comparisons.
          if (MfrId != other.MfrId) return false;
          if (DeviceType != other.DeviceType) return false;
          if (DeviceRev != other.DeviceRev) return false;
          if (DdRev != other.DdRev) return false;
          if (MajorRev != other.MajorRev) return false;
          if (MinorRev != other.MinorRev) return false;
          if (EddProfile != other.EddProfile) return false;
          if (ToolRelease != other.ToolRelease) return false;
          if (Layout != other.Layout) return false;
          if (ManufacturerExt != other.ManufacturerExt) return false;
          if (DeviceTypeExt != other.DeviceTypeExt) return false;
          // Static object.Equals treats two null unknown-field sets as equal and otherwise defers
          // to the set's own comparison.
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          // Starts at 1 and XORs in the hash of each field that differs from its default. Example:
          // only MfrId = 5 set; uint.GetHashCode returns the value, so hash = 1 ^ 5 = 4. Default
          // fields are skipped, which keeps equal messages on equal hashes.
          int hash = 1;
          if (MfrId != 0) hash ^= MfrId.GetHashCode();
          if (DeviceType != 0) hash ^= DeviceType.GetHashCode();
          if (DeviceRev != 0) hash ^= DeviceRev.GetHashCode();
          if (DdRev != 0) hash ^= DdRev.GetHashCode();
          if (MajorRev != 0) hash ^= MajorRev.GetHashCode();
          if (MinorRev != 0) hash ^= MinorRev.GetHashCode();
          if (EddProfile != global::EddWrapperXProto.WrapperEddProfile.WrapperEddProfileEddpCp) hash ^= EddProfile.GetHashCode();
          if (ToolRelease != 0) hash ^= ToolRelease.GetHashCode();
          if (Layout != global::EddWrapperXProto.WrapperLayoutType.WrapperLayoutTypeFlat) hash ^= Layout.GetHashCode();
          if (ManufacturerExt.Length != 0) hash ^= ManufacturerExt.GetHashCode();
          if (DeviceTypeExt.Length != 0) hash ^= DeviceTypeExt.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          // Renders the message as JSON for logging and debugging.
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          // Hands the message to the stream, which calls back into InternalWriteTo below.
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          // Tag 8 is field 1 shifted left by three with wire type 0 (varint); each following
          // numeric tag is built the same way, e.g. 16 for field 2 and 64 for field 8.
          if (MfrId != 0) {
            output.WriteRawTag(8);
            output.WriteUInt32(MfrId);
          }
          if (DeviceType != 0) {
            output.WriteRawTag(16);
            output.WriteUInt32(DeviceType);
          }
          if (DeviceRev != 0) {
            output.WriteRawTag(24);
            output.WriteUInt32(DeviceRev);
          }
          if (DdRev != 0) {
            output.WriteRawTag(32);
            output.WriteUInt32(DdRev);
          }
          if (MajorRev != 0) {
            output.WriteRawTag(40);
            output.WriteUInt32(MajorRev);
          }
          if (MinorRev != 0) {
            output.WriteRawTag(48);
            output.WriteUInt32(MinorRev);
          }
          // Tag 56 is field 7 as a varint; the enum goes out as its integer value.
          if (EddProfile != global::EddWrapperXProto.WrapperEddProfile.WrapperEddProfileEddpCp) {
            output.WriteRawTag(56);
            output.WriteEnum((int) EddProfile);
          }
          if (ToolRelease != 0) {
            output.WriteRawTag(64);
            output.WriteUInt32(ToolRelease);
          }
          if (Layout != global::EddWrapperXProto.WrapperLayoutType.WrapperLayoutTypeFlat) {
            output.WriteRawTag(72);
            output.WriteEnum((int) Layout);
          }
          // Tag 82 is field 10 with wire type 2 (length-delimited): a length prefix followed by
          // the string's UTF-8 bytes.
          if (ManufacturerExt.Length != 0) {
            output.WriteRawTag(82);
            output.WriteString(ManufacturerExt);
          }
          // Tag 90 is field 11, again length-delimited.
          if (DeviceTypeExt.Length != 0) {
            output.WriteRawTag(90);
            output.WriteString(DeviceTypeExt);
          }
          // Unknown fields go out last, after all known fields, in the form they were read.
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          // Adds one tag byte per present field, since every field number here is 15 or less and
          // so fits a one-byte tag, plus the encoded value size. Example: MfrId = 300 needs a
          // two-byte varint, giving 1 + 2 = 3 bytes.
          int size = 0;
          if (MfrId != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MfrId);
          }
          if (DeviceType != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DeviceType);
          }
          if (DeviceRev != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DeviceRev);
          }
          if (DdRev != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DdRev);
          }
          if (MajorRev != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MajorRev);
          }
          if (MinorRev != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MinorRev);
          }
          if (EddProfile != global::EddWrapperXProto.WrapperEddProfile.WrapperEddProfileEddpCp) {
            // Enum size is the varint size of its integer value, matching WriteEnum above.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) EddProfile);
          }
          if (ToolRelease != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ToolRelease);
          }
          if (Layout != global::EddWrapperXProto.WrapperLayoutType.WrapperLayoutTypeFlat) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Layout);
          }
          if (ManufacturerExt.Length != 0) {
            // String size counts the length prefix plus the UTF-8 bytes. Example: "ABC" is 1 + 3 =
            // 4, so with its tag the field takes 5 bytes.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(ManufacturerExt);
          }
          if (DeviceTypeExt.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(DeviceTypeExt);
          }
          if (_unknownFields != null) {
            // Must be added so the total matches what InternalWriteTo writes, unknown fields
            // included.
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(WrapperHeaderInfo other) {
          // Merging from null does nothing.
          if (other == null) {
            return;
          }
          if (other.MfrId != 0) {
            MfrId = other.MfrId;
          }
          if (other.DeviceType != 0) {
            DeviceType = other.DeviceType;
          }
          if (other.DeviceRev != 0) {
            DeviceRev = other.DeviceRev;
          }
          if (other.DdRev != 0) {
            DdRev = other.DdRev;
          }
          if (other.MajorRev != 0) {
            MajorRev = other.MajorRev;
          }
          if (other.MinorRev != 0) {
            MinorRev = other.MinorRev;
          }
          if (other.EddProfile != global::EddWrapperXProto.WrapperEddProfile.WrapperEddProfileEddpCp) {
            EddProfile = other.EddProfile;
          }
          if (other.ToolRelease != 0) {
            ToolRelease = other.ToolRelease;
          }
          if (other.Layout != global::EddWrapperXProto.WrapperLayoutType.WrapperLayoutTypeFlat) {
            Layout = other.Layout;
          }
          if (other.ManufacturerExt.Length != 0) {
            ManufacturerExt = other.ManufacturerExt;
          }
          if (other.DeviceTypeExt.Length != 0) {
            DeviceTypeExt = other.DeviceTypeExt;
          }
          // Combines both unknown-field sets so data unknown to either side is not lost.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          // Hands the message to the stream, which calls back into InternalMergeFrom below.
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // ReadTag returns 0 at the end of the input or of the current length limit, which ends
          // the loop.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              // Any tag without a case, including a known field number sent with an unexpected
              // wire type (field 1 as wire type 2 arrives as tag 10, not 8), is stored as an
              // unknown field instead of being dropped.
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 8: {
                // When a field appears more than once, each read overwrites the previous one, so
                // the last value wins.
                MfrId = input.ReadUInt32();
                break;
              }
              case 16: {
                DeviceType = input.ReadUInt32();
                break;
              }
              case 24: {
                DeviceRev = input.ReadUInt32();
                break;
              }
              case 32: {
                DdRev = input.ReadUInt32();
                break;
              }
              case 40: {
                MajorRev = input.ReadUInt32();
                break;
              }
              case 48: {
                MinorRev = input.ReadUInt32();
                break;
              }
              case 56: {
                // The cast does no range check, so an integer outside the enum's named members is
                // kept as that number.
                EddProfile = (global::EddWrapperXProto.WrapperEddProfile) input.ReadEnum();
                break;
              }
              case 64: {
                ToolRelease = input.ReadUInt32();
                break;
              }
              case 72: {
                Layout = (global::EddWrapperXProto.WrapperLayoutType) input.ReadEnum();
                break;
              }
              case 82: {
                // The read string goes through the setter; it is never null, so the null check
                // passes.
                ManufacturerExt = input.ReadString();
                break;
              }
              case 90: {
                DeviceTypeExt = input.ReadString();
                break;
              }
            }
          }
        }

      }

      #region Messages
      /// <summary>
      /// Response carrying at most one WrapperHeaderInfo. Because the field is a message, it has
      /// explicit presence: null means absent, while an empty non-null instance is still sent.
      /// </summary>
      public sealed class GetHeaderInformationExResponse : pb::IMessage<GetHeaderInformationExResponse>
      , pb::IBufferMessage
      {
        /// <summary>
        /// Shared parser whose factory creates a new empty response for each parse.
        /// </summary>
        private static readonly pb::MessageParser<GetHeaderInformationExResponse> _parser = new pb::MessageParser<GetHeaderInformationExResponse>(() => new GetHeaderInformationExResponse());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<GetHeaderInformationExResponse> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index into the same descriptor's message list; it must match this message's position
          // there.
          get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[71]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetHeaderInformationExResponse() {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetHeaderInformationExResponse(GetHeaderInformationExResponse other) : this() {
          // Deep-copies the nested header with Clone, so changing the copy's header leaves the
          // source's header untouched.
          wrapperHeaderInfo_ = other.wrapperHeaderInfo_ != null ? other.wrapperHeaderInfo_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetHeaderInformationExResponse Clone() {
          return new GetHeaderInformationExResponse(this);
        }

        /// <summary>Field number for the "wrapperHeaderInfo" field.</summary>
        public const int WrapperHeaderInfoFieldNumber = 1;
        /// <summary>
        /// Null by default, and the getter does not create an instance, so callers must check for
        /// null before reading nested fields.
        /// </summary>
        private global::EddWrapperXProto.WrapperHeaderInfo wrapperHeaderInfo_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::EddWrapperXProto.WrapperHeaderInfo WrapperHeaderInfo {
          get { return wrapperHeaderInfo_; }
          set {
            // No null check here: assigning null clears the field, and assigning an instance
            // stores that reference rather than a copy.
            wrapperHeaderInfo_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as GetHeaderInformationExResponse);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(GetHeaderInformationExResponse other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // object.Equals handles null on either side before calling WrapperHeaderInfo.Equals, so
          // one absent and one present header compare unequal.
          if (!object.Equals(WrapperHeaderInfo, other.WrapperHeaderInfo)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // An absent header adds nothing, so a response with no header and no unknown fields
          // hashes to 1.
          if (wrapperHeaderInfo_ != null) hash ^= WrapperHeaderInfo.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (wrapperHeaderInfo_ != null) {
            // Tag 10 is field 1 as wire type 2; WriteMessage puts the nested message's size before
            // its bytes, so even an empty header is written, as a tag and a zero length.
            output.WriteRawTag(10);
            output.WriteMessage(WrapperHeaderInfo);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (wrapperHeaderInfo_ != null) {
            // Message size covers the length prefix and the nested bytes. Example: a header
            // holding only MfrId = 5 is 2 bytes, the prefix adds 1, and the tag adds 1, for 4 in
            // total.
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(WrapperHeaderInfo);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(GetHeaderInformationExResponse other) {
          if (other == null) {
            return;
          }
          // Merges into the existing header instead of replacing it, creating one first if needed,
          // so fields already set here stay unless other's header has a non-default value for
          // them.
          if (other.wrapperHeaderInfo_ != null) {
            if (wrapperHeaderInfo_ == null) {
              WrapperHeaderInfo = new global::EddWrapperXProto.WrapperHeaderInfo();
            }
            WrapperHeaderInfo.MergeFrom(other.WrapperHeaderInfo);
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                // Several occurrences of field 1 in one input merge into the same header instance
                // instead of replacing it, following the protobuf rule for embedded messages.
                if (wrapperHeaderInfo_ == null) {
                  WrapperHeaderInfo = new global::EddWrapperXProto.WrapperHeaderInfo();
                }
                // ReadMessage reads the length prefix and parses the nested header only within
                // that many bytes.
                input.ReadMessage(WrapperHeaderInfo);
                break;
              }
            }
          }
        }

      }

      /// <summary>
      /// Request identifying one item by block instance and item id, together with an attribute, a
      /// call handle and a language name; all five fields have implicit presence.
      /// </summary>
      public sealed class GetAxisMinMaxExRequest : pb::IMessage<GetAxisMinMaxExRequest>
      , pb::IBufferMessage
      {
        private static readonly pb::MessageParser<GetAxisMinMaxExRequest> _parser = new pb::MessageParser<GetAxisMinMaxExRequest>(() => new GetAxisMinMaxExRequest());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<GetAxisMinMaxExRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index into the same descriptor's message list; it must match this message's position
          // there.
          get { return global::EddWrapperXProto.EddWrapperXPReflection.Descriptor.MessageTypes[72]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetAxisMinMaxExRequest() {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetAxisMinMaxExRequest(GetAxisMinMaxExRequest other) : this() {
          // Copy constructor behind Clone; all fields are values or immutable strings, so the copy
          // can be changed independently.
          blockInstance_ = other.blockInstance_;
          itemId_ = other.itemId_;
          AttrEnum_ = other.AttrEnum_;
          callHandle_ = other.callHandle_;
          languageName_ = other.languageName_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public GetAxisMinMaxExRequest Clone() {
          return new GetAxisMinMaxExRequest(this);
        }

        /// <summary>Field number for the "blockInstance" field.</summary>
        public const int BlockInstanceFieldNumber = 1;
        /// <summary>
        /// Signed field, unlike the unsigned ones around it; negative values are legal but cost
        /// more on the wire (see the sizing below).
        /// </summary>
        private int blockInstance_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int BlockInstance {
          get { return blockInstance_; }
          set {
            blockInstance_ = value;
          }
        }

        /// <summary>Field number for the "itemId" field.</summary>
        public const int ItemIdFieldNumber = 2;
        private uint itemId_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint ItemId {
          get { return itemId_; }
          set {
            itemId_ = value;
          }
        }

        /// <summary>Field number for the "AttrEnum" field.</summary>
        public const int AttrEnumFieldNumber = 3;
        /// <summary>
        /// This enum member is the default, so a request asking for it sends no field 3.
        /// </summary>
        private global::EddWrapperXProto.WrapperAttributeEnum AttrEnum_ = global::EddWrapperXProto.WrapperAttributeEnum.WrapperAttrEnumMin;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::EddWrapperXProto.WrapperAttributeEnum AttrEnum {
          get { return AttrEnum_; }
          set {
            AttrEnum_ = value;
          }
        }

        /// <summary>Field number for the "callHandle" field.</summary>
        public const int CallHandleFieldNumber = 4;
        private uint callHandle_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint CallHandle {
          get { return callHandle_; }
          set {
            callHandle_ = value;
          }
        }

        /// <summary>Field number for the "languageName" field.</summary>
        public const int LanguageNameFieldNumber = 5;
        /// <summary>
        /// Never null: it starts empty and the setter rejects null.
        /// </summary>
        private string languageName_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string LanguageName {
          get { return languageName_; }
          set {
            languageName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as GetAxisMinMaxExRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(GetAxisMinMaxExRequest other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Same field-by-field comparison as the header record, ending with the unknown fields.
          if (BlockInstance != other.BlockInstance) return false;
          if (ItemId != other.ItemId) return false;
          if (AttrEnum != other.AttrEnum) return false;
          if (CallHandle != other.CallHandle) return false;
          if (LanguageName != other.LanguageName) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          // Same XOR scheme as the header record: start at 1 and mix in only non-default fields.
          int hash = 1;
          if (BlockInstance != 0) hash ^= BlockInstance.GetHashCode();
          if (ItemId != 0) hash ^= ItemId.GetHashCode();
          if (AttrEnum != global::EddWrapperXProto.WrapperAttributeEnum.WrapperAttrEnumMin) hash ^= AttrEnum.GetHashCode();
          if (CallHandle != 0) hash ^= CallHandle.GetHashCode();
          if (LanguageName.Length != 0) hash ^= LanguageName.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          // Tag 8 is field 1 as a varint. WriteInt32 sign-extends negative values to 64 bits, so
          // they always take ten varint bytes.
          if (BlockInstance != 0) {
            output.WriteRawTag(8);
            output.WriteInt32(BlockInstance);
          }
          if (ItemId != 0) {
            output.WriteRawTag(16);
            output.WriteUInt32(ItemId);
          }
          if (AttrEnum != global::EddWrapperXProto.WrapperAttributeEnum.WrapperAttrEnumMin) {
            // Tag 24 is field 3 as a varint holding the enum's integer value.
            output.WriteRawTag(24);
            output.WriteEnum((int) AttrEnum);
          }
          if (CallHandle != 0) {
            output.WriteRawTag(32);
            output.WriteUInt32(CallHandle);
          }
          if (LanguageName.Length != 0) {
            // Tag 42 is field 5 as wire type 2: length prefix, then UTF-8 bytes.
            output.WriteRawTag(42);
            output.WriteString(LanguageName);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (BlockInstance != 0) {
            // ComputeInt32Size mirrors the sign extension in WriteInt32. Example: BlockInstance =
            // -1 costs 1 + 10 = 11 bytes, while 1 costs 1 + 1 = 2.
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(BlockInstance);
          }
          if (ItemId != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ItemId);
          }
          if (AttrEnum != global::EddWrapperXProto.WrapperAttributeEnum.WrapperAttrEnumMin) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AttrEnum);
          }
          if (CallHandle != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(CallHandle);
          }
          if (LanguageName.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(LanguageName);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(GetAxisMinMaxExRequest other) {
          // Merging from null does nothing; otherwise only non-default fields of other overwrite
          // this request's values.
          if (other == null) {
            return;
          }
          if (other.BlockInstance != 0) {
            BlockInstance = other.BlockInstance;
          }
          if (other.ItemId != 0) {
            ItemId = other.ItemId;
          }
          if (other.AttrEnum != global::EddWrapperXProto.WrapperAttributeEnum.WrapperAttrEnumMin) {
            AttrEnum = other.AttrEnum;
          }
          if (other.CallHandle != 0) {
            CallHandle = other.CallHandle;
          }
          if (other.LanguageName.Length != 0) {
            LanguageName = other.LanguageName;
          }
          // Keeps unknown fields from both requests.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // Loops until ReadTag returns 0 at the end of the input, with the last occurrence of a
          // repeated field winning.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 8: {
                // ReadInt32 accepts the ten-byte form of negative values written above.
                BlockInstance = input.ReadInt32();
                break;
              }
              case 16: {
                ItemId = input.ReadUInt32();
                break;
              }
              case 24: {
                // The unchecked cast keeps enum numbers that have no named member.
                AttrEnum = (global::EddWrapperXProto.WrapperAttributeEnum) input.ReadEnum();
                break;
              }
              case 32: {
                CallHandle = input.ReadUInt32();
                break;
              }
              case 42: {
                // Goes through the setter, so the never-null rule for the language name holds
                // after parsing.
                LanguageName = input.ReadString();
                break;
              }
            }
          }
        }

      }

      #endregion


}

#endregion Designer generated code

using pbr = global::Google.Protobuf.Reflection;

namespace EddWrapperXProto
{
    /// <summary>
    /// These numbers are protobuf wire values shared with native code; renumbering breaks decoding
    /// on the other side.
    /// </summary>
    public enum ErrorType {
        [pbr::OriginalNameAttribute("ErType_None")] ErTypeNone = 0,
        [pbr::OriginalNameAttribute("ErType_EddWrapper")] ErTypeEddWrapper = 1,
        [pbr::OriginalNameAttribute("ErType_EddEngine")] ErTypeEddEngine = 2,
        [pbr::OriginalNameAttribute("ErType_EddOrphanAttributeErrorFromEngine")] ErTypeEddOrphanAttributeErrorFromEngine = 3,
        [pbr::OriginalNameAttribute("ErType_System")] ErTypeSystem = 4,
        /// <summary>
        ///    from here they aren't used on ToD
        /// </summary>
        [pbr::OriginalNameAttribute("ErType_ExceptionCOM")] ErTypeExceptionCom = 5,
        /// <summary>
        /// Values from 5 on are still valid wire values and must be handled when decoding.
        /// </summary>
        [pbr::OriginalNameAttribute("ErType_ExceptionMFC")] ErTypeExceptionMfc = 6,
        [pbr::OriginalNameAttribute("ErType_ExceptionOthers")] ErTypeExceptionOthers = 7,
        [pbr::OriginalNameAttribute("ErType_MethodAborted")] ErTypeMethodAborted = 8,
    }

    /// <summary>
    /// same as WrapperEddEngineInterface ::BLK_TYPE
    /// </summary>
    public enum BlockTypeEnum {
        /// <summary>
        /// Numbering must stay 0, 1, 2 in this order, or block types are misread across the
        /// boundary.
        /// </summary>
        [pbr::OriginalNameAttribute("Resource")] Resource = 0,
        [pbr::OriginalNameAttribute("Transducer")] Transducer = 1,
        [pbr::OriginalNameAttribute("Function")] Function = 2,
    }

    /// <summary>
    /// To specifies the two lower nibbles of the frame type information syntax
    /// </summary>
    public enum CommProtocol {
        /// <summary>
        ///  fieldbus
        /// </summary>
        [pbr::OriginalNameAttribute("FF")] Ff = 0,
        /// <summary>
        /// Values are serialized as numbers, so inserting a protocol in the middle shifts every
        /// value after it.
        /// </summary>
        [pbr::OriginalNameAttribute("HART")] Hart = 1,
        [pbr::OriginalNameAttribute("PROFIBUS_DP")] ProfibusDp = 2,
        [pbr::OriginalNameAttribute("PROFIBUS_PA")] ProfibusPa = 3,
        [pbr::OriginalNameAttribute("PROFINET")] Profinet = 4,
        /// <summary>
        ///  python
        /// </summary>
        [pbr::OriginalNameAttribute("GPE")] Gpe = 5,
    }
}

/*
 * Declares the native entry points of libFfLib.so, plus the structs, enum and callback delegates
 * the marshaller needs to exchange data with them. Dragon_FI_Open receives the event callback,
 * three policy callbacks and a NetworkManagementStruct, and Dragon_FI_Close takes no arguments.
 * Most other calls take a device id as a byte array and return a uint status. Results come back
 * either through typed out parameters or as an IntPtr that the caller reads into one of these
 * structs. Because none of the structs sets StructLayout, C# lays them out sequentially, so field
 * order and types must match the native definitions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Velledex.CdbServices.FfLib.PInvoke
{
    // This struct is required to receive the data.
    public struct LiveListIntPtrStruct
    {
        public byte nA;
        /// <summary>
        /// ByValArray embeds exactly 33 bytes inline in the struct. When the struct is read from
        /// native memory, the marshaller allocates a new 33-byte array for this field.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] Tag;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] DevId;
    }
    // This struct is required to receive the data.
    public struct FmsResponseIntPtrStruct
    {
        /// <summary>
        /// The 128 response bytes sit inline at offsets 0 to 127. Alignment then adds padding:
        /// numBytes is at 128, the uint enum at 132, eSerialCommStatus at 136, the two error bytes
        /// at 140 and 141, eHaveAdditionalCode at 144 and usAdditionalCode at 148, giving a size of
        /// 152.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] rawResponse;
        public byte numBytes;
        /// <summary>
        /// ConfimPdu has a uint base, so this field takes four bytes and holds the raw native code
        /// even if no enum member matches it.
        /// </summary>
        public ConfimPdu eConfirmPduType;
        public uint eSerialCommStatus;
        public byte ucErrorClass;
        public byte ucErrorCode;
        public uint eHaveAdditionalCode;
        public ushort usAdditionalCode;
    }

    // This struct is required to receive the data.
    public struct BlockListIntPtrStruct
    {
        /// <summary>
        /// Layout is uint at offset 0, the 33 tag bytes at 4 to 36, then one pad byte, so Profile
        /// is aligned to 38 and the struct is 40 bytes.
        /// </summary>
        public uint uBlockStartingIndex;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] BlockTag;
        public ushort Profile;
    }

    // This struct is required to supply a network management structure.
    public struct NetworkManagementStruct
    {
        /// <summary>
        /// Passed to native code by value. With default alignment, UiSlotTime takes offsets 0 to 1,
        /// the next three bytes sit at 2 to 4, UiThisLink is padded to 6, and the remaining six
        /// bytes occupy 8 to 13, giving 14 bytes.
        /// </summary>
        public ushort UiSlotTime;
        public byte UcPerDlpduPhlOverhead;
        public byte UcMaxResponseDelay;
        public byte UcFirstUnpolledNodeId;
        public ushort UiThisLink;
        public byte UcMinInterPduDelay;
        public byte UcNumConsecUnpolledNodeId;
        public byte UcPreambleExtension;
        public byte UcPostTransGapExtension;
        public byte UcMaxInterChanSignalSkew;
        public byte UcTimeSyncClass;
    }

    // This struct is required to receive the data.
    public struct DeviceTypeIntPtrStruct
    {
        /// <summary>
        /// Layout is uint at 0, ushort at 4 and byte at 6, padded to 8 bytes.
        /// </summary>
        public uint ManufacturerId;
        public ushort DeviceType;
        public byte DeviceRev;
    }

    // This struct is required to create a list of fb schedule structs.
    public struct FbScheduleIntPtrStruct
    {
        /// <summary>
        /// Inside a struct, bool marshals by default as a 4-byte value. With BlockStartTimeOffset
        /// aligned to offset 4, each element is therefore 12 bytes, and an unmanaged list of these
        /// structs must use that stride.
        /// </summary>
        public byte BlockNumber;
        public uint BlockStartTimeOffset; //In scheduled units. This value is automatically calculated from DD if schedule is set to auto
        public bool SetBlockModeToAuto; //Set to true if you want the FFAP to write backthe block mode Auto, false do nothing. This is not required and is the alternative to using the write indx with response method for each block and setting modes to auto.
    }

    // This is the confirmation codes returned by the fieldbus API.
    public enum ConfimPdu : uint
    {
        /// <summary>
        /// Values are implicit, starting at 0 here and rising by one per member, so
        /// CnfReadPositiveWithMultiIndexes is 33. Inserting or reordering members would shift every
        /// later code.
        /// </summary>
        CnfError,
        CnfReadPositive,
        CnfWritePositive,
        CnfGetOdPositive,
        CnfAckEventNotificationPositive,
        CnfGenInitDownloadPositive,
        CnfGenDownloadSegPositive,
        CnfGenTermDownloadPositive,
        CnfInitUploadPositive,
        CnfUploadSegPositive,
        CnfTermUploadPositive,
        CnfDefineVarListPositive,
        CnfDeleteVarListPositive,
        CnfInitiatePositive,
        CnfInitiateNegative,
        CnfSmError,
        CnfSmIdentifyPositive,
        CnfSmSetAddressPositive,
        CnfSmClearAddressPositive,
        CnfSmSetPdTagPositive,
        CnfSmSetRedundantModePositive,
        CnfSmGetActiveNodesPositive,
        CnfAbort,
        CnfInfoReportPositive,
        CnfInfoReportError,
        CnfOpenPositive,
        CnfOpenNegative,
        CnfStartPositive,
        CnfStartNegative,
        CnfSmSetAppTimePositive,
        CnfSmGetAppTimePositive,
        CnfGetManufacBlkInfoPositive,
        CnfOpenPositiveWithData,
        CnfReadPositiveWithMultiIndexes
    };

    /// <summary>
    /// Holds only extern declarations and delegate types. Each DllImport sets SetLastError, so the
    /// native error code recorded by the call can be read through Marshal.GetLastWin32Error right
    /// after it returns.
    /// </summary>
    public class PInvokeSignatures
    {
        /// <summary>
        /// The eventCallback pointer is typically produced with
        /// Marshal.GetFunctionPointerForDelegate. The three typed delegates are converted by the
        /// marshaller instead. In both cases the managed delegate must stay referenced for as long
        /// as native code may call it, otherwise it can be collected. The string arguments are
        /// marshalled as null-terminated narrow strings.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_Open", SetLastError = true)]
        public static extern void Dragon_FI_Open(
            // Function pointer to the API event handler.
            IntPtr eventCallback,
            // Local node address AA-CA-DA
            byte na,
            // Tag of local device - "FFAP"
            string tag,
            // 32 byte identifier - "FFAP Tool     "
            string devid,
            // Network Management settings to use
            [In] NetworkManagementStruct nmp,
            [In] byte comPort,
            // Function pointer to isDeviceUploadAllowed
            PInvokeSignatures.FfIsDeviceUploadAllowedDelegate pfIsDeviceUploadAllowed,
            // Function pointer to isFreeVcrOverwriteAllowed
            PInvokeSignatures.FfIsFreeVcrOverwriteAllowedDelegate pfIsFreeVcrOverwriteAllowed,
            // Function pointer to isAn013VcrCfgEnabled
            PInvokeSignatures.FfIsAn013VcrCfgEnabledDelegate pfIsAn013VcrCfgEnabled);


        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_Close", SetLastError = true)]
        public static extern void Dragon_FI_Close();

        /// <summary>
        /// Native code writes a pointer into the out parameter, and the managed side must copy the
        /// data out of that pointer.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetHostInfo", SetLastError = true)]
        public static extern uint Dragon_FI_GetHostInfo(out IntPtr aLiveListStruct);

        /// <summary>
        /// Passed by ref, so whatever pointer value the caller sets is also sent to native code
        /// before it is overwritten.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetDeviceInfo", SetLastError = true)]
        public static extern uint Dragon_FI_GetDeviceInfo([In] Byte[] aDeviceId, ref IntPtr aDeviceInfoStruct);

        /// <summary>
        /// Returns the three device-type values directly, so no unmanaged buffer needs to be read.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetDeviceTypeInfo", SetLastError = true)]
        public static extern uint Dragon_FI_GetDeviceTypeInfo([In] Byte[] aDeviceId, out uint ManufacturerId, out UInt16 DeviceType, out Byte DeviceRev);
        /// <summary>
        /// Gives back a node count together with a pointer; the caller reads the data behind that
        /// pointer.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetDeviceList", SetLastError = true)]
        public static extern uint Dragon_FI_GetDeviceList(out uint aNumActiveNodes, out System.IntPtr aLiveListStruct);

        /// <summary>
        /// aReReadFromDevice is a byte rather than a bool, so it passes as a single byte.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetFBList", SetLastError = true)]
        public static extern uint Dragon_FI_GetFBList([In] Byte[] aDeviceId, out uint aNumOfBlocks, out uint aNumOfTransducerBlocks, Byte aReReadFromDevice, out IntPtr aFbList);

        /// <summary>
        /// Native code writes the state text into the StringBuilder, so the caller must give it
        /// enough capacity first. The bool out parameters marshal as 4-byte values.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_IsDeviceUploadComplete", SetLastError = true)]
        public static extern uint Dragon_FI_IsDeviceUploadComplete(
            [In] byte[] aDeviceId,
            out bool aIsUploadComplete,
            out bool aIsUploadrunning,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder aUploadState);

        /// <summary>
        /// Both StringBuilder arguments receive text from native code and need capacity reserved
        /// beforehand.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_IsSmRequestPending", SetLastError = true)]
        public static extern uint Dragon_FI_IsSmRequestPending(
            [In] Byte[] aDeviceId,
            out bool aIsSmCommandPending,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder aWhichCmdPending,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder aCmdState);

        /// <summary>
        /// The two bool flags are passed as 4-byte values, and the update rate is given in
        /// milliseconds.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_StartStopFunctionBlockDataChangeMonitor", SetLastError = true)]
        public static extern uint Dragon_FI_StartStopFunctionBlockDataChangeMonitor(
                [In] Byte[] aDeviceId,
                [In] byte blockNumber,
                [In] bool runBackgroundTask,
                [In] bool readBlockDataIfStaticRevChanged,
                [In] uint taskUpdateRateInMilliSec);

        /// <summary>
        /// The device is addressed by VFD, object dictionary index and subindex. The response
        /// pointer is written back through respStruct.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_ReadIndexAndReturnResponse", SetLastError = true)]
        public static extern uint Dragon_FI_ReadIndexAndReturnResponse(
                [In] Byte[] aDeviceId,
                Byte aVfdEnum,
                ushort aWOdIndex,
                Byte aUcOdSubIndex,
                ref IntPtr respStruct);

        /// <summary>
        /// aUcNumBytes is a byte, so at most 255 bytes of apucData can be described in one write.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_WriteIndexAndReturnResponse", SetLastError = true)]
        public static extern uint Dragon_FI_WriteIndexAndReturnResponse(
                [In] Byte[] aDeviceId,
                Byte aVfdEnum,
                ushort aWOdIndex, 
                Byte aUcOdSubIndex, 
                [In] Byte[] apucData, 
                Byte aUcNumBytes,
                ref IntPtr respStruct);

        /// <summary>
        /// The base index comes back as a ushort through the out parameter rather than through a
        /// response pointer.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetMibSectionBase", SetLastError = true)]
        public static extern uint Dragon_FI_GetMibSectionBase(
                [In] Byte[] aDeviceId,
                Byte mibStandardIndex,
                out ushort aWOdIndex);

        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_WritePrimaryLinkMasterFlag", SetLastError = true)]
        public static extern uint Dragon_FI_WritePrimaryLinkMasterFlag(
                [In] Byte[] aDeviceId,
                Byte aNewPrimaryLinkMasterFlagValue,
                ref IntPtr respStruct);

        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_WriteBootOperFunctionalClass", SetLastError = true)]
        public static extern uint Dragon_FI_WriteBootOperFunctionalClass(
                [In] Byte[] aDeviceId,
                Byte aDeviceBootFunctionalClassEnum,
                ref IntPtr respStruct);

        /// <summary>
        /// abReadMulti is a byte flag, not a bool.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_GetOdIndexAndReturnResponse", SetLastError = true)]
        public static extern uint Dragon_FI_GetOdIndexAndReturnResponse(
                [In] Byte[] aDeviceId,
                Byte aVfdEnum,
                ushort aWOdIndex,
                Byte abReadMulti,
                ref IntPtr respStruct);

        /// <summary>
        /// The PD tag and device id are sent as raw byte arrays, unlike SetDeviceTag, which takes
        /// the new tag as a string.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_SetDeviceAddress", SetLastError = true)]
        public static extern uint Dragon_FI_SetDeviceAddress(
                Byte aNewNodeAddress,
                Byte aCurrentNodeAddress,
                [In] Byte[]aPdTag,
                [In] Byte[] aDeviceId,
                Byte abOverrideCurrentSmOperation);

        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_SetDeviceTag", SetLastError = true)]
        public static extern uint Dragon_FI_SetDeviceTag(
                string aNewTag,
                Byte aCurrentNodeAddress,
                [In] Byte[] aPdTag,
                [In] Byte[] aDeviceId,
                Byte abOverrideCurrentSmOperation);

        /// <summary>
        /// FbScheduleList is a raw pointer, so the caller must place the schedule entries in
        /// unmanaged memory, keep them valid during the call, and pass their count in
        /// aNumOfBlockSchedules, at most 255.
        /// </summary>
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_WriteFBSchedule", SetLastError = true)]
        public static extern uint Dragon_FI_WriteFBSchedule(
                [In] Byte[] aDeviceId,
                uint aSmMacrocycleDuration,
                bool aAutoSchedule,
                uint aPadBetweenBlocksWhenAutoSchedule,
                Byte aNumOfBlockSchedules,
                bool blockIndexingMode,
                [In] IntPtr FbScheduleList,
                ref IntPtr respStruct);

        //Setting Polling range
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_SetPollingRange", SetLastError = true)]
        public static extern uint Dragon_FI_SetPollingRange(
                [In] IntPtr aDeviceId,
                [In] Byte aFirstUnpolledAddress,
		            [In] Byte aNumberOfUnpolledNodes,
		            [In] ushort slotTime,
                ref IntPtr respStruct);

        //Network Mgt paramenter setting
        [DllImport("libFfLib.so", EntryPoint = "Dragon_FI_WriteConfiguredLinkSetting", SetLastError = true)]
        public static extern uint Dragon_FI_WriteConfiguredLinkSetting(
                [In] Byte[] aDeviceId,
                [In] NetworkManagementStruct nmp,
                ref IntPtr respStruct);

        /// <summary>
        /// This is the type handed to Dragon_FI_Open as a raw function pointer, receiving a type
        /// byte and two pointer-sized arguments.
        /// </summary>
        public delegate void EventCallbackDelegate(byte type, IntPtr wp, IntPtr lp);
        /// <summary>
        /// The native side passes the device id as a pointer-sized value and reads an int result.
        /// </summary>
        public delegate int FfIsDeviceUploadAllowedDelegate(UIntPtr pPdDevId, byte ucNodeAddress);
        public delegate int FfIsFreeVcrOverwriteAllowedDelegate(byte ucNodeAddress);
        public delegate int FfIsAn013VcrCfgEnabledDelegate(byte ucNodeAddress);
    }
}

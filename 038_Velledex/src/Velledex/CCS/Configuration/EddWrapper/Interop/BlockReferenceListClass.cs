/*
 * Declares the managed side of a COM and native-pointer boundary for block, attribute, argument,
 * reference, vector and command data. The COM-imported interfaces fix their vtable slots by
 * declaration order. The co-class leaves every method body to the runtime. The plain managed
 * interfaces describe command lists, transactions and arguments without any layout meaning.
 * Several interfaces pair a count getter with a uint-indexed getter that returns rows through out
 * parameters. Error state travels as an EddWrapperErrorStruct, either returned directly or next to
 * each attribute row. The interop structs hold a self pointer followed by function pointers, so
 * their field order must match native memory exactly.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 108 // Disable "CS0108 '{derived}.ReferenceEquals(object, object)' hides inherited member '{base}.ReferenceEquals(object, object)'. Use the new keyword if hiding was intended." when an extern method is declared, but not marked with the new keyword
#pragma warning disable 109  // Disable "CS0109 The member '{member}' does not hide an inherited member. The new keyword is not required." which compiler generates for groupped coclasses
#pragma warning disable 1591 // Disable "CS1591 Missing XML Comment" warnings

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    // TLBREFRec[2/7/2023, 12:12:34 PM]: Co-class BlockReferenceListClass
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("77406A27-89D8-4266-AAA8-0F677E4F0526")]
    // TLBREFRec[2/7/2023, 12:12:34 PM]: +- Interface BlockReferenceList
    public class BlockReferenceListClass : IBlockReferenceList, BlockReferenceList
    {
        /// <summary>
        /// The constructor has no managed body; MethodImpl InternalCall leaves its binding to the
        /// runtime, and the same holds for each method of this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern BlockReferenceListClass();

        /// <summary>
        /// DispIds 1 to 3 here match those declared on IBlockReferenceList in the same order, so
        /// late-bound callers reach the same member through the class or the interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern uint GetBlockCount();

        /// <summary>
        /// The block comes back through an out parameter marshalled as a COM interface pointer, not
        /// as a return value; the index is a uint, so a negative index cannot be passed, and
        /// GetBlockCount is the only bound this list exposes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void GetBlockReference(
            [In] uint nIndex,
            [MarshalAs(UnmanagedType.Interface)] out BlockReference blockRef);

        /// <summary>
        /// The child goes in as a COM interface pointer and nothing comes back, not even a status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void AddChildReference(
            [In][MarshalAs(UnmanagedType.Interface)] BlockReference referenceChild);            
    }

    /// <summary>
    /// Members start at 1, so default(CharRecordMember), which is 0, matches no named member;
    /// NextFB is a second name for 10, and when two names share a value Enum.ToString may return
    /// either.
    /// </summary>
    public enum CharRecordMember
    {
        Tag = 1,
        DDMemberId = 2,
        DDItemId = 3,
        DDRevision = 4,
        Profile = 5,
        ProfileRev = 6,
        ExecTime = 7,
        PeriodOfExec = 8,
        NumOfParams = 9,
        NextFb = 10,
        ViewIndex = 11,
        NumOfView3 = 12,
        NumOfView4 = 13,

        // Other spellings of the members above.
        NextFB = NextFb,
    }

    /// <summary>
    /// Sequential layout with Pack = 4 puts erType at offset 0 and ercode at offset 4, 8 bytes in
    /// all while ErrorType keeps its int base; the struct crosses the COM boundary, so swapping the
    /// fields would break it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [DebuggerDisplay("ErrorCode: {ercode}, ErrorType: {erType}")] 
    public struct EddWrapperErrorStruct
    {
        public ErrorType erType;
        public int ercode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WrapperBuiltinArgumentListInterop
    {
        /// <summary>
        /// Pointer to the native object itself; the following fields are raw function pointers, and
        /// the delegates declared for the wrapper take such a self pointer as their first argument.
        /// </summary>
        public IntPtr self;
        public IntPtr GetArgumentCount;
        public IntPtr GetArgument;
        public IntPtr SetArgument;
    }

    /// <summary>
    /// Same self-then-function-pointer layout as WrapperBuiltinArgumentListInterop, with one
    /// function pointer named like IWrapperBuiltinUIResponseArgument.GetUIBuiltinResponseCallback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WrapperBuiltinUIResponseArgumentInterop
    {
        public IntPtr self;
        public IntPtr GetUIBuiltinResponseCallback;
    }

    /// <summary>
    /// Same layout pattern again, with a single BuiltinAcknowledgement function pointer after self.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WrapperBuiltinUIResponseCallbackInterop
    {
        public IntPtr self;
        public IntPtr BuiltinAcknowledgement;
    }

    /// <summary>
    /// A ComImport interface with no InterfaceType attribute is treated as dual, and its method
    /// declaration order fixes the vtable slots, so members here must not be reordered or have
    /// others inserted between them.
    /// </summary>
    [ComImport]
    [Guid("89C9349A-0C22-4C95-B6E0-EB8F8ABF0FA6")]
    public interface IBlockReference
    {
        /// <summary>
        /// Both keys come back through out parameters, and nothing is returned directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void GetBlockReferenceKeys(
            out uint nBlockIndex,
            out BlockEnumType type);

        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so the runtime
        /// type of the boxed value depends on the member requested, and callers must test or
        /// convert it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetBlockCharacteristicsRow(
            [In] CharRecordMember membertype,
            [MarshalAs(UnmanagedType.Struct)] [Out] out object value);
    }

    /// <summary>
    /// Declares the same three methods and DispIds, in the same order, as BlockReferenceListClass,
    /// which implements this interface.
    /// </summary>
    [ComImport]
    [Guid("99F6B07E-61A0-44C9-98C6-E8F8200BFBE5")]
    public interface IBlockReferenceList
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        uint GetBlockCount();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetBlockReference(
            [In] uint nIndex,
            [MarshalAs(UnmanagedType.Interface)] out BlockReference blockRef);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void AddChildReference(
            [In][MarshalAs(UnmanagedType.Interface)] BlockReference referenceChild);
    }

    /// <summary>
    /// A plain managed interface with no ComImport, so member order carries no layout meaning;
    /// elements are addressed by a uint index next to CommandListElementCount.
    /// </summary>
    public interface ICommandList
    {
        uint CommandListElementCount { get; }

        WrapperCommandListElement GetCommandListElement([In] uint Index);
    }

    public interface ICommandListElement
    {
        uint CommandId { get; }

        uint CommandNumber { get; }

        uint TransactionNumber { get; }

        ushort Weight { get; }

        uint CommandIndexRowCount { get; }

        /// <summary>
        /// Each index row yields an item id and a value together through two out parameters, and
        /// CommandIndexRowCount gives how many rows there are.
        /// </summary>
        void GetCommandIndexRow(
            [In] uint Index,
            out uint indexItemId,
            out uint IndexValue);
    }

    public interface IGpeCommandTransaction : IWrapperCommandTransaction
    {
        string Header { get; }
    }

    /// <summary>
    /// Redeclares Operation and the request and reply members of IWrapperCommandTransaction, which
    /// hides the base members; one public member on an implementing class satisfies both
    /// declarations.
    /// </summary>
    public interface IHartCommandTransaction : IWrapperCommandTransaction
    {
        WrapperCommandOperation Operation { get; }

        uint RequestItemCount { get; }

        WrapperReference GetRequestDataItemReference([In] uint Index);

        uint ReplyItemCount { get; }

        WrapperReference GetReplyDataItemReference([In] uint Index);

        uint CommandNumber { get; }
    }

    public interface IWrapperArgument
    {
        WrapperArgumentTypeEnumerations GetArgumentType();
    }

    /// <summary>
    /// Status is reported twice over: once for the whole response through the returned struct, and
    /// once per row through the erReturn out parameter of GetAttributeRow.
    /// </summary>
    [ComImport]
    [Guid("A8729FC7-C251-4006-978E-422585CB8051")]
    public interface IWrapperAttributeResponse
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        EddWrapperErrorStruct GetAttributeResponseStatus();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        uint GetAttributeCount();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetAttributeRow(
            [In] uint nIndex,
            out WrapperAttributeEnum attrEnum,
            [MarshalAs(UnmanagedType.Interface)] out WrapperValueArgument value,
            out EddWrapperErrorStruct erReturn);
    }

    public interface IWrapperBuiltinArgumentList
    {
        uint GetArgumentCount();

        void GetArgument(
            uint nIndex,
            out WrapperArgument argList);
    }

    public interface IWrapperBuiltinReferenceArgument : IWrapperArgument
    {
        WrapperArgumentTypeEnumerations GetArgumentType();

        void GetReference(out WrapperReference reference);
    }

    public interface IWrapperBuiltinUIResponseArgument : IWrapperArgument
    {
        WrapperArgumentTypeEnumerations GetArgumentType();

        void GetUIBuiltinResponseCallback(
            out WrapperBuiltinUIResponseCallback ackCallback);
    }

    public interface IWrapperCommandTransaction
    {
        string Name { get; }

        WrapperCommandOperation Operation { get; }

        uint CommandItemId { get; }

        uint RequestItemCount { get; }

        WrapperReference GetRequestDataItemReference([In] uint Index);

        uint ReplyItemCount { get; }

        WrapperReference GetReplyDataItemReference([In] uint Index);
    }

    [ComImport]
    [Guid("F7FA1F57-5132-41BF-87C6-6DD5B5432BC5")]
    public interface IWrapperDefaultValue
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void GetReference([MarshalAs(UnmanagedType.Interface)] out WrapperReference dvReference);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetValue([MarshalAs(UnmanagedType.Interface)] out WrapperValueArgument value);
    }

    [ComImport]
    [Guid("68440AE3-004F-421C-9D74-156F5F9DB340")]
    public interface IWrapperDefaultValues
    {
        /// <summary>
        /// Unlike the other count getters here, the count comes back through an out parameter and
        /// not as the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void GetDefaultValueCount(out uint count);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetDefaultValue(
            [In] uint Index,
            [MarshalAs(UnmanagedType.Interface)] out WrapperDefaultValue dv);
    }

    public interface IWrapperImageData
    {
        string Path { get; }

        object Data { get; }
    }

    /// <summary>
    /// COM interop builds a ComImport vtable only from members the interface declares itself, so
    /// GetArgumentType is redeclared here at DispId 1 even though the inherited managed interfaces
    /// already declare it.
    /// </summary>
    [ComImport]
    [Guid("ECEAADC0-BCB1-44FF-9BD0-85E761E6F708")]
    public interface IWrapperLONGLONGArgument : IWrapperValueArgument, IWrapperArgument
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        WrapperArgumentTypeEnumerations GetArgumentType();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        long GetLONGLONG();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void SetLONGLONG([In] long value);
    }

    public interface IWrapperMethodCallback
    {
        void MethodCallback(WrapperMethodAsyncResult result);
    }

    public interface IWrapperReference
    {
        ItemType GetResolvedItemType();

        uint GetReferenceKeyCount();

        void GetReferenceKeyRow(
            uint nIndex,
            out uint itemId,
            out ItemType type);

        uint GetFeatureRowCount();

        /// <summary>
        /// Feature rows are read by count plus index, and definedness comes back as an int out
        /// parameter; GetFeature instead looks one feature up by type and returns an int next to
        /// the value.
        /// </summary>
        void GetFeatureRow(
            uint nIndex,
            out WrapperFeatureTypeEnum featureType,
            out WrapperValueArgument value,
            out int defined);

        int GetFeature(
            WrapperFeatureTypeEnum featureType,
            out WrapperValueArgument value);
    }

    [ComImport]
    [Guid("4A4D51EF-0519-452B-9350-78202BEA3BC0")]
    public interface IWrapperReferenceList
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        uint GetChildCount();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetChildReference(
            [In] uint nIndex,
            [MarshalAs(UnmanagedType.Interface)] out WrapperReference refList);
    }

    /// <summary>
    /// Same slot layout as IWrapperLONGLONGArgument, with ulong in place of long in the getter and
    /// setter.
    /// </summary>
    [ComImport]
    [Guid("1F3B03B4-D885-41E9-9EAA-E8471C6C9A23")]
    public interface IWrapperULONGLONGArgument : IWrapperValueArgument, IWrapperArgument
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        WrapperArgumentTypeEnumerations GetArgumentType();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        ulong GetULONGLONG();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void SetULONGLONG([In] ulong value);
    }

    public interface IWrapperValueArgument : IWrapperArgument
    {
        WrapperArgumentTypeEnumerations GetArgumentType();
    }

    public interface IWrapperVariantArgument : IWrapperValueArgument, IWrapperArgument
    {
        WrapperArgumentTypeEnumerations GetArgumentType();

        object GetVariant();

        void SetVariant(object value);
    }

    /// <summary>
    /// The property getters carry the MethodImpl and DispId attributes themselves; Description is
    /// marshalled as a BSTR, the string type COM uses.
    /// </summary>
    [ComImport]
    [Guid("72B7F3CB-ABBA-4BD5-ABF8-8D99DC9F4FD1")]
    public interface IWrapperVector
    {
        [DispId(1)]
        uint ItemCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        [DispId(2)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WrapperReference GetVectorItem([In] uint Index);
    }

    [ComImport]
    [Guid("44231E0B-6744-445C-BA60-1F0DB8B4CE8A")]
    public interface IWrapperVectors
    {
        [DispId(1)]
        uint VectorCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        /// <summary>
        /// The vector comes back as a COM interface pointer chosen by a uint index, and VectorCount
        /// gives the count of vectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WrapperVector GetVector([In] uint Index);
    }

    /// <summary>
    /// Same Pack = 4 sequential layout as EddWrapperErrorStruct: _itemId at offset 0 and _itemType
    /// at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [DebuggerDisplay("ItemId = {_itemId}, ItemType = {_itemType}")]               
    public struct ItemSpec
    {
        public uint _itemId;
        public ItemType _itemType;
    }
}

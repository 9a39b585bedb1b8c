/*
 * Declares the managed bindings to a native Windows library, plus the callback signatures the
 * library can call back through. A caller gets an opaque instance pointer from the create
 * function. It passes that pointer as the first argument to every other call except the free
 * function, and gives it to the dispose function when finished. Most queries exchange serialized
 * ProtoWrapperArgument requests and responses by reference. They return void and report failure
 * only through an EddWrapperErrorStruct and an integer code. The setup call registers four managed
 * delegates as native function pointers. The asynchronous action calls pass a completion callback
 * and a WrapperMethodAsyncResultInterop that is common to the begin, end and cancel calls.
 */
namespace EddWrapper
{
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using EddWrapperXP.Interop.Proxy.pInvoke.shared.Async;
    using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds only a constant, delegate types and static extern declarations, with no instance
    /// state. The lifetime of each native instance, and any serialization of calls made on it, is
    /// left to the code that calls these methods.
    /// </summary>
    public class PInvokeSignatures
    {
        /// <summary>
        /// The runtime looks up this file with the normal DLL search on the first call to any
        /// import below. If the file cannot be found, that call throws DllNotFoundException. If an
        /// EntryPoint string is not exported, the call throws EntryPointNotFoundException. Every
        /// import uses this constant, so changing it moves all of them at once.
        /// </summary>
        public const string DllName = "EddWrapperXP.CApi.Windows.dll";

        #region delegates

        /// <summary>
        /// Callback that the setup call hands to native code as a function pointer. The native side
        /// passes a uint call handle, an enumeration choosing the builtin, and the argument list by
        /// reference. The managed implementation can therefore read the arguments and write results
        /// back into the same structure before it returns a completion code. The type has no
        /// UnmanagedFunctionPointer attribute, so it uses the platform default convention, which on
        /// Windows is StdCall, the same as the imports.
        /// </summary>
        public delegate WrapperBuiltinCompletionReturnCode BuiltinSupportCallbackExecuteBuiltinDelegate(uint callHandle, WrapperBuiltinEnumerations wrapperBuiltinEnum, ref WrapperBuiltinArgumentListInterop argumentList);

        /// <summary>
        /// Value lookup callback. type, size and pErCode are out parameters, so the implementation
        /// must assign each of them on every path, including failure paths. protoValueData comes in
        /// by ref and may be filled in place. size is a ushort, so a value longer than 65535 cannot
        /// be reported; in an unchecked context, (ushort)70000 becomes 4464. The int return and
        /// pErCode are the only ways to report failure. An exception that escapes the delegate
        /// would unwind into native frames, so implementations should catch errors and turn them
        /// into these codes.
        /// </summary>
        public delegate int ParamValueCallbackGetValueDelegate(WrapperReferenceInterop referenceInterop, ref WrapperWorkspaceInformation wsInfo, out ParamType type, out ushort size, ref ProtoWrapperArgument protoValueData, out int pErCode);

        /// <summary>
        /// Logging callback. The message arrives as a serialized ProtoWrapperArgument by reference,
        /// together with a trace event level. It returns void, so the native side learns nothing
        /// about whether the message was written.
        /// </summary>
        public delegate void WrapperLoggerLogDelegate(ref ProtoWrapperArgument LogMessagePack, WrapperTraceEventTypeEnum wrapperTraceEventType);

        /// <summary>
        /// Takes the same inputs as the logging callback but returns a decision. A bool return on a
        /// delegate marshals by default as a four-byte Win32 BOOL, so the native declaration must
        /// expect a 32-bit value: zero is read as false and any nonzero value as true.
        /// </summary>
        public delegate bool WrapperLoggerShouldLogDelegate(ref ProtoWrapperArgument logMessagePack, WrapperTraceEventTypeEnum wrapperTraceEventType);

        /// <summary>
        /// Completion callback for the asynchronous action calls. It receives by reference the same
        /// async-result structure type that the begin, end and cancel imports pass.
        /// </summary>
        public delegate void Wrapper_Method_Callback(ref WrapperMethodAsyncResultInterop asyncResult);

        #endregion

        #region EddWrapper functions

        /// <summary>
        /// Returns an opaque pointer to a new native instance. It is a plain IntPtr rather than a
        /// SafeHandle, so nothing releases it automatically. A caller that drops the pointer
        /// without disposing it leaves the native instance allocated.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_EddWrapperObject_CreateInstance")]
        public static extern IntPtr EddWrapperXP_EddWrapperObject_CreateInstance();

        /// <summary>
        /// Releases an instance made by the create import. The handle is a raw IntPtr, so after
        /// this call any copy of it is dangling. Passing it to another import, or disposing it a
        /// second time, hands freed memory to native code; callers should clear their copy once
        /// this returns. On 64-bit Windows the runtime ignores the StdCall setting used throughout
        /// this class. On 32-bit Windows it must match the export, or the stack is left unbalanced
        /// after each call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_EddWrapperObject_DisposeInstance")]
        public static extern void EddWrapperXP_EddWrapperObject_DisposeInstance(IntPtr pEddWrapperXP);

        /// <summary>
        /// Configures an instance with the protocol, four callbacks and a serialized request. The
        /// marshaler builds each function pointer from its delegate but does not keep the delegate
        /// alive. If the native side keeps these pointers after the call returns, the caller must
        /// hold references to all four delegate objects, for example in fields, for as long as the
        /// instance exists. Otherwise the garbage collector may reclaim them, and a later callback
        /// would run into collected code. eddWrapperError is passed by ref, so its current contents
        /// are marshaled in as well as out, unlike the out error structs in the later imports.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_CreateEx")]
        public static extern void EddWrapperXP_CreateEx(IntPtr pEddWrapperXP,
                                                        CommProtocol protocol,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]ParamValueCallbackGetValueDelegate paramValueCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]BuiltinSupportCallbackExecuteBuiltinDelegate builtinExecuteCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]WrapperLoggerShouldLogDelegate shouldLogCallback,
                                                        [MarshalAs(UnmanagedType.FunctionPtr)]WrapperLoggerLogDelegate logCallback,
                                                        ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                        ref EddWrapperErrorStruct eddWrapperError,
                                                        out int pErCode);


        /// <summary>
        /// One of the two imports here that take plain scalars instead of a serialized request: a
        /// signed block instance, a uint item id, workspace information by ref, and a raw pointer
        /// for the language name. Because languageName is an IntPtr, the caller owns that memory,
        /// must keep it valid for the whole call, and frees it afterwards with whatever allocated
        /// it. The offset comes back as a ushort, so it ranges from 0 to 65535.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetParamOffsetEx")]
        public static extern void EddWrapperXP_GetParamOffsetEx(IntPtr pEddWrapperXP,
                                                                int blockInstance,
                                                                uint itemId,
                                                                ref WrapperWorkspaceInformation wsInfo,
                                                                IntPtr languageName,
                                                                out ushort offset,
                                                                out EddWrapperErrorStruct erReturn,
                                                                out int pErCode);

        /// <summary>
        /// Both ProtoWrapperArgument structures go by ref. request carries the serialized input,
        /// and response is a structure the caller owns and reads after the call returns. Unlike
        /// most imports that follow, this one has no EddWrapperErrorStruct output, so pErCode is
        /// its only failure report.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetAttributesEx")]
        public static extern void EddWrapperXP_GetAttributesEx(IntPtr pEddWrapperXP,
                                                               ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                               ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                               out int pErCode);

        /// <summary>
        /// Shows the shape most of the following imports share: instance pointer, request and
        /// response by ref, then an error structure and an integer code as out parameters. C#
        /// requires no initial value for the two out parameters. The return type is void, so the
        /// caller has to inspect both of them after every call before trusting the response.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetItemByIdEx")]
        public static extern void EddWrapperXP_GetItemByIdEx(IntPtr pEddWrapperXP,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                             out EddWrapperErrorStruct erReturn,
                                                             out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetChildrenEx")]
        public static extern void EddWrapperXP_GetChildrenEx(IntPtr pEddWrapperXP,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                             out EddWrapperErrorStruct erReturn,
                                                             out int pErCode);

        /// <summary>
        /// The response is passed by ref, which marshals both ways. If one response structure is
        /// reused across calls, its earlier contents are sent in too, and whatever the native side
        /// leaves untouched stays from the previous call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetUpdateParameterIdsEx")]
        public static extern void EddWrapperXP_GetUpdateParameterIdsEx(IntPtr pEddWrapperXP,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                       out EddWrapperErrorStruct erReturn,
                                                                       out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetGridVectorsEx")]
        public static extern void EddWrapperXP_GetGridVectorsEx(IntPtr pEddWrapperXP,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                out EddWrapperErrorStruct erReturn,
                                                                out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetImageDataEx")]
        public static extern void EddWrapperXP_GetImageDataEx(IntPtr pEddWrapperXP,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                              out EddWrapperErrorStruct erReturn,
                                                              out int pErCode);

        /// <summary>
        /// Uses the parameter name self for the same instance pointer the other imports call
        /// pEddWrapperXP. By default an out bool in a P/Invoke signature marshals as a four-byte
        /// Win32 BOOL, so the native export must write a full 32-bit value. itemId is a uint,
        /// covering 0 through 4294967295.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_DoesItemExist")]
        public static extern void EddWrapperXP_DoesItemExist(IntPtr self,
                                                             uint itemId,
                                                             out bool exist,
                                                             out EddWrapperErrorStruct erReturn,
                                                             out int pErCode);

        /// <summary>
        /// Takes its query inside a serialized request instead of a single uint, and returns the
        /// answer in the response instead of an out bool. Any number of items can therefore be
        /// checked in one native call, with failures reported through the usual error outputs.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_DoItemsExistEx")]
        public static extern void EddWrapperXP_DoItemsExistEx(IntPtr self,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                              out EddWrapperErrorStruct erReturn,
                                                              out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetRelationWatchParameterIdsEx")]
        public static extern void EddWrapperXP_GetRelationWatchParameterIdsEx(IntPtr pEddWrapperXP,
                                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                              out EddWrapperErrorStruct erReturn,
                                                                              out int pErCode);

        /// <summary>
        /// Here type and size come back inside the serialized response. The value callback, by
        /// contrast, returns them as separate out parameters with size limited to a ushort.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetParamTypeAndSizeEx")]
        public static extern void EddWrapperXP_GetParamTypeAndSizeEx(IntPtr pEddWrapperXP,
                                                                     ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                     ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                     out EddWrapperErrorStruct erReturn,
                                                                     out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetTemplateDefaultValuesEx")]
        public static extern void EddWrapperXP_GetTemplateDefaultValuesEx(IntPtr pEddWrapperXP,
                                                                          ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                          ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                          out EddWrapperErrorStruct erReturn,
                                                                          out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetWriteAsOneSetEx")]
        public static extern void EddWrapperXP_GetWriteAsOneSetEx(IntPtr pEddWrapperXP,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                  out EddWrapperErrorStruct erReturn,
                                                                  out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetMethodSetEx")]
        public static extern void EddWrapperXP_GetMethodSetEx(IntPtr pEddWrapperXP,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                              out EddWrapperErrorStruct erReturn,
                                                              out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetTemplateSetEx")]
        public static extern void EddWrapperXP_GetTemplateSetEx(IntPtr pEddWrapperXP,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                out EddWrapperErrorStruct erReturn,
                                                                out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetUnitsIdEx")]
        public static extern void EddWrapperXP_GetUnitsIdEx(IntPtr pEddWrapperXP,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                            out EddWrapperErrorStruct erReturn,
                                                            out int pErCode);

        /// <summary>
        /// This import and the other set queries around it marshal the same ProtoWrapperArgument
        /// type with the same parameter pattern. Any change to that structure's managed layout
        /// affects all of them at once, and the layout must stay identical to the native
        /// definition, or every call passes misread fields.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetParameterSetEx")]
        public static extern void EddWrapperXP_GetParameterSetEx(IntPtr pEddWrapperXP,
                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                 out EddWrapperErrorStruct erReturn,
                                                                 out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCriticalParameterSetEx")]
        public static extern void EddWrapperXP_GetCriticalParameterSetEx(IntPtr pEddWrapperXP,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                         out EddWrapperErrorStruct erReturn,
                                                                         out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetReferenceArraySetEx")]
        public static extern void EddWrapperXP_GetReferenceArraySetEx(IntPtr pEddWrapperXP,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                      out EddWrapperErrorStruct erReturn,
                                                                      out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetBlockSetEx")]
        public static extern void EddWrapperXP_GetBlockSetEx(IntPtr pEddWrapperXP,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                             out EddWrapperErrorStruct erReturn,
                                                             out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCollectionSetEx")]
        public static extern void EddWrapperXP_GetCollectionSetEx(IntPtr pEddWrapperXP,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                  out EddWrapperErrorStruct erReturn,
                                                                  out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetFileSetEx")]
        public static extern void EddWrapperXP_GetFileSetEx(IntPtr pEddWrapperXP,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                            out EddWrapperErrorStruct erReturn,
                                                            out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetListSetEx")]
        public static extern void EddWrapperXP_GetListSetEx(IntPtr pEddWrapperXP,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                            ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                            out EddWrapperErrorStruct erReturn,
                                                            out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetRefreshRelationSetEx")]
        public static extern void EddWrapperXP_GetRefreshRelationSetEx(IntPtr pEddWrapperXP,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                       out EddWrapperErrorStruct erReturn,
                                                                       out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetUnitRelationSetEx")]
        public static extern void EddWrapperXP_GetUnitRelationSetEx(IntPtr pEddWrapperXP,
                                                                    ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                    ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                    out EddWrapperErrorStruct erReturn,
                                                                    out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetParameterListSetEx")]
        public static extern void EddWrapperXP_GetParameterListSetEx(IntPtr pEddWrapperXP,
                                                                     ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                     ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                     out EddWrapperErrorStruct erReturn,
                                                                     out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCommandListEx")]
        public static extern void EddWrapperXP_GetCommandListEx(IntPtr pEddWrapperXP,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                out EddWrapperErrorStruct erReturn,
                                                                out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCommandTransactionEx")]
        public static extern void EddWrapperXP_GetCommandTransactionEx(IntPtr pEddWrapperXP,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                       ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                       out EddWrapperErrorStruct erReturn,
                                                                       out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCommandItemIdByNumberEx")]
        public static extern void EddWrapperXP_GetCommandItemIdByNumberEx(IntPtr pEddWrapperXP,
                                                                          ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                          ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                          out EddWrapperErrorStruct erReturn,
                                                                          out int pErCode);

        /// <summary>
        /// Only the EntryPoint string has to match the exported symbol exactly. The managed method
        /// name is free, so a long export name can be given a shorter C# name without affecting the
        /// binding.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCmdTransactionResponseCodeDefinitionEx")]
        public static extern void EddWrapperXP_GetCmdTransactionResponseCodeDefinitionEx(IntPtr pEddWrapperXP,
                                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                                         out EddWrapperErrorStruct erReturn,
                                                                                         out int pErCode);

        /// <summary>
        /// Starts an asynchronous action and returns only pErCode, with no EddWrapperErrorStruct.
        /// If the native side calls callbackFunc after this import returns, the delegate passed
        /// here must stay referenced until that callback has run, or it may be collected first.
        /// asyncResultInterop is passed by ref, and the same structure type is what the end and
        /// cancel imports take. This is how the state of one operation can be carried between these
        /// calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_BeginInvokeActionEx")]
        public static extern void EddWrapperXP_BeginInvokeActionEx(IntPtr pEddWrapperXP,
                                                                   ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                   [MarshalAs(UnmanagedType.FunctionPtr)]Wrapper_Method_Callback callbackFunc,
                                                                   ref WrapperMethodAsyncResultInterop asyncResultInterop,
                                                                   out int pErCode);

        /// <summary>
        /// Has the same parameters as the plain action import and differs only in its entry point.
        /// The same calling code, and the same callback and async-result handling, can therefore
        /// target either one.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_BeginInvokeVariableActionEx")]
        public static extern void EddWrapperXP_BeginInvokeVariableActionEx(IntPtr pEddWrapperXP,
                                                                           ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                           [MarshalAs(UnmanagedType.FunctionPtr)]Wrapper_Method_Callback callbackFunc,
                                                                           ref WrapperMethodAsyncResultInterop asyncResultInterop,
                                                                           out int pErCode);

        /// <summary>
        /// Takes the request, the response and the async-result structure, and has no error
        /// structure. pErCode and the contents of the response are the only results; the structure
        /// comes back through ref and may have been updated.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_EndActionEx")]
        public static extern void EddWrapperXP_EndActionEx(IntPtr pEddWrapperXP,
                                                           ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                           ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                           ref WrapperMethodAsyncResultInterop asyncResultInterop,
                                                           out int pErCode);

        /// <summary>
        /// Has no response parameter. After a cancel, the only information returned is pErCode and
        /// whatever the native side writes back into asyncResultInterop through the ref.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_CancelActionEx")]
        public static extern void EddWrapperXP_CancelActionEx(IntPtr pEddWrapperXP,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                              ref WrapperMethodAsyncResultInterop asyncResultInterop,
                                                              out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetHeaderInformationEx")]
        public static extern void EddWrapperXP_GetHeaderInformationEx(IntPtr pEddWrapperXP,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                      out EddWrapperErrorStruct erReturn,
                                                                      out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetAxisMinMaxEx")]
        public static extern void EddWrapperXP_GetAxisMinMaxEx(IntPtr pEddWrapperXP,
                                                               ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                               ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                               out EddWrapperErrorStruct erReturn,
                                                               out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetParameterMemberNameByParamIdEx")]
        public static extern void EddWrapperXP_GetParameterMemberNameByParamIdEx(IntPtr pEddWrapperXP,
                                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                                 out EddWrapperErrorStruct erReturn,
                                                                                 out int pErCode);

        /// <summary>
        /// The count is returned inside the serialized response, not as an out integer. It should
        /// be read only after pErCode and erReturn have been checked, since the void return says
        /// nothing about success.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetListCountEx")]
        public static extern void EddWrapperXP_GetListCountEx(IntPtr pEddWrapperXP,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                              ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                              out EddWrapperErrorStruct erReturn,
                                                              out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetItemIdFromSymbolNameEx")]
        public static extern void EddWrapperXP_GetItemIdFromSymbolNameEx(IntPtr pEddWrapperXP,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                         out EddWrapperErrorStruct erReturn,
                                                                         out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetSymbolNameFromItemIdEx")]
        public static extern void EddWrapperXP_GetSymbolNameFromItemIdEx(IntPtr pEddWrapperXP,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                         ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                         out EddWrapperErrorStruct erReturn,
                                                                         out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_AddFFBlocksEx")]
        public static extern void EddWrapperXP_AddFFBlocksEx(IntPtr pEddWrapperXP,
                                                             ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                             ref  EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                             out EddWrapperErrorStruct erReturn,
                                                             out int pErCode);

        /// <summary>
        /// Like the variable-list import below, this entry point has no Ex suffix in its exported
        /// name. The EntryPoint string must follow the export exactly, so this name cannot be
        /// aligned with the rest on the managed side alone.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetFFTopLevelMenus")]
        public static extern void EddWrapperXP_GetFFTopLevelMenus(IntPtr pEddWrapperXP,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                  ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                  out EddWrapperErrorStruct erReturn,
                                                                  out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetVariableListById")]
        public static extern void EddWrapperXP_GetVariableListById(IntPtr pEddWrapperXP,
                                                                   ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                   ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                   out EddWrapperErrorStruct erReturn,
                                                                   out int pErCode);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetCharacteristicsItemIdByBlockEx")]
        public static extern void EddWrapperXP_GetCharacteristicsItemIdByBlockEx(IntPtr pEddWrapperXP,
                                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                                 ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                                 out EddWrapperErrorStruct erReturn,
                                                                                 out int pErCode);

        /// <summary>
        /// No string crosses this boundary directly. Any text travels inside the serialized request
        /// and response, so its encoding is settled by that payload and not by this signature's
        /// marshaling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_GetStringTranslationEx")]
        public static extern void EddWrapperXP_GetStringTranslationEx(IntPtr pEddWrapperXP,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument request,
                                                                      ref EddWrapperXP.Interop.Proxy.pInvoke.Serializers.ProtoWrapperArgument response,
                                                                      out EddWrapperErrorStruct erReturn,
                                                                      out int pErCode);

        /// <summary>
        /// Takes a single raw pointer and returns nothing. Whatever pointer is passed here must
        /// come from an allocation this library is able to release. Once freed, it must not be
        /// released again through another allocator such as Marshal.FreeHGlobal, and it must not be
        /// used afterwards.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = "EddWrapperXP_Free")]
        public static extern void EddWrapperXP_Free(IntPtr ptr);

        #endregion
    }
}

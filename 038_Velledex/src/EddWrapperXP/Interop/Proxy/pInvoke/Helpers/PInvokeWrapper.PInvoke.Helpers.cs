using System;
using System.Runtime.InteropServices;
using EddWrapper;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using Velledex.CCS.Configuration.EddWrapper.Interop;


namespace EddWrapperXP.Interop.Proxy.pInvoke.Helpers
{



    /// <summary>
    /// Delegate types for calls that need Protobuf as a
    /// parameter and have to be called with PInvoke.
    /// Note: PInvoke utilizes the internal structure
    ///  ProtoWrapperArgument to share memory with
    ///  the protobuf data.
    /// </summary>
    /// <param name="pWrapper">Pointer to a wrapper object.</param>
    /// <param name="request">Request in the protobuf format.</param>
    /// <param name="response">Result in the protobuf format.</param>
    internal delegate void ProtobufPInvokeCall(
        IntPtr pWrapper,
        ref ProtoWrapperArgument request,
        ref ProtoWrapperArgument response,
        out EddWrapperErrorStruct erReturn,
        out int pErCode);

    /// <summary>
    /// The async variants report only an int code, with no error struct; the outcome is written
    /// into asyncResultInterop.
    /// </summary>
    internal delegate void ProtobufAsyncPinvokeCall(
        IntPtr pWrapper,
        ref ProtoWrapperArgument request,
        ref WrapperMethodAsyncResultInterop asyncResultInterop,
        out int pErCode);

    /// <summary>
    /// Like the async call above, but the native side also fills a response buffer.
    /// </summary>
    internal delegate void ProtobufAsyncPInvokeCallWithResponse(
        IntPtr pWrapper,
        ref ProtoWrapperArgument request,
        ref ProtoWrapperArgument response,
        ref WrapperMethodAsyncResultInterop asyncResultInterop,
        out int pErCode);

    /// <summary>
    /// The delegate is passed as a raw function pointer, so the managed instance must stay
    /// reachable while native code may still call it; if it is garbage-collected, the callback
    /// crashes.
    /// </summary>
    internal delegate void ProtobufAsyncPInvokeCallWithCallback(
        IntPtr pWrapper,
        ref ProtoWrapperArgument request,
        [MarshalAs(UnmanagedType.FunctionPtr)] PInvokeSignatures.Wrapper_Method_Callback callbackFunc,
        ref WrapperMethodAsyncResultInterop asyncresultInterop,
        out int pErCode);
}


namespace EddWrapperXP.Interop.Proxy.pInvoke.Helpers
{
    /// <summary>
    /// Registers and gets delegates.
    /// </summary>
    /// <typeparam name="TDelegateType">Type of a delegate.</typeparam>
    internal interface IAsyncCallManager<TDelegateType>
    {
        /// <summary>
        /// Delegates are keyed by Type, so there is at most one entry per key type.
        /// </summary>
        TDelegateType Get<TKey>(TKey key)
            where TKey : Type;

        void EnsureRegistered<TKey, TValue>(TKey key, TValue value)
            where TKey : Type;
    }
}

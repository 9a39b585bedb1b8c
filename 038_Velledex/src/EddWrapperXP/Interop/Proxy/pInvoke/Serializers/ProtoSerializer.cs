/*
 * Moves protobuf messages across the native boundary. A response buffer owned by native code is
 * parsed into a managed message and later released through the deleter function it carries.
 * Request types are resolved to their registered native delegates through the call managers.
 * Parsing reads the native memory in place, so ConvertRawResponseToProtobuf must run before
 * RunNativeDeleter on the same argument.
 */
using System;
using System.Runtime.InteropServices;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers;
using Google.Protobuf;
using System.IO;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Serializers
{
    public static class ProtoSerializer
    {
        public static T Deserialize<T>(Stream response) where T : IMessage<T>, new()
        {
            // The parser creates each message through the new() constraint and reads the whole
            // stream.
            var parser = new MessageParser<T>(() => new T());

            return parser.ParseFrom(response);
        }

        public static unsafe void ConvertRawResponseToProtobuf<TResponse>(ref ProtoWrapperArgument protoWrapperArgument, out TResponse protoResponse)
            where TResponse : IMessage<TResponse>, new()
        {
            // A missing native buffer means an empty response, so a default message is returned
            // rather than null.
            if (protoWrapperArgument.pData == IntPtr.Zero)
            {
                protoResponse = new TResponse();
                return;
            }
            // The stream points directly at the native buffer without copying, with ulSize as its
            // length, so the bytes must stay valid until parsing finishes.
            var msgStream = new UnmanagedMemoryStream((byte*)protoWrapperArgument.pData.ToPointer(), protoWrapperArgument.ulSize.ToUInt32());
            protoResponse = Deserialize<TResponse>(msgStream);
        }

        public static void RunNativeDeleter(ref ProtoWrapperArgument dataStruct)
        {
            // Nothing is freed unless both the data pointer and the deleter pointer are set. pData
            // is not cleared afterwards, so the struct must not be read or deleted again after
            // this call.
            if (dataStruct.pData != IntPtr.Zero && dataStruct.deleter != IntPtr.Zero)
            {
                var deleter = Marshal.GetDelegateForFunctionPointer<Deleter>(dataStruct.deleter);
                deleter(dataStruct.pData);
            }
        }

        private static void CallPInvokeMethod(
            Type protoRequestType,
            IntPtr eddWrapperSelf,
            ProtoWrapperArgument requestWrapper,
            ref ProtoWrapperArgument responseWrapper,
            out EddWrapperErrorStruct erReturn, out int pErCode)
        {
            // Throws EddWrapperXPException when no synchronous delegate has been registered for
            // the request type.
            var pinvokeCall = ProtobufCallManager.Instance.Get(protoRequestType);
            pinvokeCall(eddWrapperSelf, ref requestWrapper, ref responseWrapper, out erReturn, out pErCode);

        }

        private static void CallAsyncPInvokeMethod(
            Type protoRequestType,
            IntPtr eddWrapperSelf,
            ProtoWrapperArgument requestWrapper,
            ref WrapperMethodAsyncResultInterop asyncResultInterop,
            EddWrapper.PInvokeSignatures.Wrapper_Method_Callback asyncCallback,
            out int pErCode)
        {
            // Each async overload uses the registry whose delegate signature matches its
            // arguments: this one passes a callback, the next a response buffer, and the last
            // neither.
            var pinvokeCall = ProtobufAsyncCallWithCallbackManager.Instance.Get(protoRequestType);
            pinvokeCall(eddWrapperSelf, ref requestWrapper, asyncCallback, ref asyncResultInterop, out pErCode);
        }
        private static void CallAsyncPInvokeMethod(
            Type protoRequestType,
            IntPtr eddWrapperSelf,
            ProtoWrapperArgument requestWrapper,
            ref ProtoWrapperArgument responseWrapper,
            ref WrapperMethodAsyncResultInterop asyncResultInterop,
            out int pErCode)
        {
            var pinvokeCall = ProtobufAsyncCallWithProtoResponseManager.Instance.Get(protoRequestType);
            pinvokeCall(eddWrapperSelf, ref requestWrapper, ref responseWrapper, ref asyncResultInterop, out pErCode);
        }

        private static void CallAsyncPInvokeMethod(
            Type protoRequestType,
            IntPtr eddWrapperSelf,
            ProtoWrapperArgument requestWrapper,
            ref WrapperMethodAsyncResultInterop asyncResultInterop,
            out int pErCode)
        {
            var pinvokeCall = ProtobufAsyncCallManager.Instance.Get(protoRequestType);
            pinvokeCall(eddWrapperSelf, ref requestWrapper, ref asyncResultInterop, out pErCode);
        }
    }
}

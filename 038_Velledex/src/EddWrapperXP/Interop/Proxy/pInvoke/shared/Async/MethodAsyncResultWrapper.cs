using System.Runtime.InteropServices;
using EddWrapper;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Async
{
    /// <summary>
    /// Managed view of a native method async result. Each call goes through the function table the
    /// engine filled in; values cross as the WrapperMethodAsyncResult_* messages. The table is kept
    /// so that EndAction and CancelAction can hand the same result back to the engine.
    /// </summary>
    internal class MethodAsyncResultWrapper : WrapperMethodAsyncResult
    {
        private MethodAsyncResultWrapper(WrapperMethodAsyncResultInterop interop)
        {
            Interop = interop;
        }

        internal WrapperMethodAsyncResultInterop Interop { get; }

        public static WrapperMethodAsyncResult Unwrap(WrapperMethodAsyncResultInterop interop, IWrapperLogger logger)
        {
            return new MethodAsyncResultWrapper(interop);
        }

        public object GetEndResult()
        {
            var message = Read<EddWrapperXProto.WrapperMethodAsyncResult_GetEndResult>(Interop.GetEndResult);
            return new WrapperVariantArgumentClass(message.EndResult).GetVariant();
        }

        public object GetAsyncState()
        {
            var message = Read<EddWrapperXProto.WrapperMethodAsyncResult_GetAsyncState>(Interop.GetAsyncState);
            return new WrapperVariantArgumentClass(message.AsyncState).GetVariant();
        }

        public WrapperValueArgument GetActionValue()
        {
            var message = Read<EddWrapperXProto.WrapperMethodAsyncResult_GetActionValue>(Interop.GetActionValue);
            return WrapperValueArgumentClass.FromType((WrapperArgumentTypeEnumerations)message.ArgumentType, message.ActionValue);
        }

        public int HasActionValue()
        {
            var hasActionValue = Marshal.GetDelegateForFunctionPointer<HasActionValue>(Interop.HasActionValue);
            return hasActionValue(Interop.self);
        }

        public void SetActionValue(WrapperValueArgument pValue)
        {
            var value = pValue.ToProtobuf();
            var message = new EddWrapperXProto.WrapperMethodAsyncResult_SetActionValue
            {
                ActionValue = value.Value,
                ArgumentType = value.ArgumentTypeEnumeration
            };
            var argument = new ProtoWrapperArgument();
            ProtoWrapperArguments.Set(message, ref argument, receiverFrees: false);
            try
            {
                var setActionValue = Marshal.GetDelegateForFunctionPointer<SetActionValue>(Interop.SetActionValue);
                setActionValue(Interop.self, ref argument);
            }
            finally
            {
                ProtoWrapperArguments.Free(ref argument);
            }
        }

        /// <summary>
        /// Calls one getter of the table (the three getters share GetEndResult's shape) and parses
        /// what it filled in; the native buffer is freed once parsed.
        /// </summary>
        private T Read<T>(System.IntPtr getter) where T : Google.Protobuf.IMessage<T>, new()
        {
            var argument = new ProtoWrapperArgument();
            var get = Marshal.GetDelegateForFunctionPointer<GetEndResult>(getter);
            get(Interop.self, ref argument);
            try
            {
                ProtoSerializer.ConvertRawResponseToProtobuf(ref argument, out T message);
                return message;
            }
            finally
            {
                ProtoWrapperArguments.FreeNative(ref argument);
            }
        }
    }
}

using Google.Protobuf;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers
{
    internal partial class Callbacks
    {
        /// <summary>
        /// Hands a callback's answer to the native caller: the message is serialized into a buffer
        /// the caller reads after the callback has returned and frees through the deleter set with
        /// it.
        /// </summary>
        private static void SetCallbackResponse<T>(ref T message, ref ProtoWrapperArgument response) where T : IMessage<T>
        {
            ProtoWrapperArguments.Set(message, ref response, receiverFrees: true);
        }
    }
}

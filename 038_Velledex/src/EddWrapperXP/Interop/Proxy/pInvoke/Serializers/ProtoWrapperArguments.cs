using System;
using System.Runtime.InteropServices;
using Google.Protobuf;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Serializers
{
    /// <summary>
    /// Fills and releases the buffers behind a ProtoWrapperArgument. A buffer managed code hands to
    /// native code is unmanaged memory from AllocHGlobal: either freed here once the native call has
    /// returned (no deleter), or freed by the native receiver through the deleter set with it. A
    /// buffer native code hands out is freed once, through its deleter if it gave one, else through
    /// EddWrapperXP_Free.
    /// </summary>
    internal static class ProtoWrapperArguments
    {
        private static readonly Deleter FreeHGlobal = Marshal.FreeHGlobal;
        private static readonly IntPtr FreeHGlobalPointer = Marshal.GetFunctionPointerForDelegate(FreeHGlobal);

        /// <summary>
        /// Serializes message into a new unmanaged buffer; an empty message gives a null pointer and
        /// size 0. With receiverFrees the deleter is set, and the native receiver owns the buffer.
        /// </summary>
        public static unsafe void Set(IMessage message, ref ProtoWrapperArgument argument, bool receiverFrees)
        {
            int size = message.CalculateSize();
            argument.pData = IntPtr.Zero;
            argument.ulSize = UIntPtr.Zero;
            argument.deleter = IntPtr.Zero;
            if (size == 0)
                return;

            argument.pData = Marshal.AllocHGlobal(size);
            message.WriteTo(new Span<byte>(argument.pData.ToPointer(), size));
            argument.ulSize = (UIntPtr)size;
            if (receiverFrees)
                argument.deleter = FreeHGlobalPointer;
        }

        /// <summary>
        /// Frees a buffer made by Set without a deleter.
        /// </summary>
        public static void Free(ref ProtoWrapperArgument argument)
        {
            if (argument.pData != IntPtr.Zero)
                Marshal.FreeHGlobal(argument.pData);
            argument.pData = IntPtr.Zero;
        }

        /// <summary>
        /// Frees a buffer the native library handed out, after it has been parsed.
        /// </summary>
        public static void FreeNative(ref ProtoWrapperArgument argument)
        {
            if (argument.pData == IntPtr.Zero)
                return;

            if (argument.deleter != IntPtr.Zero)
                ProtoSerializer.RunNativeDeleter(ref argument);
            else
                EddWrapper.PInvokeSignatures.EddWrapperXP_Free(argument.pData);
            argument.pData = IntPtr.Zero;
        }
    }
}

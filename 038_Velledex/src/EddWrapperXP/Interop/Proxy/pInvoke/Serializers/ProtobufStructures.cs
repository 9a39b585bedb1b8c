using System;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Serializers
{
    public delegate void Deleter(IntPtr ptr);

    /// <summary>
    /// A struct that is sent back and forth across
    /// the native boundary. pData points to the serialized protobuf data.
    /// ulSize is the size of that data in bytes.
    /// </summary>
    public ref struct ProtoWrapperArgument
    {
        public IntPtr pData;
        public UIntPtr ulSize;
        /// <summary>
        /// Native function the receiver calls to free pData; it is zero when the sender frees the
        /// buffer itself, as SetArgument does.
        /// </summary>
        public IntPtr deleter;
    }
}

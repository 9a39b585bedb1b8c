/*
 * Adapts a native builtin argument list, received as a WrapperBuiltinArgumentListInterop holding a
 * self pointer and function pointers, to the managed WrapperBuiltinArgumentList API. Each method
 * turns a stored function pointer into a delegate and calls it with the stored self pointer.
 * Values cross the boundary as protobuf-serialized ProtoWrapperArgument buffers. SetArgument
 * serializes into an unmanaged buffer that it frees itself after the call. GetArgument and
 * GetArgumentCount catch exceptions, log them at Error level, and fall back to a None argument or
 * a zero count.
 */
using EddWrapper;
using EddWrapperXP.Interop.Proxy.pInvoke.Helpers;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using Google.Protobuf;
using System;
using System.Runtime.InteropServices;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Async
{
    /// <summary>
    /// The constructor is private, so instances are only obtained through Unwrap.
    /// </summary>
    public class WrapperBuiltinArgumentListUnwrapper : Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinArgumentList, Velledex.CCS.Configuration.EddWrapper.Interop.IWrapperBuiltinArgumentList
    {
        /// <summary>
        /// The interop struct is stored as received; every method reads its self pointer and
        /// function pointers again on each call.
        /// </summary>
        private Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinArgumentListInterop _interop;
        private IWrapperLogger _logger = null!;
        private const string logCategory = "eddWrapper_Debug";

        private WrapperBuiltinArgumentListUnwrapper(Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinArgumentListInterop interop, IWrapperLogger logger)
        {
            this._interop = interop;
            this._logger = logger;
        }



       

        /// <summary>
        /// Each call creates a new adapter around the given struct and logger, and no native
        /// function is invoked until one of the methods below is used.
        /// </summary>
        public static Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinArgumentList Unwrap(
            Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinArgumentListInterop interop,
            IWrapperLogger logger)
        {
            return new WrapperBuiltinArgumentListUnwrapper(interop, logger);
        }

       
       

        /// <inheritdoc/>
        public unsafe void SetArgument(uint nIndex, Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgument argument)
        {
            var setArgument = Marshal.GetDelegateForFunctionPointer<SetListArgument>(this._interop.SetArgument);
            var listArgument = new ProtoWrapperArgument();

            // The argument is converted to a protobuf message first so that its exact serialized
            // size is known before any unmanaged memory is allocated.
            var message = argument!.ToProtobuf();

            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                // The buffer is allocated to exactly the serialized size and written through a
                // span over it. For example, a 12-byte message gets a 12-byte block, and ulSize is
                // set to 12.
                int size = message.CalculateSize();
                pBuffer = Marshal.AllocHGlobal(size);
                Span<byte> span = new Span<byte>(pBuffer.ToPointer(), size);
                message.WriteTo(span);

                listArgument.pData = pBuffer;
                listArgument.ulSize = (UIntPtr)size;
                // A zero deleter leaves ownership with this method, which frees the buffer in
                // finally once setArgument returns. The native side therefore cannot keep pData
                // beyond the call.
                listArgument.deleter = IntPtr.Zero;

                // An empty serialization skips the native call entirely, so index nIndex is left
                // untouched.
                if (listArgument.ulSize.ToUInt32() > 0)
                {
                    setArgument(_interop.self, nIndex, ref listArgument);
                }
            }
            finally
            {
                // The guard covers an exception thrown before or during the allocation, when
                // pBuffer is still zero.
                if (pBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            }
        }

        /// <inheritdoc/>
        public void GetArgument(uint nIndex, out Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgument argument)
        {
            try
            {
                var getArgument = Marshal.GetDelegateForFunctionPointer<GetListArgument>(this._interop.GetArgument);
                var protoArgumentValue = new ProtoWrapperArgument();
                var wrapperReferenceInterop = new WrapperReferenceInterop();
                var wrapperResponseCallbackInterop =
                    new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinUIResponseCallbackInterop();
                // All three outputs start as empty structs. Which one is meaningful depends on the
                // argument type decoded from the protobuf buffer in the next step.
                getArgument(this._interop.self, nIndex, ref protoArgumentValue, ref wrapperReferenceInterop, ref wrapperResponseCallbackInterop);

                EddWrapperXProto.WrapperValueArgument wrapperValue;
                // The raw buffer is parsed into a protobuf WrapperValueArgument, whose
                // ArgumentTypeEnumeration field is cast directly to the managed enumeration to
                // select a branch.
                ProtoSerializer.ConvertRawResponseToProtobuf(ref protoArgumentValue, out wrapperValue);

                Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations argumentType =
                    (Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations)wrapperValue.ArgumentTypeEnumeration;
                switch (argumentType)
                {
                    // The variant, signed 64-bit and unsigned 64-bit types are built from the
                    // protobuf value with FromType.
                    case Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                    case Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeLONGLONG:
                    case Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeULONGLONG:
                        argument = (Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgument)Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgumentClass.FromType(argumentType, wrapperValue.Value);
                        break;

                    // For references the protobuf value is not used; the argument is built from
                    // the reference struct the native call filled, with the same logger passed on.
                    case Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeReference:
                        var reference = WrapperReferenceUnwrapper.Unwrap(wrapperReferenceInterop, _logger);
                        argument = new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinReferenceArgumentClass(reference);
                        break;

                    // The acknowledge callback type wraps the native UI response callback struct,
                    // keeping argumentType on the resulting argument.
                    case Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeAcknowledgeCallback:
                        var responseCallback = new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinUIResponseCallbackClass(wrapperResponseCallbackInterop);
                        argument = new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperBuiltinUIResponseArgumentClass(argumentType, responseCallback);
                        break;
                    // Any other type, including an unrecognized number cast into the enumeration,
                    // yields a None argument rather than an exception.
                    default:
                        argument = new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgumentClass(
                            Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);
                        break;
                }
            }
            catch (Exception e)
            {
                // After logging, the out argument is still assigned a None value, so callers
                // always receive an object even when marshalling or parsing fails.
                _logger.Log(e.ToString(), logCategory, Velledex.CCS.Configuration.EddWrapper.Interop.WrapperTraceEventTypeEnum.Error);
                argument = new Velledex.CCS.Configuration.EddWrapper.Interop.WrapperValueArgumentClass(
                    Velledex.CCS.Configuration.EddWrapper.Interop.WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);
            }
        }

        /// <inheritdoc/>
        public uint GetArgumentCount()
        {
            // Starting at zero makes a failed native call report an empty list.
            uint nCount = 0;
            try
            {
                var getArgumentCount = Marshal.GetDelegateForFunctionPointer<GetArgumentCount>(this._interop.GetArgumentCount);
                nCount = getArgumentCount(this._interop.self);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, Velledex.CCS.Configuration.EddWrapper.Interop.WrapperTraceEventTypeEnum.Error);
            }

            return nCount;
        }
    }
}

/*
 * Bridges native callbacks to managed handler interfaces. Each internal method takes native
 * structs or protobuf-serialized buffers, turns them into managed wrapper objects, calls the
 * matching handler, and then writes results back in a form the native side reads. Parameter values
 * go out as EddWrapperXProto messages passed to SetCallbackResponse. Log messages come in as
 * protobuf buffers that are deserialized and then freed through a native deleter. Builtin calls
 * copy their arguments into a managed list, and after the handler runs, copy selected output slots
 * back into the native list. The method handler starts as null and is set later through
 * SetMethodCallback. VariantHelper turns managed values into VariantXP messages.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using EddWrapper;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using EddWrapperXP.Interop.Proxy.pInvoke.shared.Async;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers
{
    internal partial class Callbacks
    {
        /// <summary>
        /// No-op IWrapperLogger: Log discards its input and ShouldLog returns false for every
        /// message.
        /// </summary>
        private class WrapperLoggerMock : IWrapperLogger
        {
            public void Log(string sMessage, string sCategory, WrapperTraceEventTypeEnum eWrapperEventType) { }

            public bool ShouldLog(string sMessage, string sCategory, WrapperTraceEventTypeEnum eWrapperEventType) { return false; }
        }

        /// <summary>
        /// Handlers used by the callback methods. _paramValueCallback and _builtinCallback are
        /// called without null checks, so they must be set before GetParamValueCallback or
        /// ExecuteBuiltin runs; _methodCallback is checked for null before use.
        /// </summary>
        internal IParamValueCallback _paramValueCallback;
        internal IBuiltinSupportCallback _builtinCallback;
        internal IWrapperMethodCallback _methodCallback;

        internal IWrapperLogger _wrapperLogger;

        /// <summary>
        /// Copies the param-value, builtin and logger handlers from another instance but not its
        /// method handler. The copy needs its own SetMethodCallback before MethodCallback forwards
        /// anything.
        /// </summary>
        public Callbacks(Callbacks callbacks)
        {
            _paramValueCallback = callbacks._paramValueCallback;
            _builtinCallback = callbacks._builtinCallback;
            _wrapperLogger = callbacks._wrapperLogger;
            _methodCallback = null;
        }
        public Callbacks(IParamValueCallback paramValueCallback, IBuiltinSupportCallback builtinCallback, IWrapperLogger wrapperLogger)
        {
            _paramValueCallback = paramValueCallback;
            _builtinCallback = builtinCallback;
            _wrapperLogger = wrapperLogger;
            _methodCallback = null;
        }

        /// <summary>
        /// May be called at any time, also with null; MethodCallback reads the field on each call,
        /// so a new handler takes effect from the next native call.
        /// </summary>
        public void SetMethodCallback(IWrapperMethodCallback methodCallback)
        {
            _methodCallback = methodCallback;
        }

        //
        // GetParamValueCallback
        //
        internal int GetParamValueCallback(WrapperReferenceInterop referenceInterop, ref WrapperWorkspaceInformation wsInfo, out ParamType type, out ushort size, ref ProtoWrapperArgument protoArgumentValueData, out int pErCode)
        {
            //////////////////////////////////////////////////////////////////////////....
            // step 1: unwrap the input arguments 
            WrapperReference reference = WrapperReferenceUnwrapper.Unwrap(referenceInterop, _wrapperLogger);

            // step 2: Make the call to the Wrapper delegate that resides inside the test application
            WrapperValueArgument valueArgument;
            // The handler's code is both the out pErCode and the method's return value; type and
            // size are filled by the handler and passed on to native unchanged.
            pErCode = _paramValueCallback.GetValue(reference, wsInfo, out type, out size, out valueArgument);

            // step 3: Process and wrap the output arguments.
            WrapperArgumentTypeEnumerations argumentType = WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone;
            // A null value argument from the handler is treated as WrapperArgumentTypeNone instead
            // of being dereferenced.
            if (valueArgument != null)
            {
                argumentType = valueArgument.GetArgumentType();
            }

            _wrapperLogger.Log($"Asked for param value using {nameof(this.GetParamValueCallback)}, received WrapperValueArgument of type: {argumentType}.", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);

            // The Variant, ULONGLONG and LONGLONG branches each build an
            // EddWrapperXProto.WrapperValueArgument and pass it with protoArgumentValueData to
            // SetCallbackResponse.
            switch (argumentType)
            {
                case WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                    {
                        // The cast assumes the handler returns a WrapperVariantArgument whenever
                        // it reports the Variant type; any other class throws
                        // InvalidCastException, and this method has no handler for it.
                        object variantObject = ((WrapperVariantArgument)valueArgument).GetVariant();

                        EddWrapperXProto.WrapperValueArgument xpArgument = new EddWrapperXProto.WrapperValueArgument
                        {
                            ArgumentTypeEnumeration = EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant
                        };

                        // A boxed value of any type not listed, such as a short 5 or null, matches
                        // no case, so xpArgument carries the Variant tag with Value left unset.
                        switch (variantObject)
                        {
                            case int asInt: xpArgument.Value = new EddWrapperXProto.VariantXP { VtInt32 = asInt }; break;
                            case long asLong: xpArgument.Value = new EddWrapperXProto.VariantXP { VtInt64 = asLong }; break;
                            case float asFloat: xpArgument.Value = new EddWrapperXProto.VariantXP { VtFloat = asFloat }; break;
                            case double asDouble: xpArgument.Value = new EddWrapperXProto.VariantXP { VtDouble = asDouble }; break;
                            case string asString: xpArgument.Value = new EddWrapperXProto.VariantXP { VtString = asString }; break;
                            case uint asUint: xpArgument.Value = new EddWrapperXProto.VariantXP { VtUint32 = asUint }; break;
                            case ulong asUlong: xpArgument.Value = new EddWrapperXProto.VariantXP { VtUint64 = asUlong }; break;
                            case bool asBool: xpArgument.Value = new EddWrapperXProto.VariantXP { VtBool = asBool }; break;
                            // A byte array becomes a safe array of VT_UI1 elements, each one byte
                            // wide; a 4-byte array gives NumberOfElements 4 and Data holding a
                            // copy of those 4 bytes.
                            case byte[] asByteArray:
                                xpArgument.Value = new EddWrapperXProto.VariantXP();
                                xpArgument.Value.VtSafeArray = new EddWrapperXProto.SafeArrayXP
                                {
                                    VarType = (uint)VariantHelper.VarTypes.VT_UI1,
                                    VarTypeSize = 1,
                                    NumberOfElements = (ulong)asByteArray.Length,
                                    Data = ByteString.CopyFrom(asByteArray),
                                }; break;
                        }

                        _wrapperLogger.Log($"Parameter value: {variantObject}", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);

                        SetCallbackResponse<EddWrapperXProto.WrapperValueArgument>(ref xpArgument, ref protoArgumentValueData);
                        break;
                    }
                case WrapperArgumentTypeEnumerations.WrapperArgumentTypeULONGLONG:
                    {
                        // ULONGLONG maps to VtUint64. The cast assumes the handler's object is a
                        // WrapperULONGLONGArgument whenever it reports this type.
                        var argument = new EddWrapperXProto.WrapperValueArgument
                        {
                            ArgumentTypeEnumeration = EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeUlonglong,
                            Value = new EddWrapperXProto.VariantXP { VtUint64 = ((WrapperULONGLONGArgument)valueArgument).GetULONGLONG() }
                        };

                        _wrapperLogger.Log($"Parameter value: {argument.Value}", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);

                        SetCallbackResponse<EddWrapperXProto.WrapperValueArgument>(ref argument, ref protoArgumentValueData);
                        break;
                    }
                case WrapperArgumentTypeEnumerations.WrapperArgumentTypeLONGLONG:
                    {
                        // LONGLONG maps to VtInt64, with the same assumption about the handler's
                        // object as the ULONGLONG branch.
                        var argument = new EddWrapperXProto.WrapperValueArgument
                        {
                            ArgumentTypeEnumeration = EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeLonglong,
                            Value = new EddWrapperXProto.VariantXP { VtInt64 = ((WrapperLONGLONGArgument)valueArgument).GetLONGLONG() }
                        };

                        _wrapperLogger.Log($"Parameter value: {argument.Value}", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);

                        SetCallbackResponse<EddWrapperXProto.WrapperValueArgument>(ref argument, ref protoArgumentValueData);
                        break;
                    }
                case WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone:
                    {
                        var argument = new EddWrapperXProto.WrapperValueArgument
                        {
                            ArgumentTypeEnumeration = EddWrapperXProto.WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone,
                            Value = new EddWrapperXProto.VariantXP { VtNoValue = new EddWrapperXProto.VariantXP_NoValue() }
                        };

                        break;
                    }
                // Any other argument type is answered with an empty response: null data pointer,
                // zero size and no deleter.
                default:
                    // missing variants
                    protoArgumentValueData.pData = IntPtr.Zero;
                    protoArgumentValueData.ulSize = UIntPtr.Zero;
                    protoArgumentValueData.deleter = IntPtr.Zero;
                    break;
            }

            return pErCode;
        }



        //
        // LogCallback
        //
        internal unsafe void LogCallback(ref ProtoWrapperArgument logMessagePack, WrapperTraceEventTypeEnum wrapperTraceEventType)
        {
            // The buffer comes from native and is freed through the deleter it carries, in
            // finally, so it is released even when parsing or logging throws; the exception still
            // leaves this method afterwards.
            try
            {
                // UnmanagedMemoryStream reads the native bytes in place. ToUInt32 throws
                // OverflowException for sizes above uint.MaxValue, and the finally block then
                // still frees the buffer.
                var sourceStream = new UnmanagedMemoryStream((byte*)logMessagePack.pData.ToPointer(), logMessagePack.ulSize.ToUInt32());
                var input = ProtoSerializer.Deserialize<EddWrapperXProto.LogMessagePack>(sourceStream);

                // Message and Category are managed strings built by the parse, so they stay valid
                // after finally frees the native buffer.
                _wrapperLogger.Log(input.Message, input.Category, wrapperTraceEventType);
            }
            finally
            {
                var deleter = Marshal.GetDelegateForFunctionPointer<Deleter>(logMessagePack.deleter);
                deleter(logMessagePack.pData);
            }
        }


        //
        // ShouldLogCallback
        //
        internal unsafe bool ShouldLogCallback(ref ProtoWrapperArgument logMessagePack, WrapperTraceEventTypeEnum wrapperTraceEventType)
        {
            // Same read-then-free pattern as LogCallback. The ShouldLog result is computed before
            // finally runs, so the buffer is freed only after the logger has answered.
            try
            {
                var sourceStream = new UnmanagedMemoryStream((byte*)logMessagePack.pData.ToPointer(), logMessagePack.ulSize.ToUInt32());
                var input = ProtoSerializer.Deserialize<EddWrapperXProto.LogMessagePack>(sourceStream);

                return _wrapperLogger.ShouldLog(input.Message, input.Category, wrapperTraceEventType);
            }
            finally
            {
                var deleter = Marshal.GetDelegateForFunctionPointer<Deleter>(logMessagePack.deleter);
                deleter(logMessagePack.pData);
            }
        }


        //
        // ExecuteBuiltin
        //
        internal WrapperBuiltinCompletionReturnCode ExecuteBuiltin(uint callHandle, WrapperBuiltinEnumerations wrapperBuiltinEnum, ref WrapperBuiltinArgumentListInterop argumentList)
        {
            //////////////////////////////////////////////////////////////////////////....
            // step 1: unwrap the input arguments 
            WrapperBuiltinArgumentList unwrappedArgumentList = WrapperBuiltinArgumentListUnwrapper.Unwrap(argumentList, _wrapperLogger);


            // step 1.5: Collect all arguments for Unhandled Builtins
            WrapperBuiltinArgumentListClass hostArgumentList = new WrapperBuiltinArgumentListClass();
            {
                // Every native argument is copied in order, so index i in hostArgumentList is index i
                // in the native list. The output indexes used below rely on this.
                uint argumentCount = unwrappedArgumentList.GetArgumentCount();
                for (uint i = 0; i < argumentCount; i++)
                {
                    WrapperArgument argument;
                    // Each slot is added whatever GetArgument yields, keeping positions aligned
                    // even when an entry is null.
                    unwrappedArgumentList.GetArgument(i, out argument);

                    hostArgumentList.AddArgument(argument);
                }
            }

            // step 2: Make the call to the Wrapper delegate that resides inside the test application
            WrapperBuiltinCompletionReturnCode returnCode = _builtinCallback.ExecuteBuiltin(callHandle, wrapperBuiltinEnum, hostArgumentList);

            // step 3: Process and wrap the outpu t arguments.

            // IMPORTANT step.
            // Update the WrapperBuiltinArgumentList value arguemnts so that eddwrapper library has access to them
            // When eddwrepper executed the call back we are doing this synchronously so its not an issue if we do this inside the executeBuiltinCallback.
            // However, in the async case we must set the argument when the asyncAction is called!

            uint[] indexesToCheck = new uint[] { 2 };
            // Picks the argument slots that hold outputs for each builtin. The default is slot 2,
            // which GetParamValue and SendCmdTrans use. SendCommand uses slot 1,
            // GetDynamicAttribute slot 3, GetMoreStatus slots 0 to 2, and GetResponseCode slots 0
            // to 4.
            switch (wrapperBuiltinEnum)
            {
                case WrapperBuiltinEnumerations.Wrapper_SendCommand_Builtin:
                    {
                        indexesToCheck = new uint[] { 1 };
                        break;
                    }
                case WrapperBuiltinEnumerations.Wrapper_GetDynamicAttribute_Builtin:
                    {
                        indexesToCheck = new uint[] { 3 };
                        break;
                    }
                case WrapperBuiltinEnumerations.Wrapper_GetMoreStatus_Builtin:
                    {
                        indexesToCheck = new uint[] { 0, 1, 2 };
                        break;
                    }
                case WrapperBuiltinEnumerations.Wrapper_GetResponseCode_Builtin:
                    {
                        indexesToCheck = new uint[] { 0, 1, 2, 3, 4 };
                        break;
                    }

            }

            // Only these six builtins copy outputs back into the native list; for any other
            // builtin the handler's return code is returned and the native arguments are left as
            // they were.
            switch (wrapperBuiltinEnum)
            {
                case WrapperBuiltinEnumerations.Wrapper_GetParamValue_Builtin:
                case WrapperBuiltinEnumerations.Wrapper_SendCmdTrans_Builtin:
                case WrapperBuiltinEnumerations.Wrapper_GetMoreStatus_Builtin:

                case WrapperBuiltinEnumerations.Wrapper_SendCommand_Builtin:
                case WrapperBuiltinEnumerations.Wrapper_GetDynamicAttribute_Builtin:
                case WrapperBuiltinEnumerations.Wrapper_GetResponseCode_Builtin:
                    {
                        foreach (uint index in indexesToCheck)
                        {
                            WrapperArgument outputArgument;
                            // Reads from the host list the handler worked on. The index is not
                            // checked against the argument count, so each chosen slot assumes the
                            // builtin's native list is at least that long.
                            hostArgumentList.GetArgument(index, out outputArgument);

                            // The null-conditional call turns a missing argument into a null type;
                            // that matches no case below and leaves outputValue null.
                            WrapperArgumentTypeEnumerations? argumentType = outputArgument?.GetArgumentType();
                            object outputValue = null;

                            // Extracting the value only feeds the log line. A failed cast to the
                            // concrete ULONGLONG or LONGLONG class is logged here instead of
                            // stopping the write-back.
                            try
                            {
                                switch (argumentType)
                                {
                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                                        outputValue = ((WrapperVariantArgument)outputArgument).GetVariant();
                                        break;

                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeULONGLONG:
                                        outputValue = ((WrapperULONGLONGArgumentClass)outputArgument).GetULONGLONG();
                                        break;
                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeLONGLONG:
                                        outputValue = ((WrapperLONGLONGArgumentClass)outputArgument).GetLONGLONG();
                                        break;
                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone:
                                        outputValue = null;
                                        break;
                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeReference:
                                    case WrapperArgumentTypeEnumerations.WrapperArgumentTypeAcknowledgeCallback:
                                        {
                                            outputValue = null;
                                            break;
                                        }
                                }
                            }
                            catch(Exception ex)
                            {
                                _wrapperLogger.Log($"{ex.Message} {ex.StackTrace}", "eddWrapper_debug", WrapperTraceEventTypeEnum.Error);
                            }

                            // The log line and the write-back run even when extraction failed.
                            // SetArgument receives the host argument itself, cast to
                            // WrapperValueArgument, so a null slot goes through as null. The list
                            // cast assumes Unwrap returned a WrapperBuiltinArgumentListUnwrapper.
                            _wrapperLogger.Log($"Output parameter value for {wrapperBuiltinEnum} managed builtin -> type: {argumentType}, value: {outputValue}", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);
                            ((WrapperBuiltinArgumentListUnwrapper)unwrappedArgumentList).SetArgument(index, (WrapperValueArgument)outputArgument);
                        }

                        break;
                    }
                default:
                    break;
            }
            // The handler's return code is passed back unchanged, whatever happened during the
            // write-back.
            return returnCode;

        }

        internal void MethodCallback(ref WrapperMethodAsyncResultInterop interop)
        {
            // The native result is unwrapped before the null check, so it is built even when no
            // method handler is set; in that case nothing else happens.
            WrapperMethodAsyncResult asyncResult = MethodAsyncResultWrapper.Unwrap(interop, _wrapperLogger);

            if (_methodCallback != null)
            {
                _wrapperLogger.Log($"Callbacks :: MethodCallback run with WrapperMethodAsyncResultInterop struct param", "eddWrapper_debug", WrapperTraceEventTypeEnum.Information);

                _methodCallback.MethodCallback(asyncResult);
            }
        }
    }


    internal static class VariantHelper
    {
        /// <summary>
        /// Numbered as the COM VARTYPE codes. VT_BSTR_BLOB, VT_ILLEGALMASKED and VT_TYPEMASK all
        /// equal 4095, so turning 4095 back into a name cannot tell them apart.
        /// </summary>
        public enum VarTypes : uint
        {
            VT_EMPTY = 0,
            VT_NULL = 1,
            VT_I2 = 2,
            VT_I4 = 3,
            VT_R4 = 4,
            VT_R8 = 5,
            VT_CY = 6,
            VT_DATE = 7,
            VT_BSTR = 8,
            VT_DISPATCH = 9,
            VT_ERROR = 10,
            VT_BOOL = 11,
            VT_VARIANT = 12,
            VT_UNKNOWN = 13,
            VT_DECIMAL = 14,
            VT_I1 = 16,
            VT_UI1 = 17,
            VT_UI2 = 18,
            VT_UI4 = 19,
            VT_I8 = 20,
            VT_UI8 = 21,
            VT_INT = 22,
            VT_UINT = 23,
            VT_VOID = 24,
            VT_HRESULT = 25,
            VT_PTR = 26,
            VT_SAFEARRAY = 27,
            VT_CARRAY = 28,
            VT_USERDEFINED = 29,
            VT_LPSTR = 30,
            VT_LPWSTR = 31,
            VT_RECORD = 36,
            VT_INT_PTR = 37,
            VT_UINT_PTR = 38,
            VT_FILETIME = 64,
            VT_BLOB = 65,
            VT_STREAM = 66,
            VT_STORAGE = 67,
            VT_STREAMED_OBJECT = 68,
            VT_STORED_OBJECT = 69,
            VT_BLOB_OBJECT = 70,
            VT_CF = 71,
            VT_CLSID = 72,
            VT_VERSIONED_STREAM = 73,
            VT_BSTR_BLOB = 4095,
            VT_VECTOR = 4096,
            VT_ARRAY = 8192,
            VT_BYREF = 16384,
            VT_RESERVED = 32768,
            VT_ILLEGAL = 65535,
            VT_ILLEGALMASKED = 4095,
            VT_TYPEMASK = 4095,
        };

        /// <summary>
        /// Sets one case of the VariantXP value based on the managed type; null and any unlisted
        /// type give VtNoValue. A byte widens into VtUint32, so (byte)7 becomes VtUint32 = 7, and a
        /// ready SafeArrayXP is stored as it is.
        /// </summary>
        public static EddWrapperXProto.VariantXP GetXPVariant(object value)
        {
            EddWrapperXProto.VariantXP variant = new EddWrapperXProto.VariantXP();

            // Null matches no type pattern, so the default branch later sets VtNoValue again; both
            // assignments give the same result.
            if (value == null)
                variant.VtNoValue =  new EddWrapperXProto.VariantXP_NoValue{ };

            switch (value)
            {
                // The listed types do not overlap, so the order of the cases does not change which
                // branch runs.
                case string v:      variant.VtString = v; break;
                case double v:      variant.VtDouble = v; break;
                case float v:       variant.VtFloat = v; break;
                case int v:         variant.VtInt32 = v; break;
                case long v:        variant.VtInt64 = v; break;
                case byte v:        variant.VtUint32 = v; break;
                case uint v:        variant.VtUint32 = v; break;
                case ulong v:       variant.VtUint64 = v; break;
                case bool v:        variant.VtBool = v; break;
                // Same byte-array encoding as GetParamValueCallback: VT_UI1 elements, one byte
                // each, with the element count taken from the array length.
                case byte[] v:      variant.VtSafeArray = new EddWrapperXProto.SafeArrayXP {
                                        VarType = (uint)VariantHelper.VarTypes.VT_UI1,
                                        VarTypeSize = 1,
                                        NumberOfElements = (ulong)v.Length,
                                        Data = ByteString.CopyFrom(v), };
                                    break;
                case EddWrapperXProto.SafeArrayXP v:
                                    variant.VtSafeArray = v; break;
                default:            variant.VtNoValue =  new EddWrapperXProto.VariantXP_NoValue{ }; break;
            }

            return variant;
        }


    }

}

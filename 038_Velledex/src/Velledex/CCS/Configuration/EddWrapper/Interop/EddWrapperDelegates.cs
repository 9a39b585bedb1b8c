/*
 * Declares delegate signatures for calling native function pointers. Each one takes the native
 * object's self pointer first, and the value-carrying ones pass a ProtoWrapperArgument by ref so
 * the callee works on it in place. HasActionValue answers with an int, not a bool.
 */
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using System;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    #region native methods for eddwrapper.dll library
    /// <summary>
    /// Returns the type of the argument
    /// </summary>
    /// <returns>
    /// The type of the argument (WrapperArgumentTypeEnumerations).
    /// </returns>
    internal delegate WrapperArgumentTypeEnumerations GetArgumentType(IntPtr self);

    internal delegate void GetActionValue(IntPtr self, ref ProtoWrapperArgument outputStruct);
    internal delegate void GetAsyncState(IntPtr self, ref ProtoWrapperArgument outputStruct);
    internal delegate void GetEndResult(IntPtr self, ref ProtoWrapperArgument outputStruct);
    internal delegate int HasActionValue(IntPtr self);
    internal delegate void SetActionValue(IntPtr self, ref ProtoWrapperArgument outputStruct);
    #endregion
}

/*
 * Wraps a native value-argument struct in a managed WrapperValueArgument. Its one query,
 * GetArgumentType, calls the stored function pointer with the stored self pointer. Exceptions from
 * that call are logged and reported as WrapperArgumentTypeNone, so callers get a type either way.
 */
using System;
using System.Runtime.InteropServices;

using EddWrapper;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Async
{
    public class WrapperValueArgumentUnwrapper : WrapperValueArgument, IWrapperValueArgument
    {
        private WrapperValueArgumentInterop _interop;
        private IWrapperLogger _logger;
        private const string logCategory = "eddWrapper_Debug";

        private WrapperValueArgumentUnwrapper(WrapperValueArgumentInterop interop, IWrapperLogger logger)
        {
            _interop = interop;
            _logger = logger;
        }

        /// <summary>
        /// Only way to create an instance, since the constructor is private; the struct and logger
        /// are kept as passed.
        /// </summary>
        public static WrapperValueArgument Unwrap(WrapperValueArgumentInterop interop, IWrapperLogger logger) { return new WrapperValueArgumentUnwrapper(interop, logger); }


        public WrapperArgumentTypeEnumerations GetArgumentType()
        {
            WrapperArgumentTypeEnumerations nResult;
            try
            {
                // The delegate is created on every call rather than cached, so each call reads the
                // pointer currently held in _interop.
                var getArgumentType = Marshal.GetDelegateForFunctionPointer<GetArgumentType>(_interop.GetArgumentType);
                nResult = getArgumentType(_interop.self);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
                nResult = WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone;
            }
            return nResult;
        }
    }
}

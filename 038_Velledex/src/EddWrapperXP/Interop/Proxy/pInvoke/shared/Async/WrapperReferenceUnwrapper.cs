/*
 * Wraps a native reference handle (a struct holding a self pointer and function pointers) in a
 * managed WrapperReference so callers can query it through ordinary methods. Each query converts
 * the matching function pointer into a delegate with Marshal.GetDelegateForFunctionPointer at call
 * time, then calls it with _interop.self as the first argument. No method lets an exception escape
 * its try block. Each failure is logged under one category and replaced by a neutral result such
 * as zero, ItemType.NoValue or a None-typed value argument. Feature values reach the caller as a
 * WrapperValueArgumentClass built from the argument type, which is read by a second native call on
 * the returned value struct.
 */
using System;
using System.Runtime.InteropServices;

using EddWrapper;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace EddWrapperXP.Interop.Proxy.pInvoke.shared.Async
{
    class WrapperReferenceUnwrapper : WrapperReference, IWrapperReference
    {
        /// <summary>
        /// Native struct copied in at construction; every method reads self and one function
        /// pointer from it, and nothing reassigns it afterwards.
        /// </summary>
        private WrapperReferenceInterop _interop;
        private IWrapperLogger _logger;
        private const string logCategory = "eddWrapper_Debug";

        private WrapperReferenceUnwrapper(WrapperReferenceInterop interop, IWrapperLogger logger)
        {
            _interop = interop;
            _logger = logger;
        }

        /// <summary>
        /// The constructor is private, so this factory is the only way to build an instance; both
        /// arguments are stored exactly as given.
        /// </summary>
        public static WrapperReference Unwrap(WrapperReferenceInterop interop, IWrapperLogger logger) { return new WrapperReferenceUnwrapper(interop, logger); }

        /// <summary>
        /// Returns the native result code. If the exception happens after the native call has
        /// returned, that code is still returned; if it happens before, the result is 0.
        /// </summary>
        public int GetFeature(WrapperFeatureTypeEnum featureType, out WrapperValueArgument value)
        {
            int nResult = 0;
            try
            {
                var getFeature = Marshal.GetDelegateForFunctionPointer<GetFeature>(_interop.GetFeature);

                WrapperValueArgumentInterop valueArgumentInterop;
                int isDefined;

                nResult = getFeature(_interop.self, featureType, out valueArgumentInterop, out isDefined);

                // The returned value struct is only trusted when isDefined is above zero; only
                // then is its GetArgumentType pointer converted and called.
                if (isDefined > 0)
                {
                    var getArgumentType = Marshal.GetDelegateForFunctionPointer<GetArgumentType>(valueArgumentInterop.GetArgumentType);
                    WrapperArgumentTypeEnumerations argumentType = getArgumentType(valueArgumentInterop.self);

                    // The managed value is created from the type read back from the native value
                    // struct.
                    value = new WrapperValueArgumentClass(argumentType);
                }
                else
                    value = new WrapperValueArgumentClass(WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);

                return nResult;
            }
            catch (Exception e)
            {
                // Logging and falling back to a None-typed value keeps the out parameter assigned
                // on the failure path, as C# requires.
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
                value = new WrapperValueArgumentClass(WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);
            }

            return nResult;
        }

        /// <summary>
        /// Row-indexed form of GetFeature. nIndex is passed to native as is, with no check against
        /// GetFeatureRowCount. The defined flag from native goes straight to the caller.
        /// </summary>
        public void GetFeatureRow(uint nIndex, out WrapperFeatureTypeEnum featureType, out WrapperValueArgument value, out int defined)
        {
            try
            {
                var getFeatureRow = Marshal.GetDelegateForFunctionPointer<GetFeatureRow>(_interop.GetFeatureRow);

                WrapperValueArgumentInterop valueArgumentInterop;
                getFeatureRow(_interop.self, nIndex, out featureType, out valueArgumentInterop, out defined);

                if (defined > 0)
                {
                    var getArgumentType = Marshal.GetDelegateForFunctionPointer<GetArgumentType>(valueArgumentInterop.GetArgumentType);
                    WrapperArgumentTypeEnumerations argumentType = getArgumentType(valueArgumentInterop.self);

                    value = new WrapperValueArgumentClass(argumentType);
                }
                else
                    value = new WrapperValueArgumentClass(WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
                // All three outs are reset so a failed read looks like an undefined row: defined
                // 0, a None-typed value and FeatureType_None.
                defined = 0;
                value = new WrapperValueArgumentClass(WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone);
                featureType = WrapperFeatureTypeEnum.FeatureType_None;
            }
        }

        /// <summary>
        /// A failure returns 0, which callers cannot tell apart from an empty feature table.
        /// </summary>
        public uint GetFeatureRowCount()
        {
            uint nResult = 0;
            try
            {
                var getFeatureRowCount = Marshal.GetDelegateForFunctionPointer<GetFeatureRowCount>(_interop.GetFeatureRowCount);
                nResult = getFeatureRowCount(_interop.self);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
            }

            return nResult;
        }

        /// <summary>
        /// Same pattern as GetFeatureRowCount: 0 on failure, indistinguishable from no reference
        /// keys.
        /// </summary>
        public uint GetReferenceKeyCount()
        {
            uint nResult = 0;
            try
            {
                var getReferenceKeyCount = Marshal.GetDelegateForFunctionPointer<GetReferenceKeyCount>(_interop.GetReferenceKeyCount);
                nResult = getReferenceKeyCount(_interop.self);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
            }

            return nResult;
        }

        /// <summary>
        /// itemId and type come straight from native; on failure they become 0 and
        /// ItemType.NoValue.
        /// </summary>
        public void GetReferenceKeyRow(uint nIndex, out uint itemId, out ItemType type)
        {
            try
            {
                var getReferenceKeyRow = Marshal.GetDelegateForFunctionPointer<GetReferenceKeyRow>(_interop.GetReferenceKeyRow);
                getReferenceKeyRow(_interop.self, nIndex, out itemId, out type);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
                itemId = 0;
                type = ItemType.NoValue;
            }
        }

        /// <summary>
        /// Any exception from converting or calling the pointer yields ItemType.NoValue.
        /// </summary>
        public ItemType GetResolvedItemType()
        {
            ItemType nResult;
            try
            {
                var getResolvedItemType = Marshal.GetDelegateForFunctionPointer<GetResolvedItemType>(_interop.GetResolvedItemType);
                nResult = getResolvedItemType(_interop.self);
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), logCategory, WrapperTraceEventTypeEnum.Error);
                nResult = ItemType.NoValue;
            }

            return nResult;
        }
    }
}

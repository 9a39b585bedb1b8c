/*
 * Reads method sets, file sets and action definitions for a device description, and runs actions
 * asynchronously through the wrapper held in _eddWrapper. Every public member first rejects use
 * after disposal. A failed wrapper call is turned into a StatusException. StartAction or
 * StartVariableAction returns a callback and hands out an async-result object. That object must be
 * passed back to EndAction, which waits for the action to finish, or to CancelMethod.
 * GetFileElements walks the block set and collects file elements per block, falling back to the
 * configuration header when there are no blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Attributes;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Maps the reference identifier to a block instance and asks the wrapper for that block's
        /// method references in the resolved language. Any code other than STATUS_OK becomes a
        /// StatusException carrying the code and the error type mapped by _wrapperInforResolver. On
        /// success the wrapper list is turned into EddServiceReference objects by
        /// BuildEddServiceReferences.
        /// </summary>
        public IEnumerable<EddServiceReference> GetMethodSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            WrapperReferenceList wrapperReferenceList;
            EddWrapperErrorStruct error;
            int resultCode = 0;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            int bInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            // The wrapper receives the language name after ResolveLanguageName has processed it,
            // not the raw value from the context.
            string languageName = ResolveLanguageName(context.Context.LanguageName);
            resultCode = _eddWrapper.GetMethodSet(bInstance, languageName, context.CallHandle, out wrapperReferenceList, out error);
            if (resultCode != (int)EddWrapperReturnCode.STATUS_OK)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(resultCode, _wrapperInforResolver.GetErrorType(error.erType))), "GetMethodSet: (" + resultCode + error.erType + ")");
            }

            return BuildEddServiceReferences(wrapperReferenceList);
        }

        /// <summary>
        /// Begins an action on the block found from the reference identifier and returns at once,
        /// without waiting for the action to end. The returned callback pairs actionHandler with
        /// the context. The out value is the handle that EndAction and CancelMethod require. On
        /// failure only a generic action-execution-failed status is thrown, so the wrapper's code
        /// is not passed on, and the out value is never set.
        /// </summary>
        public IWrapperActionCallback StartAction(DdItemReferenceIdentifier referenceIdentifier, string definition, CallHandleContext context, IActionHandler actionHandler, out object wrapperMethodAsyncResult)
        {
            WrapperMethodAsyncResult asyncResult;
            int resultCode = 0;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            int bInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            // The callback is created before the call because the wrapper needs it to report the
            // action's end.
            ActionEndWrapperCallback actionEndWrapperCallback = new ActionEndWrapperCallback(actionHandler, context);
            string languageName = ResolveLanguageName(context.Context.LanguageName);
            resultCode = _eddWrapper.BeginInvokeAction(bInstance, context.CallHandle, languageName, definition, actionEndWrapperCallback, null, out asyncResult);
            if (resultCode != (int)EddWrapperReturnCode.STATUS_OK)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CONFIGURATION_STATUS_ACTION_EXECUTION_FAILED), "Action execution failed.");
            }
            wrapperMethodAsyncResult = asyncResult;
            return actionEndWrapperCallback;
        }

        /// <summary>
        /// Works like StartAction but also sends a value to the action. The caller's object is
        /// converted to a wrapper value, and VariableTypeEnum is mapped to the wrapper's ParamType
        /// through VariableTypeValueResolver.
        /// </summary>
        public IWrapperActionCallback StartVariableAction(DdItemReferenceIdentifier referenceIdentifier, string definition, CallHandleContext context, IActionHandler actionHandler, out object wrapperMethodAsyncResult, object actionValue, VariableTypeEnum type, uint size)
        {
            WrapperMethodAsyncResult asyncResult;
            int resultCode = 0;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            int bInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            VariableTypeValueResolver resolver = new VariableTypeValueResolver();

            ParamType paramType = resolver.ResolveVariableTypeEnum(type);

            ActionEndWrapperCallback actionEndWrapperCallback = new ActionEndWrapperCallback(actionHandler, context);

            string languageName = ResolveLanguageName(context.Context.LanguageName);

            WrapperValueArgument wrapperValueArgument;
            _converter.ConvertToWrapperValue(actionValue, out wrapperValueArgument);
            // Only the low 16 bits of size reach the wrapper because of the ushort cast, so a size
            // of 70000 arrives as 4464, while sizes up to 65535 pass unchanged.
            resultCode = _eddWrapper.BeginInvokeVariableAction(bInstance,
                                                               context.CallHandle,
                                                               languageName,
                                                               wrapperValueArgument,
                                                               paramType,
                                                               ((ushort)size),
                                                               definition,
                                                               actionEndWrapperCallback,
                                                               true,
                                                               out asyncResult);
            if (resultCode != (int)EddWrapperReturnCode.STATUS_OK)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CONFIGURATION_STATUS_ACTION_EXECUTION_FAILED), "Action execution failed.");
            }
            wrapperMethodAsyncResult = asyncResult;

            return actionEndWrapperCallback;
        }

        /// <summary>
        /// Blocks the calling thread until the wrapper reports that the action is no longer in
        /// progress. It then reads the action's value from the async result and converts it back to
        /// a plain object. Only objects of type WrapperMethodAsyncResult, as handed out by the
        /// start methods, are accepted; any other object, including null, fails the type check and
        /// throws.
        /// </summary>
        public EddServiceActionResult EndAction(object asyncResult, CallHandleContext context)
        {
            WrapperEndMethodEnumerations status;
            WrapperValueArgument value;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }
            if (!(asyncResult is WrapperMethodAsyncResult))
            {
                throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.CONFIGURATION_STATUS_INVALID_WRAPPER_METHOD_ASYNC_RESULT,
                                                    StatusType.PS_Error_Status,
                                                    false));
            }

            status = _eddWrapper.EndAction((WrapperMethodAsyncResult)asyncResult, context.CallHandle);
            // The status is checked every 100 ms for as long as it stays WE_METHOD_IN_PROGRESS, so
            // an action lasting one second takes about ten checks. Any other status ends the wait.
            while (status == WrapperEndMethodEnumerations.WE_METHOD_IN_PROGRESS)
            {
                System.Threading.Thread.Sleep(100);
                status = _eddWrapper.EndAction((WrapperMethodAsyncResult)asyncResult, context.CallHandle);
            }

            // The value is read through the IWrapperMethodAsynchResult interface of the same async
            // result, after the wait, so it reflects the final state of the action.
            value = ((IWrapperMethodAsynchResult)((WrapperMethodAsyncResult)asyncResult)).GetActionValue();
            object actionValue = null;
            _converter.ConvertToObject(value, out actionValue);
            // Only MethodSuccess ends the action normally; any other end status yields an
            // unsuccessful result that still carries the converted value.
            return new EddServiceActionResult(status == WrapperEndMethodEnumerations.MethodSuccess, actionValue);
        }


        /// <summary>
        /// Gets the action's definition by asking GetAttributes for the single Definition attribute
        /// and returning the first result's value as a string.
        /// </summary>
        public string GetActionDefinition(DdItemReferenceIdentifier actionReferenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }
            AttributeSpecifier[] attSpecifier = new AttributeSpecifier[]
            {
                new AttributeSpecifier(AttributeNameEnum.Definition)
            };

            EddAttributesSpecifier spec = new EddAttributesSpecifier(actionReferenceIdentifier, attSpecifier, context);
            AttributeResult[] results = GetAttributes(spec).ToArray();

            // Checking Any first means an empty result list throws the
            // resolving-function-reference status instead of failing when index 0 is read.
            if (!results.Any() || results[0].Status.IsSuccessful == false)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CFG_SVC_ERROR_RESOLVING_FUNCTION_REFERENCE), "Getting defintion.");
            }
            return results[0].Value.ToString();
        }


        /// <summary>
        /// Applies the same type check as EndAction, then passes the async result and call handle
        /// to the wrapper's CancelAction.
        /// </summary>
        public void CancelMethod(object asyncResult, CallHandleContext context)
        {
            if (_bDisposed)
            {
               throw new ObjectDisposedException("EddService has been disposed");
            }
            if(!(asyncResult is WrapperMethodAsyncResult))
            {
                throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.CONFIGURATION_STATUS_INVALID_WRAPPER_METHOD_ASYNC_RESULT, 
                                                    StatusType.PS_Error_Status,
                                                    false));
            }
            _eddWrapper.CancelAction((WrapperMethodAsyncResult)asyncResult, context.CallHandle);
        }

        /// <summary>
        /// Works like GetMethodSet, except that the wrapper call takes only the block instance,
        /// with no language name or call handle.
        /// </summary>
        public IEnumerable<EddServiceReference> GetFileSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            WrapperReferenceList wrapperReferenceList;
            EddWrapperErrorStruct error;
            int resultCode = 0;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            int bInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            resultCode = _eddWrapper.GetFileSet(bInstance, out wrapperReferenceList, out error);
            if (resultCode != (int)EddWrapperReturnCode.STATUS_OK)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(resultCode, _wrapperInforResolver.GetErrorType(error.erType))), "GetFileSet: (" + resultCode + error.erType + ")");

            }

            return BuildEddServiceReferences(wrapperReferenceList);
        }

        /// <summary>
        /// Builds one map from item reference identifiers to strings, filled by the overload that
        /// takes the map. The overload runs once per block from _blockHandleResolver, or once for
        /// the configuration header when the block set is empty. The bWrite flag is passed
        /// unchanged to each call.
        /// </summary>
        public Dictionary<IdedItemReferenceIdentifier, string> GetFileElements(CallHandleContext context, bool bWrite)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            List<EddServiceReference> blockEddServiceReferences = _blockHandleResolver.GetBlockSet().ToList();

            Dictionary<IdedItemReferenceIdentifier, string> idedItemReferenceIdentifierAndPolicyValueMap = new Dictionary<IdedItemReferenceIdentifier, string>();

            if (blockEddServiceReferences.Any())
            {
                foreach (EddServiceReference currBlockEddServiceReference in blockEddServiceReferences)
                {
                    // Each block's AttributeAccessKey is turned into a full block-type reference
                    // identifier, which the overload needs in order to address that block.
                    IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceIdentifier =
                        _refIdBuilder.MakeFullNonValueReferenceIdentifier(ItemTypeEnum.Block, currBlockEddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey);

                    GetFileElements(idedItemReferenceIdentifierAndPolicyValueMap, idedNonValueItemReferenceIdentifier, context, bWrite);
                }
            }
            else
            {
                // get Configuration header
                GetFileElements(idedItemReferenceIdentifierAndPolicyValueMap, new ConfigurationReferenceIdentifier(), context, bWrite);
            }

            // When several blocks are present, entries from all of them end up in this single
            // dictionary.
            return idedItemReferenceIdentifierAndPolicyValueMap;
        }
    }
}

/*
 * Reports the effect of a method's pending changes when the builtin is called, either by
 * committing the current workspace itself or by collecting the values changed in it, depending on
 * a flag argument. In the collecting path, the EDD service adds the symbol name, type and size,
 * class and characteristic-record membership to each changed value. The action handler then stores
 * each enriched value. At most one communication response carried by the changes is passed back as
 * the response code. The workspace is looked up on each call from the context, through the action
 * handler and workspace director, so no workspace state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class ProcessChangedValuesBuiltin : IBuiltinSupport
    {
        private readonly IWorkspaceDirector _workspaceDirector;
        private readonly IDataSource _dataSource;
        private readonly IActionHandler _actionHandler;
        private readonly ILogger _logger;
        private readonly IEddService _eddService;

        public ProcessChangedValuesBuiltin(IWorkspaceDirector workspaceDirector,
                                           IDataSource dataSource,
                                           IActionHandler actionHandler,
                                           ILogger logger,
                                           IEddService eddService)
        {
            _workspaceDirector = workspaceDirector ?? throw new ArgumentNullException(
                                                      "workspaceDirector");
            _dataSource  = dataSource ?? throw new ArgumentNullException("dataSource");
            _actionHandler = actionHandler ?? throw new ArgumentNullException("actionHandler");
            _logger = logger ?? throw new ArgumentNullException("logger");
            _eddService = eddService;
        }

        /// <summary>
        /// The commit path returns BuiltinArgumentValueIsValid even when the commit fails, because
        /// that failure is only logged. The collecting path returns
        /// BuiltinArgumentValueUnknownError only when GetValuesChanged reports failure.
        /// </summary>
        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext    context,
                                                                IConfigurationBuiltinArgumentList argumentList)
        {
            var result               = ConfigurationBuiltinArgumentReturnValues.BuiltinArgumentValueIsValid;

            IConfigurationBuiltinArgument builtinCallFlags;
            // Argument index 1 carries the call flags, converted with Convert.ToInt32, so the
            // variant must hold a number or a numeric string.
            argumentList.GetArgument(1, out builtinCallFlags);
            var flags = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)builtinCallFlags).GetVariant());
            // Only a flags value of exactly 2 takes the collecting path; every other value,
            // including 0, commits.
            const int dReqd = 2;

            if (flags != dReqd)
            {
                // The verification framework can't/won't trigger comms handling
                // so we have to do it ourselves. 

                var workspace = (IConfigurationWorkspace)_workspaceDirector.GetWorkspace(_actionHandler.GetWorkspaceHandle(context));
                // The commit status is only inspected for logging, never returned to the caller.
                var response = workspace.Commit(true, context);
                var commitStatus = response.Status;
                if (!commitStatus.IsSuccessful)
                {
                    _logger.Log(new LogEntry(string.Format("method workspace commit returned bad return code {0}", commitStatus.StatusData),
                                             new List<string> { "General", "BuiltinSupport" },
                                             TraceEventType.Error));
                }

                return result;
            }

            // The out argument below always replaces this empty list, so the null check further
            // down is still needed.
            var changeList = new List<WriteValueInfoResult>();

            // A false return marks the result as an error but does not stop processing; whatever
            // list the call produced is still stored and scanned below.
            if (
                !(
                    ((IConfigurationWorkspace)_workspaceDirector.GetWorkspace(_actionHandler.GetWorkspaceHandle(context))).GetValuesChanged(_dataSource, 
                                                                                                                                            context, 
                                                                                                                                            _workspaceDirector.View.SystemId,
                                                                                                                                            out changeList)))
            {
                result = ConfigurationBuiltinArgumentReturnValues.BuiltinArgumentValueUnknownError;
            }
            if (changeList != null)
            {
                // Changes are stored in the order GetValuesChanged returned them, and all four EDD
                // lookups use the same value identifier and context.
                foreach (var change in changeList)
                {
                    var symbolName = _eddService.GetSymbolNameFromItemId(
                                                    new ItemId(change.WriteValueInfo.ValueIdentifier.GetVariableItemId()),
                                                    context);

                    var typeAndSize = _eddService.GetParameterTypeAndSize(change.WriteValueInfo.ValueIdentifier,
                                                                           context);

                    var paramClass = _eddService.GetParameterClass(change.WriteValueInfo.ValueIdentifier,
                                                                   context);

                    var isCharacteristicRecord = _eddService.IsMemberOfCharacteristicRecord(change.WriteValueInfo.ValueIdentifier,
                                                                                 context);

                    _actionHandler.StoreMethodValueChange(context,
                                                          new ParameterValue(
                                                                change.WriteValueInfo.ValueIdentifier,
                                                                change.WriteValueInfo.Value,
                                                                symbolName,
                                                                typeAndSize,
                                                                paramClass,
                                                                isCharacteristicRecord));
                }

                // Reverse works in place, so it must run after the storing loop to keep that loop
                // in the original order. The scan then finds the last change that carries a
                // communication response. For changes A (response r1), B (none), C (response r3),
                // the reversed order is C, B, A and only r3 is reported.
                changeList.Reverse();
                foreach (var change in changeList)
                {
                    if (change.CommunicationRespose != null)
                    {
                        // The identifier is cast to IdedItemReferenceIdentifier, so a change whose
                        // identifier is of another type throws InvalidCastException here.
                        _actionHandler.SetResponseCode(context,
                                                       change.CommunicationRespose,
                                                       new FfSendRequestPayload(
                                                           (IdedItemReferenceIdentifier)change.WriteValueInfo.ValueIdentifier,
                                                           RequestOperation.Write,
                                                           true));
                        // Only one response code is set per call, even when several changes carry
                        // responses.
                        break;
                    }
                }
            }
            return result;
        }
    }
}

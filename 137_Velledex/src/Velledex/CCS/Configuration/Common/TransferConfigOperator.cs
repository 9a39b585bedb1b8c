using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common
{
    public partial class TransferConfigOperator : ITransferConfigOperator, IDisposable
    {
        /// <summary>
        /// Resolves workspace handles and workspaces, reads the unscaled value of each parameter,
        /// reports whether a change counter is current and supplies the second view for transfer
        /// notifications. Dispose disposes it, so the operator owns it once constructed.
        /// </summary>
        private readonly ITransferConfigWorkspaceDirector m_transferConfigWorkspaceDirector;
        /// <summary>
        /// Destination of every parameter write. When it also implements IOnlineDataSource,
        /// download transfers use it to find and read configuration change counters. Dispose
        /// disposes it together with the workspace director.
        /// </summary>
        private readonly IDataSource m_dataSource;
        /// <summary>
        /// Runs the pre and post upload or download actions of each menu, and only during the
        /// writing pass.
        /// </summary>
        private readonly IActionHandler m_actionHandler;
        /// <summary>
        /// Lists the children of menus and containers; a failed listing ends that branch with
        /// FailedConfigurationOperationFailed.
        /// </summary>
        private readonly IReferenceListBuilder m_referenceListBuilder;
        /// <summary>
        /// Supplies the resolvers that IsValid uses to read the Validity attribute; IsValid uses
        /// only the first resolver returned.
        /// </summary>
        private readonly IAttributeResolverLocator m_attributeResolverLocator;
        /// <summary>
        /// Maps symbol names and item ids in both directions and supplies existence checks,
        /// parameter class, type and size, and characteristic record membership for notifications.
        /// </summary>
        private readonly IEddService m_eddService;
        /// <summary>
        /// Publishes the cache invalidation for the destination system once at least one write has
        /// succeeded.
        /// </summary>
        private readonly IEventFacilitator m_eventFacilitator;
        private readonly ILogger m_logger;
        /// <summary>
        /// Receives a TransferConfigurationEvent after uploads and downloads that reported at least
        /// one parameter.
        /// </summary>
        private readonly INotificationService m_notificationService;
        /// <summary>
        /// Built by the constructor rather than injected; it forms the root menu identifier and the
        /// attribute keyword identifiers used to list container children.
        /// </summary>
        private readonly ReferenceIdentifierBuilder m_referenceIdentifierBuilder;
        /// <summary>
        /// Told after a download notification, and only when at least one change counter was read
        /// back and added to that notification.
        /// </summary>
        private readonly IConfigChangeCounterService m_configChangeCounterService;
        /// <summary>
        /// Set only by Dispose(true), after the injected data source and workspace director have
        /// been disposed.
        /// </summary>
        private bool m_disposedValue;
        /// <summary>
        /// Passed as the first view of every TransferConfigurationEvent, next to the workspace
        /// director's own view.
        /// </summary>
        private readonly IView m_view;

        /// <summary>
        /// Stores the injected services as given, without null checks, so a null argument only
        /// fails when a transfer first reaches the member that uses it.
        /// </summary>
        public TransferConfigOperator(ITransferConfigWorkspaceDirector transferConfigWorkspaceDirector, IDataSource dataSource, IActionHandler actionHandler, IReferenceListBuilder referenceListBuilder, IAttributeResolverLocator attributeResolverLocator, IEddService eddService, IEventFacilitator eventFacilitator, ILogger logger, INotificationService notificationService, IConfigChangeCounterService configChangeCounterService, IView view)
        {
            this.m_transferConfigWorkspaceDirector = transferConfigWorkspaceDirector;
            this.m_dataSource = dataSource;
            this.m_actionHandler = actionHandler;
            this.m_referenceListBuilder = referenceListBuilder;
            this.m_attributeResolverLocator = attributeResolverLocator;
            this.m_eddService = eddService;
            this.m_eventFacilitator = eventFacilitator;
            this.m_logger = logger;
            this.m_notificationService = notificationService;
            this.m_configChangeCounterService = configChangeCounterService;
            this.m_view = view;

            this.m_referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
        }

        /// <summary>
        /// Start a transfer as an asynchronous operation.
        /// </summary>
        /// <param name="spec">Specifies the transfer to do.</param>
        /// <param name="callHandleContext">The registered instance for the call.</param>
        /// <param name="callback">Specifies an optional callback function to be executed when the operation completes.</param>
        /// <param name="state">
        /// A system defined context (or state), which may be optionally specified at method invocation and which is passed
        /// back to the Begin* caller when they receive notification the async operation is completed. This context is not used by the system.
        /// </param>
        /// <returns>Async Wait Handle.</returns>
        public IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, CallHandleContext callHandleContext, AsyncCallback callback, object state)
        {
            // The async result is created before the work so that the finally block can complete
            // it whether TransferConfigCall returns or throws.
            var beginTransferConfigResult = new Velledex.CCS.Common.Async.AsyncResult<TransferConfigResult>(callback, state);
            // Stays null when no parameter ended up in the results dictionary, or when an
            // exception escapes before the list is built.
            List<TransferConfigParameterErrorResult> transferConfigParamErrors = null;
            Status status = null;
            try
            {
                status = this.TransferConfigCall(spec, callHandleContext, out transferConfigParamErrors);
            }
            catch (Exception exception)
            {
                // Any exception that escapes TransferConfigCall is logged with the exception
                // attached and turned into FailedOther, so callers receive a status rather than an
                // exception.
                LogEntry logEntry = new LogEntry("Exception caught while processing TransferConfig", new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.m_logger.Log(logEntry);
                status = new ConfigurationStatus(ConfigurationStatusCode.FailedOther);
            }
            finally
            {
                // The finally block completes the result on every path; the whole transfer has
                // already run on the caller's thread by the time the handle is returned.
                TransferConfigResult operationData = new TransferConfigResult(status, transferConfigParamErrors);
                beginTransferConfigResult.SetAsCompleted(operationData, null, true);
            }
            return beginTransferConfigResult;
        }

        /// <summary>
        /// Complete the end of async operation
        /// </summary>
        /// <param name="asyncResult">IAsyncResult should be an instance of TransferConfigResult</param>
        /// <returns>Returns the result of async operation</returns>
        public TransferConfigResult EndTransferConfigResult(IAsyncResult asyncResult)
        {
            // The cast throws InvalidCastException for any IAsyncResult that BeginTransferConfig
            // did not create, since only that type carries a TransferConfigResult.
            return ((Velledex.CCS.Common.Async.AsyncResult<TransferConfigResult>)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Gets workspace from the handle.
        /// </summary>
        /// <param name="workspaceId">Workspace id.</param>
        /// <returns>An instance of the workspace.</returns>
        public IWorkspace GetWorkspace(WorkspaceId workspaceId)
        {
            // Translates the id into a handle through the director, then asks the director for the
            // workspace behind that handle.
            WorkspaceHandle workspaceHandle = m_transferConfigWorkspaceDirector.GetWorkspaceHandle(workspaceId);
            return m_transferConfigWorkspaceDirector.GetWorkspace(workspaceHandle);
        }

        /// <summary>
        /// Transfers configuration from src to dst
        /// </summary>
        /// <param name="spec">Transfer config specifier.</param>
        /// <param name="callHandleContext">The registered instance for the call.</param>
        /// <param name="transferConfigParamErrors">Returns the param errors.</param>
        /// <returns>Returns an instance of status.</returns>
        private Status TransferConfigCall(TransferConfigSpecifier spec, CallHandleContext callHandleContext, out List<TransferConfigParameterErrorResult> transferConfigParamErrors)
        {
            // Starts as a default status that the rest of the method treats as success until a
            // pass, a parameter check or an exception replaces it.
            ConfigurationStatus status = new ConfigurationStatus();
            transferConfigParamErrors = null;
            try
            {
                string rootMenuName;
                WorkspaceHandle rootWorkspaceHandle;
                TransferConfigOperator.TransferConfigStep transferConfigStep;

                // Only two directions are supported. Runtime to configuration is an upload and
                // runs the writing pass alone, while configuration to runtime is a download.
                if (spec.Source.ViewEnum == ViewEnum.RuntimeView && spec.Destination.ViewEnum == ViewEnum.ConfigurationView)
                {
                    rootWorkspaceHandle = this.m_transferConfigWorkspaceDirector.GetWorkspaceHandle(WorkspaceId.Upload);
                    rootMenuName = "upload_from_device_root_menu";
                    transferConfigStep = TransferConfigOperator.TransferConfigStep.TransferStep;
                }
                else if (spec.Source.ViewEnum == ViewEnum.ConfigurationView && spec.Destination.ViewEnum == ViewEnum.RuntimeView)
                {
                    rootWorkspaceHandle = this.m_transferConfigWorkspaceDirector.GetWorkspaceHandle(WorkspaceId.Download);
                    rootMenuName = "download_to_device_root_menu";
                    // A download normally starts with StartConfigStep, a precheck pass that reads
                    // and checks every value without writing anything; IgnorePreChecks jumps
                    // straight to the writing pass.
                    transferConfigStep = spec.IgnorePreChecks
                        ? TransferConfigOperator.TransferConfigStep.TransferStep
                        : TransferConfigOperator.TransferConfigStep.StartConfigStep;
                }
                else
                {
                    // Any other pair of views throws here, and the catch at the end of this method
                    // turns it into FailedOther.
                    throw new Exception($"Transfer from {spec.Source.ViewEnum} to {spec.Destination.ViewEnum} is not supported!");
                }

                // The root menu is looked up by symbol name in the device description. An
                // undefined item id ends the transfer before any walk, notification or cache
                // invalidation happens.
                ItemId rootMenuItemId = this.m_eddService.GetItemIdFromSymbolName(rootMenuName, callHandleContext);
                if (!rootMenuItemId.IsDefined)
                {
                    this.m_logger.Log(
                        new LogEntry($"ItemId not found for symbol [{rootMenuName}]",
                        new List<string> { "ConfigurationManager", "TransferConfig" },
                        TraceEventType.Error));
                    return new ConfigurationStatus(ConfigurationStatusCode.FailedNoSodsReferenceBuilt);
                }

                // writes collects successful writes and results collects rejected or failed
                // values. Both are keyed by value access key and live across both passes, so
                // precheck entries are still in results during the writing pass.
                Dictionary<CompoundKey, WriteValueInfoResult> writes = new Dictionary<CompoundKey, WriteValueInfoResult>();
                Dictionary<CompoundKey, WriteValueInfoResult> results = new Dictionary<CompoundKey, WriteValueInfoResult>();
                // The same root reference object, built from the menu item id and symbol name, is
                // reused for every pass.
                Reference rootMenu = new Reference(this.m_referenceIdentifierBuilder.CreateNonValueItemReferenceIdentifier(ItemTypeEnum.Menu, rootMenuItemId.Id), new Menu(rootMenuName));
                // Null when the data source is not an online one, which turns off all change
                // counter handling below.
                IOnlineDataSource onlineDataSource = this.m_dataSource as IOnlineDataSource;
                // Maps each change counter identifier to whether it was current before any write;
                // it stays empty for uploads and for data sources that are not online.
                Dictionary<IdedValueItemReferenceIdentifier, bool> cccRefIds = new Dictionary<IdedValueItemReferenceIdentifier, bool>();

                // Before anything is written, each change counter is recorded with whether the
                // director considers it current; only counters current at this point are read back
                // after a download. Dictionary.Add throws on a repeated identifier, which the
                // outer catch turns into FailedOther.
                if (rootWorkspaceHandle.WorkspaceId == WorkspaceId.Download
                    && onlineDataSource != null
                    && onlineDataSource.GetConfigChangeCounterRefIds(callHandleContext, new List<IdedValueItemReferenceIdentifier>(), out List<IdedValueItemReferenceIdentifier> currentCccRefIds))
                {
                    foreach (IdedValueItemReferenceIdentifier cccRefId in currentCccRefIds)
                    {
                        cccRefIds.Add(cccRefId, m_transferConfigWorkspaceDirector.IsCccCurrent(callHandleContext, cccRefId));
                    }
                }

                // Runs once for an upload or for a download without prechecks, and at most twice
                // for a download with prechecks: StartConfigStep, then TransferStep, then
                // TransferConfigDone.
                do
                {
                    // A fresh trace is built for each pass and is logged in the finally block even
                    // when the pass throws.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($"TransferConfig processing '{rootMenuName}' ({rootMenuItemId.Id}) in the {transferConfigStep}");

                    try
                    {
                        // The walk starts at level 0, so the root menu line has no leading tab and
                        // each nesting level adds one.
                        ConfigurationStatus menuStatus = this.ProcessReference(rootMenu, transferConfigStep, rootWorkspaceHandle, spec.Destination, callHandleContext, writes, results, sb, 0);
                        if (!menuStatus.IsSuccessful)
                        {
                            // A failed root walk is wrapped as TransferFailed with the menu status
                            // inside. Codes that ProcessReference swallows, such as invalid items,
                            // skipped actions or out-of-range values, never reach this point.
                            status = new ConfigurationStatus(ConfigurationStatusCode.TransferFailed, new ConfigurationStatus[] { menuStatus });
                        }

                        bool outOfRangeFound = false;
                        // transferConfigParamErrors is rebuilt from the whole results dictionary
                        // on each pass, so after a download with prechecks it also holds entries
                        // left from the precheck pass.
                        if (results.Any())
                        {
                            transferConfigParamErrors = new List<TransferConfigParameterErrorResult>();
                            foreach (KeyValuePair<CompoundKey, WriteValueInfoResult> writeValueInfoResult in results)
                            {
                                transferConfigParamErrors.Add(new TransferConfigParameterErrorResult(writeValueInfoResult.Value.WriteValueInfo.ValueIdentifier, writeValueInfoResult.Value.Status));

                                // Only a ValueOutOfRange status, found while the pass is otherwise
                                // successful, changes the outcome here; ProcessReference lets such
                                // values pass silently so the walk keeps checking the rest of the
                                // tree.
                                if (status.IsSuccessful
                                    && !outOfRangeFound
                                    && writeValueInfoResult.Value.Status.StatusData is ConfigurationStatusCode statusCode
                                    && statusCode == ConfigurationStatusCode.ValueOutOfRange)
                                {
                                    outOfRangeFound = true;
                                }
                            }
                        }

                        // Example: a download with prechecks where one parameter has secondary
                        // quality ValueOutOfRange. ProcessReference swallows its status, the root
                        // walk succeeds, this check finds the entry in results and the status
                        // becomes PreCheckFailed, so nothing is written. The same code from a
                        // write in the writing pass gives TransferFailed.
                        if (status.IsSuccessful && outOfRangeFound)
                        {
                            status = new ConfigurationStatus(transferConfigStep == TransferConfigOperator.TransferConfigStep.StartConfigStep
                                ? ConfigurationStatusCode.PreCheckFailed
                                : ConfigurationStatusCode.TransferFailed);
                        }

                        // Any failure ends the loop; a successful precheck moves on to the writing
                        // pass, and a successful writing pass ends the loop.
                        if (!status.IsSuccessful)
                        {
                            transferConfigStep = TransferConfigOperator.TransferConfigStep.TransferConfigDone;
                        }
                        else if (transferConfigStep == TransferConfigOperator.TransferConfigStep.StartConfigStep)
                        {
                            transferConfigStep = TransferConfigOperator.TransferConfigStep.TransferStep;
                        }
                        else
                        {
                            transferConfigStep = TransferConfigOperator.TransferConfigStep.TransferConfigDone;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions from the walk, such as those thrown by IsValid or by a status
                        // cast, end the loop with FailedOther; writes already made are still
                        // reported below.
                        LogEntry logEntry = new LogEntry("Exception caught while executing ProcessMenu", new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Warning);
                        logEntry.ExtendedProperties.Add("Exception", exception);
                        this.m_logger.Log(logEntry);
                        status = new ConfigurationStatus(ConfigurationStatusCode.FailedOther);
                        transferConfigStep = TransferConfigOperator.TransferConfigStep.TransferConfigDone;
                    }
                    finally
                    {
                        // The trace is logged at information level under the extra
                        // TransferConfigVerbose category, separate from the error entries.
                        this.m_logger.Log(
                            new LogEntry(sb.ToString(),
                            new List<string> { "ConfigurationManager", "TransferConfig", "TransferConfigVerbose" }, TraceEventType.Information));
                    }
                }
                while (transferConfigStep != TransferConfigOperator.TransferConfigStep.TransferConfigDone);

                // Each successful write becomes a value change carrying the value that was sent,
                // with Good quality and the current UTC time as its timestamp.
                ValueChangedEventArgs valueChangedEventArgs = new ValueChangedEventArgs(spec.Destination.SystemId, false);
                foreach (KeyValuePair<CompoundKey, WriteValueInfoResult> writeValueInfoResult in writes)
                {
                    WriteValueInfoResult result = writeValueInfoResult.Value;
                    SourceValue sourceValue = new SourceValue(result.WriteValueInfo.Value, new DataQuality(QualityEnum.Good, null, QualityEnum.Good), DateTime.UtcNow);

                    valueChangedEventArgs.ValueList.Add(new ValueChange(
                        result.WriteValueInfo.ValueIdentifier,
                        rootWorkspaceHandle,
                        "ParameterValue",
                        sourceValue,
                        callHandleContext));
                }

                // Download notifications are raised only when the data source is an online one.
                if (rootWorkspaceHandle.WorkspaceId == WorkspaceId.Download && onlineDataSource != null)
                {
                    List<IdedValueItemReferenceIdentifier> writtenRefIds = new List<IdedValueItemReferenceIdentifier>();
                    // The event carries the final status of the transfer, so a failed or partly
                    // finished transfer still reports the values that were written before it
                    // stopped.
                    TransferConfigurationEvent transferConfigurationEvent = new TransferConfigurationEvent(status, m_view, m_transferConfigWorkspaceDirector.View, callHandleContext.Context);
                    foreach (KeyValuePair<CompoundKey, WriteValueInfoResult> writeValueInfoResult in writes)
                    {
                        WriteValueInfoResult result = writeValueInfoResult.Value;
                        // ProcessValue only stores successful results in writes, so this filter
                        // lets every entry through unless a status reports failure without
                        // carrying the Successful code.
                        if (!result.Status.IsSuccessful
                            && !(result.Status.StatusData is ConfigurationStatusCode statusCode && statusCode == ConfigurationStatusCode.Successful))
                        {
                            continue;
                        }

                        IdedValueItemReferenceIdentifier valueIdentifier = result.WriteValueInfo.ValueIdentifier;
                        // Each reported parameter carries its symbol name, type and size, class
                        // and characteristic record membership, each looked up separately in the
                        // device description.
                        string symbolNameFromItemId = this.m_eddService.GetSymbolNameFromItemId(new ItemId(valueIdentifier.GetVariableItemId()), callHandleContext);
                        ParameterTypeAndSize parameterTypeAndSize = this.m_eddService.GetParameterTypeAndSize(valueIdentifier, callHandleContext);
                        ClassEnum parameterClass = this.m_eddService.GetParameterClass(valueIdentifier, callHandleContext);
                        bool isCharacteristicRecord = this.m_eddService.IsMemberOfCharacteristicRecord(valueIdentifier, callHandleContext);
                        transferConfigurationEvent.ParameterValues.Add(new ParameterValue(valueIdentifier, result.WriteValueInfo.Value, symbolNameFromItemId, parameterTypeAndSize, parameterClass, isCharacteristicRecord));
                        // writtenRefIds gathers only the parameters added to the event and is what
                        // GetConfigChangeCounterRefIds receives below.
                        writtenRefIds.Add(valueIdentifier);
                    }

                    // With no reported parameter there is no notification, no counter read and no
                    // change counter notice.
                    if (transferConfigurationEvent.ParameterValues.Any())
                    {
                        bool cccChanged = false;
                        if (onlineDataSource.GetConfigChangeCounterRefIds(callHandleContext, writtenRefIds, out List<IdedValueItemReferenceIdentifier> configurationChangeCounterRefIds))
                        {
                            // Overwritten by each successful read, so the value added to the event
                            // is always the one just read for that counter.
                            uint configurationChangeCounter = 0;
                            foreach (IdedValueItemReferenceIdentifier cccRefId in configurationChangeCounterRefIds)
                            {
                                // A counter is added only when it was current before the transfer
                                // and can be read now; counters missing from the earlier snapshot
                                // are skipped.
                                if (cccRefIds.TryGetValue(cccRefId, out bool cccIsCurrent) && cccIsCurrent
                                    && onlineDataSource.ReadConfigChangeCounter(callHandleContext, cccRefId, out configurationChangeCounter))
                                {
                                    string symbolNameFromItemId = this.m_eddService.GetSymbolNameFromItemId(new ItemId(cccRefId.GetVariableItemId()), callHandleContext);
                                    ParameterTypeAndSize parameterTypeAndSize = this.m_eddService.GetParameterTypeAndSize(cccRefId, callHandleContext);
                                    ClassEnum parameterClass = this.m_eddService.GetParameterClass(cccRefId, callHandleContext);
                                    transferConfigurationEvent.ParameterValues.Add(new ParameterValue(cccRefId, configurationChangeCounter, symbolNameFromItemId, parameterTypeAndSize, parameterClass, false));
                                    cccChanged = true;
                                }
                            }
                        }

                        // The notification is sent after all counters have been added and before
                        // the change counter service is told.
                        this.m_notificationService.ReportNotification(transferConfigurationEvent);

                        if (cccChanged)
                        {
                            this.m_configChangeCounterService.NotifyThatCccChanged();
                        }
                    }
                }

                // Upload follows the same pattern without change counters and does not need an
                // online data source.
                if (rootWorkspaceHandle.WorkspaceId == WorkspaceId.Upload)
                {
                    TransferConfigurationEvent transferConfigurationEvent = new TransferConfigurationEvent(status, m_view, m_transferConfigWorkspaceDirector.View, callHandleContext.Context);
                    foreach (KeyValuePair<CompoundKey, WriteValueInfoResult> writeValueInfoResult in writes)
                    {
                        WriteValueInfoResult result = writeValueInfoResult.Value;
                        if (!result.Status.IsSuccessful
                            && !(result.Status.StatusData is ConfigurationStatusCode statusCode && statusCode == ConfigurationStatusCode.Successful))
                        {
                            continue;
                        }

                        IdedValueItemReferenceIdentifier valueIdentifier = result.WriteValueInfo.ValueIdentifier;
                        string symbolNameFromItemId = this.m_eddService.GetSymbolNameFromItemId(new ItemId(valueIdentifier.GetVariableItemId()), callHandleContext);
                        ParameterTypeAndSize parameterTypeAndSize = this.m_eddService.GetParameterTypeAndSize(valueIdentifier, callHandleContext);
                        ClassEnum parameterClass = this.m_eddService.GetParameterClass(valueIdentifier, callHandleContext);
                        bool isCharacteristicRecord = this.m_eddService.IsMemberOfCharacteristicRecord(valueIdentifier, callHandleContext);
                        transferConfigurationEvent.ParameterValues.Add(new ParameterValue(valueIdentifier, result.WriteValueInfo.Value, symbolNameFromItemId, parameterTypeAndSize, parameterClass, isCharacteristicRecord));
                    }

                    if (transferConfigurationEvent.ParameterValues.Any())
                    {
                        this.m_notificationService.ReportNotification(transferConfigurationEvent);
                    }
                }

                // The cache invalidation is published for the destination system only when at
                // least one write succeeded.
                if (valueChangedEventArgs.ValueList.Any())
                {
                    this.m_eventFacilitator.Publish(spec.Destination.SystemId, new InvalidateCacheEventArgs(spec.Destination.ViewEnum, spec.Destination.SystemId, valueChangedEventArgs));
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the pass loop, such as the unsupported direction,
                // symbol lookups or notification errors, and replaces any earlier status with
                // FailedOther.
                LogEntry logEntry = new LogEntry("Exception caught while processing TransferConfig", new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.m_logger.Log(logEntry);
                status = new ConfigurationStatus(ConfigurationStatusCode.FailedOther);
            }

            return status;
        }

        /// <summary>
        /// Processes a menu: checks it exists and is valid, runs the actions of the transfer step and processes its items.
        /// </summary>
        /// <param name="reference">Reference of the menu.</param>
        /// <param name="transferConfigStep">Transfer operator step.</param>
        /// <param name="workspaceHandle">Workspace handle for the get calls.</param>
        /// <param name="transferConfigEndPoint">Endpoint specified by the user.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <param name="writes">Results of the writes.</param>
        /// <param name="results">Final results from the call.</param>
        /// <param name="sb">String builder that while processing, stores the result.</param>
        /// <param name="level">Indentation level.</param>
        /// <returns>Returns status after processing the menu.</returns>
        private ConfigurationStatus ProcessMenu(Reference reference, TransferConfigOperator.TransferConfigStep transferConfigStep, WorkspaceHandle workspaceHandle, TransferConfigEndPoint transferConfigEndPoint, CallHandleContext callHandleContext, IDictionary<CompoundKey, WriteValueInfoResult> writes, IDictionary<CompoundKey, WriteValueInfoResult> results, StringBuilder sb, int level)
        {
            // Stays the default success unless the children listing or a child fails; pre and post
            // action failures are returned directly instead.
            ConfigurationStatus status = new ConfigurationStatus();
            IdedNonValueItemReferenceIdentifier menuIdentifier = (IdedNonValueItemReferenceIdentifier)reference.Identifier;
            // The last element of the attribute access key holds the menu's own item id, which is
            // used for the existence check and to build the key for listing its items.
            uint menuItemId = menuIdentifier.AttributeAccessKey.KeyElements.Last().ItemId;

            // One id is passed in, so First() reads its single existence isCharacteristicRecord.
            if (!this.m_eddService.DoItemsExist(new List<ItemId>() { new ItemId(menuItemId) }, callHandleContext).First())
            {
                // A missing menu returns FailedNoSodsReferenceBuilt, which ProcessReference does
                // not swallow, so it stops the walk and fails the transfer.
                this.m_logger.Log(
                    new LogEntry("Menu [" + menuIdentifier.ToFullString() + "] not found in the EDD",
                    new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error));
                return new ConfigurationStatus(ConfigurationStatusCode.FailedNoSodsReferenceBuilt);
            }

            // The menu line is started before the validity check so that the skip message can
            // finish it.
            sb.Append('\t', level);
            sb.Append($"- {reference.Identifier.ResolvedItemType}     '{((IdedItem)reference.DdItem).Name,-28}' {((ReferenceIdentifier)reference.Identifier).ToFullString()}");

            // An invalid menu returns DDVISInvalid, which ProcessReference treats as a skip: none
            // of its actions or items run, and its siblings carry on.
            if (!this.IsValid(menuIdentifier, callHandleContext))
            {
                sb.AppendLine(" has VALIDITY==false: skipping");
                return new ConfigurationStatus(ConfigurationStatusCode.DDVISInvalid);
            }

            sb.AppendLine();
            // Action lines and child lines are indented one tab deeper than the menu line.
            level++;

            // Actions only run in the writing pass; the precheck pass walks the same menus without
            // running any of them.
            if (transferConfigStep == TransferConfigOperator.TransferConfigStep.TransferStep)
            {
                ActionTypeEnum preActionType = workspaceHandle.WorkspaceId == WorkspaceId.Download
                    ? ActionTypeEnum.PreDownloadActions
                    : ActionTypeEnum.PreUploadActions;
                // The action handler receives the menu identifier and the workspace handle, so
                // actions run against the upload or download workspace picked for the transfer.
                NonInteractiveActionsResult preActionsResult = this.ExecuteNonInteractiveActions(menuIdentifier, preActionType, workspaceHandle, callHandleContext);
                sb.Append('\t', level);

                if (preActionsResult.ActionList.Count != 0)
                {
                    // Aggregate without a seed throws on an empty list, which the Count check
                    // prevents; for actions a and b the trace reads 'a, b'.
                    string processedActions = preActionsResult.ActionList.Aggregate((first, second) => first + ", " + second);
                    sb.Append($"{preActionType} processed: '{processedActions}'.");
                }
                else
                {
                    sb.Append($"No {preActionType} found.");
                }

                // A failing pre action returns its status before any child is processed or any
                // post action runs.
                if (!preActionsResult.ConfigurationStatus.IsSuccessful)
                {
                    sb.AppendLine($" - Errors occurred while running {preActionType}");
                    return preActionsResult.ConfigurationStatus;
                }

                // Skip and Abort give a skipped status that ProcessReference swallows, so only
                // this menu's items are left out; a UI builtin gives TransferAbortedByUiBuiltin,
                // which stops the whole transfer. Any other abort type continues into the items.
                switch (preActionsResult.AbortTypeEnum)
                {
                    case AbortTypeEnum.Skip:
                    case AbortTypeEnum.Abort:
                        sb.AppendLine(" - Skipping due to Action abort");
                        return new ConfigurationStatus(workspaceHandle.WorkspaceId == WorkspaceId.Download
                            ? ConfigurationStatusCode.PreDownloadActionsSkipped
                            : ConfigurationStatusCode.PreUploadActionsSkipped);

                    case AbortTypeEnum.UiBuiltin:
                        sb.AppendLine(" - Aborting Transfer due to UI Builtin detected");
                        return new ConfigurationStatus(ConfigurationStatusCode.TransferAbortedByUiBuiltin);
                }

                sb.AppendLine();
            }

            // The key names the Items attribute of this menu, with element id 0, so the listing
            // returns the menu's items.
            IList<ReferenceIdentifierElement> referenceIdentifierElements = new List<ReferenceIdentifierElement>
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Menu, menuItemId),
                    new ReferenceIdentifierElement(ItemTypeEnum.Items, 0u)
                };
            GetChildrenSpecifier getChildrenSpecifier = new GetChildrenSpecifier(
                new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Items, new CompoundKey(referenceIdentifierElements)),
                workspaceHandle,
                callHandleContext.Context);
            GetChildrenResult getChildren = this.m_referenceListBuilder.GetChildren(getChildrenSpecifier, callHandleContext);
            // A failed listing is stored in status rather than returned, so the post actions below
            // still run.
            if (!getChildren.Status.IsSuccessful)
            {
                LogEntry logEntry = new LogEntry($"GetChildren for Menu [Id: {reference}] failed.", new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Status", getChildren.Status);
                this.m_logger.Log(logEntry);
                status = new ConfigurationStatus(ConfigurationStatusCode.FailedConfigurationOperationFailed, getChildren.Status);
            }
            else
            {
                // The first failing child stops the loop, and its status is what the menu returns
                // unless a post action fails.
                foreach (Reference child in getChildren.Children)
                {
                    status = this.ProcessReference(child, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    if (!status.IsSuccessful)
                    {
                        break;
                    }
                }
            }

            // Post actions run after the items even when the listing or a child failed.
            if (transferConfigStep == TransferConfigOperator.TransferConfigStep.TransferStep)
            {
                ActionTypeEnum postActionType = workspaceHandle.WorkspaceId == WorkspaceId.Download
                    ? ActionTypeEnum.PostDownloadActions
                    : ActionTypeEnum.PostUploadActions;
                NonInteractiveActionsResult postActionsResult = this.ExecuteNonInteractiveActions(menuIdentifier, postActionType, workspaceHandle, callHandleContext);
                sb.Append('\t', level);

                if (postActionsResult.ActionList.Count != 0)
                {
                    string processedActions = postActionsResult.ActionList.Aggregate((first, second) => first + ", " + second);
                    sb.Append($"{postActionType} processed: '{processedActions}'.");
                }
                else
                {
                    sb.Append($"No {postActionType} found.");
                }

                // A failing post action replaces any status coming from the items.
                if (!postActionsResult.ConfigurationStatus.IsSuccessful)
                {
                    sb.AppendLine(" - Errors occurred while running Actions");
                    return postActionsResult.ConfigurationStatus;
                }

                // Unlike the pre actions, Skip and Abort are not checked here, so once the items
                // have run those abort types change nothing.
                if (postActionsResult.AbortTypeEnum == AbortTypeEnum.UiBuiltin)
                {
                    sb.AppendLine(" - Aborting Transfer due to UI Builtin detected");
                    return new ConfigurationStatus(ConfigurationStatusCode.TransferAbortedByUiBuiltin);
                }

                sb.AppendLine();
            }

            return status;
        }

        /// <summary>
        /// Returns status after processing the reference.
        /// </summary>
        /// <param name="reference">References from the device.</param>
        /// <param name="transferConfigStep">Transfer operator step.</param>
        /// <param name="workspaceHandle">Workspace handle for the get calls.</param>
        /// <param name="transferConfigEndPoint">Endpoint specified by the user.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <param name="writes">Results of the writes.</param>
        /// <param name="results">Final results from the call.</param>
        /// <param name="sb">String builder that while processing, stores the result.</param>
        /// <param name="level">Indentation level.</param>
        /// <returns>Returns status after processing the reference.</returns>
        private ConfigurationStatus ProcessReference(Reference reference, TransferConfigOperator.TransferConfigStep transferConfigStep, WorkspaceHandle workspaceHandle, TransferConfigEndPoint transferConfigEndPoint, CallHandleContext callHandleContext, IDictionary<CompoundKey, WriteValueInfoResult> writes, IDictionary<CompoundKey, WriteValueInfoResult> results, StringBuilder sb, int level)
        {
            // Default success is returned for every item that is processed or ignored without a
            // failure the parent must see.
            ConfigurationStatus status = new ConfigurationStatus();
            // Dispatches on the resolved item type; any failure returned from here stops the
            // parent's child loop.
            switch (reference.Identifier.ResolvedItemType)
            {
                case ItemTypeEnum.Menu:
                {
                    ConfigurationStatus menuStatus = this.ProcessMenu(reference, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    if (menuStatus.IsSuccessful)
                    {
                        break;
                    }

                    // The cast expects StatusData to hold a ConfigurationStatusCode; another type
                    // would throw and end the pass through the catch in TransferConfigCall.
                    switch ((ConfigurationStatusCode)menuStatus.StatusData)
                    {
                        // Invalid menus and skipped actions only leave out this menu; the parent
                        // continues with the next sibling.
                        case ConfigurationStatusCode.DDVISInvalid:
                        case ConfigurationStatusCode.PreUploadActionsSkipped:
                        case ConfigurationStatusCode.PostUploadActionsSkipped:
                        case ConfigurationStatusCode.PreDownloadActionsSkipped:
                        case ConfigurationStatusCode.PostDownloadActionsSkipped:
                            break;

                        default:
                            status = menuStatus;
                            break;
                    }

                    break;
                }

                case ItemTypeEnum.Variable:
                {
                    // Variables are the only items that are read, checked and written.
                    ConfigurationStatus writeValue = this.ProcessValue(reference, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    if (!writeValue.IsSuccessful)
                    {
                        ConfigurationStatusCode statusCode = (ConfigurationStatusCode)writeValue.StatusData;
                        // Invalid and out-of-range values are swallowed so the walk continues, and
                        // out-of-range ones are picked up later from results. Bad quality and
                        // write failures propagate and stop the walk.
                        if (statusCode != ConfigurationStatusCode.DDVISInvalid && statusCode != ConfigurationStatusCode.ValueOutOfRange)
                        {
                            status = writeValue;
                        }
                    }

                    break;
                }

                case ItemTypeEnum.Record:
                case ItemTypeEnum.Collection:
                case ItemTypeEnum.VariableList:
                case ItemTypeEnum.Block:
                {
                    // Records, collections, variable lists and blocks hold their children under
                    // the Members attribute.
                    status = this.ProcessContainer(reference, ItemTypeEnum.Members, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    break;
                }

                case ItemTypeEnum.ArrayItem:
                case ItemTypeEnum.List:
                case ItemTypeEnum.ItemArrayItem:
                case ItemTypeEnum.ValueArray:
                {
                    // Arrays and lists hold their children under the Elements attribute.
                    status = this.ProcessContainer(reference, ItemTypeEnum.Elements, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    break;
                }

                case ItemTypeEnum.EditDisplay:
                case ItemTypeEnum.Refresh:
                case ItemTypeEnum.Unit:
                case ItemTypeEnum.WriteAsOne:
                case ItemTypeEnum.Blob:
                case ItemTypeEnum.Plugin:
                case ItemTypeEnum.Chart:
                case ItemTypeEnum.Graph:
                case ItemTypeEnum.Image:
                case ItemTypeEnum.Grid:
                {
                    // These types are only written to the trace as Ignored and return success, so
                    // they never stop the walk.
                    sb.Append('\t', level);
                    sb.AppendLine($"- {reference.Identifier.ResolvedItemType.ToString()} '{((IdedItem)reference.DdItem).Name,-28}' {((ReferenceIdentifier)reference.Identifier).ToFullString()} \tIgnored");
                    break;
                }

                default:
                {
                    this.m_logger.Log(
                        new LogEntry($"Unhandled ResolvedItemType in ProcessReference: Type: [{reference.Identifier.ResolvedItemType.ToString()}] Id: [{((ReferenceIdentifier)reference.Identifier).ToFullString()}]",
                        new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Warning));
                    // Any other item type fails with FailedFeatureNotSupported, which propagates
                    // and stops the walk.
                    status = new ConfigurationStatus(ConfigurationStatusCode.FailedFeatureNotSupported);
                    break;
                }
            }

            return status;
        }

        /// <summary>
        /// Gets the actions and executes them.
        /// </summary>
        /// <param name="idedNonValueItemReferenceIdentifier">Reference Identifier.</param>
        /// <param name="actionTypeEnum">Type of the actions to run.</param>
        /// <param name="workspaceHandle">Workspacehandle.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <returns>NonInteractive actions executed.</returns>
        private NonInteractiveActionsResult ExecuteNonInteractiveActions(IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceIdentifier, ActionTypeEnum actionTypeEnum, WorkspaceHandle workspaceHandle, CallHandleContext callHandleContext)
        {
            // Passes the menu identifier, action type and workspace straight to the action handler
            // and returns its result unchanged.
            return this.m_actionHandler.ExecuteNonInteractiveMethodActions(idedNonValueItemReferenceIdentifier, actionTypeEnum, workspaceHandle, callHandleContext);
        }

        /// <summary>
        /// Processes values.
        /// </summary>
        /// <param name="reference">References from the device.</param>
        /// <param name="transferConfigStep">Transfer Config Step.</param>
        /// <param name="workspaceHandle">Handle to the workspace.</param>
        /// <param name="transferConfigEndPoint">Endpoint specified by the user.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <param name="writes">Intermediate results for TransferConfig.</param>
        /// <param name="results">Results for TransferConfig.</param>
        /// <param name="sb">String builder that while processing, stores the result.</param>
        /// <param name="level">Indentation level.</param>
        /// <returns>Returns the status after processing values.</returns>
        private ConfigurationStatus ProcessValue(
            Reference reference,
            TransferConfigOperator.TransferConfigStep transferConfigStep,
            WorkspaceHandle workspaceHandle,
            TransferConfigEndPoint transferConfigEndPoint,
            CallHandleContext callHandleContext,
            IDictionary<CompoundKey, WriteValueInfoResult> writes,
            IDictionary<CompoundKey, WriteValueInfoResult> results,
            StringBuilder sb,
            int level)
        {
            // A variable needs a value identifier, because its ValueAccessKey is the key for both
            // writes and results.
            IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = reference.Identifier as IdedValueItemReferenceIdentifier;
            if (idedValueItemReferenceIdentifier == null)
            {
                this.m_logger.Log(
                  new LogEntry($"{((ReferenceIdentifier)reference.Identifier).ToFullString()} is not a {nameof(IdedValueItemReferenceIdentifier)}",
                  new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error));
                // FailedInvalidValueReference is not swallowed by ProcessReference, so it ends the
                // walk.
                return new ConfigurationStatus(ConfigurationStatusCode.FailedInvalidValueReference);
            }

            sb.Append('\t', level);
            sb.Append($"- {reference.Identifier.ResolvedItemType} '{((IdedItem)reference.DdItem).Name,-28}' {((ReferenceIdentifier)reference.Identifier).ToFullString()}");
            // Reaching the same value through another menu yields the same key and so finds the
            // same entries.
            CompoundKey valueAccessKey = idedValueItemReferenceIdentifier.ValueAccessKey;

            // A value already written in this transfer, for instance through a second menu or as
            // an extra result of an earlier write, is not written again. During the precheck pass
            // writes is still empty.
            if (transferConfigStep == TransferConfigOperator.TransferConfigStep.TransferStep && writes.ContainsKey(valueAccessKey))
            {
                sb.AppendLine("\tSkipped - this parameter has already been successfully written.");
                return new ConfigurationStatus();
            }

            // Invalid values return DDVISInvalid, which ProcessReference swallows so the siblings
            // continue.
            if (!this.IsValid(idedValueItemReferenceIdentifier, callHandleContext))
            {
                sb.AppendLine(" has VALIDITY==false: Skipping");
                return new ConfigurationStatus(ConfigurationStatusCode.DDVISInvalid);
            }

            GetValueSpecifier getValueSpecifier = new GetValueSpecifier(idedValueItemReferenceIdentifier, workspaceHandle, callHandleContext.Context);
            // The value is read from the workspace picked by the transfer direction, with Begin
            // and End called back to back on the director.
            Value value = this.m_transferConfigWorkspaceDirector.EndGetUnscaledValue(
                this.m_transferConfigWorkspaceDirector.BeginGetUnscaledValue(getValueSpecifier, callHandleContext, null, null));
            // The write info is built before the checks so that rejected values are still recorded
            // in results with their identifier and data; it also carries the restriction flag
            // taken from the parameter class.
            WriteValueInfo writeValueInfo = new WriteValueInfo(idedValueItemReferenceIdentifier, value.Data, this.IsTransferRestricted(idedValueItemReferenceIdentifier, callHandleContext));
            DataQuality quality = value.Quality;

            // A value is rejected when its quality reports an error or is not usable, and for an
            // upload also when it is a default value. ValueQualityBad is not swallowed by
            // ProcessReference, so it stops the walk.
            if (quality.IsError
                || !quality.IsUsable
                || (workspaceHandle.WorkspaceId == WorkspaceId.Upload && quality.IsDefault))
            {
                ConfigurationStatus qualityStatus = new ConfigurationStatus(ConfigurationStatusCode.ValueQualityBad);
                results[valueAccessKey] = new WriteValueInfoResult(writeValueInfo, qualityStatus);
                sb.AppendLine(string.Format("\t\tValue: ERROR: [{0}], [{1}]", quality.Quality, quality.AdditionalInformation));
                return qualityStatus;
            }

            sb.Append(string.Format("\t[{0}] Value: {1}", quality.Quality, value.Data));

            // The out-of-range check only applies to downloads; the value is recorded in results
            // and returns ValueOutOfRange, which ProcessReference swallows so the rest of the tree
            // is still checked.
            if (workspaceHandle.WorkspaceId == WorkspaceId.Download && quality.SecondaryQuality == QualityEnum.ValueOutOfRange)
            {
                // Mark this parameter as not transferrable since it failed a check
                ConfigurationStatus outOfRangeStatus = new ConfigurationStatus(ConfigurationStatusCode.ValueOutOfRange);
                results[valueAccessKey] = new WriteValueInfoResult(writeValueInfo, outOfRangeStatus);
                sb.AppendLine(" which is OutOfRange: Skipping");
                return outOfRangeStatus;
            }

            // In the precheck pass neither variable changes, so a value that passed the checks
            // returns success without being written.
            bool writeFailed = false;
            Status configurationStatus = null;

            if (transferConfigStep == TransferConfigOperator.TransferConfigStep.TransferStep)
            {
                List<WriteValueInfo> parameterNeedsWrite = new List<WriteValueInfo>() { writeValueInfo };

                // One value is sent per call, but every returned result is filed under its own
                // key: successes go into writes and failures into results.
                foreach (WriteValueInfoResult writeValueInfoResult in this.m_dataSource.WriteValues(transferConfigEndPoint.SystemId, parameterNeedsWrite, callHandleContext, false, false))
                {
                    CompoundKey resultKey = writeValueInfoResult.WriteValueInfo.ValueIdentifier.ValueAccessKey;
                    if (writeValueInfoResult.Status.IsSuccessful)
                    {
                        writes[resultKey] = writeValueInfoResult;
                    }
                    else
                    {
                        // Any failed result sets writeFailed, even one for another key.
                        writeFailed = true;
                        results[resultKey] = writeValueInfoResult;

                        // Only a failure for this value supplies the inner status and the log
                        // entry; when only other keys failed, the WriteFailed status below has a
                        // null inner status.
                        if (resultKey.Equals(valueAccessKey))
                        {
                            configurationStatus = writeValueInfoResult.Status;
                            this.m_logger.Log(new LogEntry($"{((ReferenceIdentifier)writeValueInfoResult.WriteValueInfo.ValueIdentifier).ToFullString()} write returned Status = {writeValueInfoResult.Status.StatusData}",
                                new List<string> { "ConfigurationManager", "TransferConfig", "TransferConfigVerbose" }, TraceEventType.Warning));
                            sb.Append($" Write Error: {writeValueInfoResult.Status.StatusData}");
                        }
                    }
                }
            }

            // Finishes the trace line whether or not a write happened.
            sb.AppendLine();

            if (writeFailed)
            {
                // WriteFailed is not swallowed by ProcessReference, so a failed write stops the
                // walk and the transfer reports TransferFailed.
                return new ConfigurationStatus(ConfigurationStatusCode.WriteFailed, configurationStatus);
            }

            return new ConfigurationStatus();
        }

        /// <summary>
        /// Checks if the parameter class marks the reference as no-transfer or global.
        /// </summary>
        /// <param name="idedValueItemReferenceIdentifier">Reference Identifier.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <returns>Returns true if the parameter is no-transfer or global.</returns>
        private bool IsTransferRestricted(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext callHandleContext)
        {
            // The isCharacteristicRecord names are treated as independent bits. A class holding either NO_TRANSFER
            // or GLOBAL, alone or together with other flags, is restricted.
            ClassEnum parameterClasss = this.m_eddService.GetParameterClass(idedValueItemReferenceIdentifier, callHandleContext);

            if ((parameterClasss & ClassEnum.NO_TRANSFER) == ClassEnum.NO_TRANSFER)
            {
                return true;
            }

            if ((parameterClasss & ClassEnum.GLOBAL) == ClassEnum.GLOBAL)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the validity attribute of the reference through eddAttributesSpecifier.
        /// </summary>
        /// <param name="idedItemReferenceIdentifier">Reference Identifier.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <returns>Returns true if the reference is valid.</returns>
        private bool IsValid(IdedItemReferenceIdentifier idedItemReferenceIdentifier, CallHandleContext callHandleContext)
        {
            // Every failure in this method throws instead of returning false, so it ends the
            // current pass through the catch in TransferConfigCall with FailedOther.
            if (idedItemReferenceIdentifier == null)
            {
                throw new ArgumentNullException("idedItemReferenceIdentifier");
            }

            // Only the Validity attribute is requested, and only the first resolver found is asked
            // for it.
            List<AttributeSpecifier> attributeSpecifiers = new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Validity) };
            EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(idedItemReferenceIdentifier, attributeSpecifiers, callHandleContext);

            AttributeResolverContainer attributeResolver = this.m_attributeResolverLocator.GetAttributeResolvers(eddAttributesSpecifier).FirstOrDefault();
            if (attributeResolver == null)
            {
                throw new StatusException(new Status(ConfigurationStatusCode.FailedResultNotAvailable, StatusType.Logic, false), "Resolver not available for Validity of DD Template.");
            }

            AttributeResult attributeResult;
            // First throws if the resolver returns no results; one result is expected for the
            // single attribute requested.
            attributeResult = attributeResolver.AttributeResolver.GetAttributes(eddAttributesSpecifier, callHandleContext).First();

            if (attributeResult == null)
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.FailedConfigurationOperationFailed), "Unexpected null return.");
            }

            if (!attributeResult.Status.IsSuccessful)
            {
                throw new StatusException(attributeResult.Status, String.Format("Unable to get validity value for {0}", idedItemReferenceIdentifier));
            }

            // The attribute value is cast to bool; a value of any other type throws
            // InvalidCastException.
            return (bool)attributeResult.Value;
        }

        /// <summary>
        /// Processes each of the references.
        /// </summary>
        /// <param name="reference">References from the device.</param>
        /// <param name="itemTypeEnum">Item Type.</param>
        /// <param name="transferConfigStep">Transfer Operator step.</param>
        /// <param name="workspaceHandle">Handle to the workspace to get the items.</param>
        /// <param name="transferConfigEndPoint">Endpoint specified by the user.</param>
        /// <param name="callHandleContext">Context of the caller.</param>
        /// <param name="writes">Results of the writes.</param>
        /// <param name="results">Final results from the call.</param>
        /// <param name="sb">String builder that while processing, stores the result.</param>
        /// <param name="level">Indentation level.</param>
        /// <returns>Returns status after processing the references.</returns>
        private ConfigurationStatus ProcessContainer(
            Reference reference,
            ItemTypeEnum itemTypeEnum,
            TransferConfigOperator.TransferConfigStep transferConfigStep,
            WorkspaceHandle workspaceHandle,
            TransferConfigEndPoint transferConfigEndPoint,
            CallHandleContext callHandleContext,
            IDictionary<CompoundKey, WriteValueInfoResult> writes,
            IDictionary<CompoundKey, WriteValueInfoResult> results,
            StringBuilder sb,
            int level)
        {
            ConfigurationStatus configurationStatus = new ConfigurationStatus();

            // A container needs a non-value identifier, because its children are listed through an
            // attribute keyword identifier built from it.
            if (reference.Identifier is IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceIdentifier)
            {
                // Unlike an invalid menu, an invalid container returns plain success, so its
                // parent continues without any special code.
                if (!this.IsValid(idedNonValueItemReferenceIdentifier, callHandleContext))
                {
                    sb.Append('\t', level);
                    sb.AppendLine($"- {reference.Identifier.ResolvedItemType}     '{((IdedItem)reference.DdItem).Name,-28}' {((ReferenceIdentifier)reference.Identifier).ToFullString()} has VALIDITY==false: skipping");
                    return new ConfigurationStatus();
                }

                // The keyword identifier selects Members or Elements, as chosen by
                // ProcessReference for this item type.
                GetChildrenResult getChildren = this.m_referenceListBuilder.GetChildren(new GetChildrenSpecifier(this.m_referenceIdentifierBuilder.CreateAttributeKeywordReferenceIdentifier(idedNonValueItemReferenceIdentifier, itemTypeEnum), workspaceHandle, callHandleContext.Context), callHandleContext);
                if (!getChildren.Status.IsSuccessful)
                {
                    LogEntry logEntry = new LogEntry("GetChildren for Container [Id: " + ((ReferenceIdentifier)reference.Identifier).ToFullString() + "] failed.", new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", getChildren.Status);
                    this.m_logger.Log(logEntry);
                    // A failed listing returns FailedConfigurationOperationFailed at once, and
                    // ProcessReference passes it up, which stops the walk.
                    return new ConfigurationStatus(ConfigurationStatusCode.FailedConfigurationOperationFailed, getChildren.Status);
                }

                // The header is written only after a successful listing, so a failed listing
                // leaves no trace line for this container.
                sb.Append('\t', level);
                sb.AppendLine($"- {reference.Identifier.ResolvedItemType}     '{((IdedItem)reference.DdItem).Name,-28}' {((ReferenceIdentifier)reference.Identifier).ToFullString()} contains:");
                level++;
                // Children sit one level deeper; the first failing child stops the loop, and its
                // status is returned.
                foreach (Reference child in getChildren.Children)
                {
                    configurationStatus = this.ProcessReference(child, transferConfigStep, workspaceHandle, transferConfigEndPoint, callHandleContext, writes, results, sb, level);
                    if (!configurationStatus.IsSuccessful)
                    {
                        break;
                    }
                }

                return configurationStatus;
            }

            // Reached only when the identifier is of another kind; FailedInvalidNonValueReference
            // propagates and ends the walk.
            this.m_logger.Log(
                new LogEntry($"{((ReferenceIdentifier)reference.Identifier).ToFullString()} is not a {nameof(IdedNonValueItemReferenceIdentifier)}",
                new List<string> { "ConfigurationManager", "TransferConfig" }, TraceEventType.Error));

            return new ConfigurationStatus(ConfigurationStatusCode.FailedInvalidNonValueReference);
        }

        /// <summary>
        /// Handle and Dispose events.
        /// </summary>
        /// <param name="disposing">Default dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Once disposal has happened the flag turns later calls into no-ops.
            if (!this.m_disposedValue)
            {
                if (disposing)
                {
                    // The data source and the workspace director are disposed even though they
                    // were injected; the other injected services are not disposed here.
                    this.m_dataSource.Dispose();
                    this.m_transferConfigWorkspaceDirector.Dispose();
                    LogEntry logEntry = new LogEntry("TransferConfigOperator deleted", new List<string> { "LifetimeManagement", "TransferConfig" }, null, TraceEventType.Information);
                    this.m_logger.Log(logEntry);
                    this.m_disposedValue = true;
                }
            }
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Dispose only calls Dispose(true), so repeated calls do nothing after the first.
            this.Dispose(true);
        }
    }
}

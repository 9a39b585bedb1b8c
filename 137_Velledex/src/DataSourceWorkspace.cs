/*
 * Keeps a modifiable workspace that also serves as a data source. List inserts and deletes are
 * applied to the workspace's own list container and then forwarded to the underlying DataSource.
 * After that the list-count parameter is rewritten and change notifications are raised for every
 * element whose position moved. TryWriteValues reads back the source value of each modified
 * variable, writes them all to a target data source, and drops saved variables from workspace
 * storage. WriteValues sends each incoming write through the base class's WriteVariableValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

public class DataSourceWorkspace : ModifiableWorkspace, IValueWriteHandler, ICommitWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    /// <summary>
    /// Passes WorkspaceId.Unused as the workspace id, which matches what GetDatasourceId returns.
    /// </summary>
    public DataSourceWorkspace(IDataSource storage, IEddService eddService, IView view, IDefaultValueResolver resolver, IWorkspaceStorage workspaceStorage, IAttributeResolverLocator attributeResolverLocator, ILogger logger, IConfigurationSettings configurationSettings, ICallContextManager callContextManager, ICircularDependencyChecker circularDepdendencyChecker, IActionHandler actionHandler)
        : base(storage, eddService, view, workspaceStorage, attributeResolverLocator, resolver, logger, configurationSettings, callContextManager, circularDepdendencyChecker, WorkspaceId.Unused, actionHandler)
    {
    }

    public override void Dispose()
    {
        base.Dispose();

        // Detaches this instance's handlers from the DataSource value events once base disposal
        // has finished.
        DataSource.NotifyValueChanged -= OnNotifyValueChanged;
        DataSource.NotifyValueWritten -= OnNotifyValueWritten;
    }

    public override WorkspaceId GetDatasourceId()
    {
        return WorkspaceId.Unused;
    }

    /// <summary>
    /// Left empty, so state-change notifications from the base class produce nothing in this
    /// workspace.
    /// </summary>
    protected override void NotifyStateChanged()
    {
    }

    /// <summary>
    /// Inserts elements into a list at index. The container is fetched from workspace storage, or
    /// created if absent. The affected elements are captured before and after the local insert, the
    /// insert is forwarded to DataSource together with the new elements' values, and then the count
    /// parameter and change notifications are updated.
    /// </summary>
    public void WriteNonValueItemRange(IdedNonValueItemReferenceIdentifier listReferenceIdentifier, UInt32 index, UInt32 elements, CallHandleContext context)
    {
        IList list = GetWorkspaceStorage().GetContainer(GetView().SystemId, listReferenceIdentifier) as IList;

        if (list == null)
        {
            list = GetWorkspaceStorage().CreateContainer(GetView().SystemId, listReferenceIdentifier, DataSource, GetEddService(), context) as IList;
        }

        // A container that is still null after creation is logged and ends the call with a plain
        // Exception, before either the container or DataSource is modified.
        if (list == null)
        {
            LogEntry logEntry = new LogEntry("Creating a list container return null.", new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("List reference identifier", listReferenceIdentifier);
            logger.Log(logEntry);
            throw new Exception("Unexpected null returned.");
        }

        // This snapshot is taken before ListInsert and a second one after it. Their union covers
        // the identifiers at the shifted positions both before and after the insert, so every
        // element whose value moved gets notified.
        IList<IdentifiedValue> shiftedOutElements = list.GetShiftedListElements(index, listReferenceIdentifier, GetEddService(), GetWorkspaceStorage(), GetView().SystemId, context);
        Tuple<DdItemReferenceIdentifier, object> listCount;
        // listCount receives the count parameter's identifier and its new value, and is consumed
        // by HandleListCountChanges.
        IList<IdentifiedValue> elementsToAdd = list.ListInsert(listReferenceIdentifier, index, elements, GetView().SystemId, DataSource, GetEddService(), GetWorkspaceStorage(), context, out listCount);

        List<WriteValueInfo> valueChanges = new List<WriteValueInfo>();
        foreach (IdentifiedValue identifiedValue in elementsToAdd)
        {
            valueChanges.Add(new WriteValueInfo(identifiedValue.ReferenceIdentifier, identifiedValue.Value, true));
        }

        IList<IdentifiedValue> shiftedInElements = list.GetShiftedListElements(index, listReferenceIdentifier, GetEddService(), GetWorkspaceStorage(), GetView().SystemId, context);
        // Union removes entries that compare equal, so an element present in both snapshots is
        // notified once.
        IEnumerable<IdentifiedValue> elementsToCleanUp = shiftedOutElements.Union(shiftedInElements);

        // Runs only after the local container has changed, so DataSource and the workspace
        // container receive the same index.
        DataSource.ListInsert(listReferenceIdentifier, index, GetView().SystemId, DataSource, context, valueChanges);

        HandleListCountChanges(listCount, context);
        HandleElementsToCleanUp(elementsToCleanUp, context);
    }

    /// <summary>
    /// Deletes the list element at index. If the container is not in workspace storage, the delete
    /// is still forwarded to DataSource, but listCount and removedElements stay null, so no count
    /// write or notification follows.
    /// </summary>
    public void WriteNonValueItem(IdedNonValueItemReferenceIdentifier listReferenceIdentifier, UInt32 index, CallHandleContext context)
    {
        IEnumerable<IdentifiedValue> removedElements = null;
        Tuple<DdItemReferenceIdentifier, object> listCount = null;

        IList list = GetWorkspaceStorage().GetContainer(GetView().SystemId, listReferenceIdentifier) as IList;
        if (list != null)
        {
            IList<IdentifiedValue> shiftedOutElements = list.GetShiftedListElements(index, listReferenceIdentifier, GetEddService(), GetWorkspaceStorage(), GetView().SystemId, context);
            listCount = list.ListDeleteElementAt(index);
            IList<IdentifiedValue> shiftedInElements = list.GetShiftedListElements(index, listReferenceIdentifier, GetEddService(), GetWorkspaceStorage(), GetView().SystemId, context);
            removedElements = shiftedOutElements.Union(shiftedInElements);
        }

        DataSource.ListDeleteElementAt(listReferenceIdentifier, index, GetView().SystemId, DataSource, context);
        HandleListCountChanges(listCount, context);
        if (removedElements != null)
        {
            HandleElementsToCleanUp(removedElements, context);
        }
    }

    /// <summary>
    /// Writes the new list count back through DataSource. It does nothing unless a count exists and
    /// its identifier is an IdedValueItemReferenceIdentifier.
    /// </summary>
    private void HandleListCountChanges(Tuple<DdItemReferenceIdentifier, object> listCount, CallHandleContext context)
    {
        if (listCount != null && (listCount.Item1 as IdedValueItemReferenceIdentifier) != null)
        {
            IdedValueItemReferenceIdentifier listCountReferenceIdentifier = ((IdedValueItemReferenceIdentifier)listCount.Item1);
            bool numericValue = IsDefinedInAnyClass(listCountReferenceIdentifier, context);
            WriteValueInfo countInfo = new WriteValueInfo(listCountReferenceIdentifier, listCount.Item2, numericValue);
            List<WriteValueInfo> countInfos = new List<WriteValueInfo> { countInfo };

            // Single expects exactly one result for the one count written. A failed status is
            // logged and rethrown as a ParameterListCountParameterRecalculationError
            // StatusException.
            if (!(DataSource.WriteValues(GetView().SystemId, countInfos, context, false, true).Single().Status.IsSuccessful))
            {
                LogEntry logEntry = new LogEntry("Updating list count parameter failed.", new List<string> { "General", "Configuration" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("List count reference identifier", listCountReferenceIdentifier);
                logger.Log(logEntry);
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ParameterListCountParameterRecalculationError));
            }
        }
    }

    /// <summary>
    /// Raises a single "ParameterValue" change covering the identifiers of all elements affected by
    /// the list operation.
    /// </summary>
    private void HandleElementsToCleanUp(IEnumerable<IdentifiedValue> elementsToCleanUp, CallHandleContext context)
    {
        List<IdedValueItemReferenceIdentifier> elementsToCleanUpIdentifiers = new List<IdedValueItemReferenceIdentifier>();
        foreach (IdentifiedValue identifiedValue in elementsToCleanUp)
        {
            elementsToCleanUpIdentifiers.Add(identifiedValue.ReferenceIdentifier);
        }

        RaiseValuesChanged(elementsToCleanUpIdentifiers, "ParameterValue", context);
    }

    /// <summary>
    /// Reports no update dependents for any value in this workspace.
    /// </summary>
    protected override bool HasUpdateDependents(IdedValueItemReferenceIdentifier valueReferenceIdentifier, CallHandleContext context)
    {
        return false;
    }

    /// <summary>
    /// Reports no watched relation for any value in this workspace.
    /// </summary>
    protected override bool IsRelationWatched(IdedValueItemReferenceIdentifier valueReferenceIdentifier, CallHandleContext context)
    {
        return false;
    }

    /// <summary>
    /// Copies modified variables into targetDataSource. Each variable's source value is read with
    /// the default write priority, and variables whose read fails are skipped without affecting the
    /// result. saveResult stays null when nothing was written. The method returns false if any
    /// write failed, or if variables were modified but none could be read.
    /// </summary>
    public bool TryWriteValues(IDataSource targetDataSource, CallHandleContext context, SystemId systemId, out List<WriteValueInfoResult> saveResult)
    {
        bool saveSuccessful = true;
        saveResult = null;

        GetModifiedVarListResult getModifiedVarListResult = GetModifiedVariables(context);
        List<WriteValueInfo> writeValueInfoList = new List<WriteValueInfo>();
        foreach (Reference variable in getModifiedVarListResult.ModifiedVarList)
        {
            GetSourceValueSpecifier getSourceValueSpecifier = new GetSourceValueSpecifier(systemId, (IdedValueItemReferenceIdentifier)variable.Identifier, configurationSettings.DefaultParameterWritePriority, context, true);

            // The callback is empty and EndGetSourceValue is called straight away, so the read
            // behaves synchronously. The second item of the state tuple is null.
            IAsyncResult getSourceResult = BeginGetSourceValue(getSourceValueSpecifier, context, asyncResult => { }, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, null));

            GetSourceValueResult sourceValueResult = EndGetSourceValue(getSourceResult);

            if (sourceValueResult.Status.IsSuccessful)
            {
                SourceValue sourceValue = sourceValueResult.Value;
                WriteValueInfo writeValueInfo = new WriteValueInfo((IdedValueItemReferenceIdentifier)variable.Identifier, sourceValue.Data, IsDefinedInAnyClass((IdedValueItemReferenceIdentifier)variable.Identifier, context));
                writeValueInfoList.Add(writeValueInfo);
            }
        }

        if (writeValueInfoList.Count > 0)
        {
            saveResult = targetDataSource.WriteValues(systemId, writeValueInfoList, context, true, true);

            foreach (WriteValueInfoResult valueResult in saveResult)
            {
                bool valueSaved = valueResult.Status.IsSuccessful;
                // A result whose status is not successful still counts as saved when its status
                // data is ConfigurationStatusCode.SaveSuccessful. For example, two results, one
                // IsSuccessful and one carrying SaveSuccessful, both count as saved.
                if (!valueSaved && valueResult.Status.StatusData is ConfigurationStatusCode && (ConfigurationStatusCode)valueResult.Status.StatusData == ConfigurationStatusCode.SaveSuccessful)
                {
                    valueSaved = true;
                }

                if (!valueSaved)
                {
                    saveSuccessful = false;
                }
                else if (GetWorkspaceStorage().Get(GetView().SystemId, (IdedItemReferenceIdentifier)valueResult.WriteValueInfo.ValueIdentifier) is IVariable)
                {
                    // Only saved entries held in workspace storage as IVariable are removed;
                    // failed ones stay, so they are still there for a later save.
                    GetWorkspaceStorage().Remove((IdedItemReferenceIdentifier)valueResult.WriteValueInfo.ValueIdentifier);
                }
            }
        }
        else if (getModifiedVarListResult.ModifiedVarList.Any())
        {
            // Modified variables existed, but none had a readable source value, so nothing was
            // saved.
            saveSuccessful = false;
        }

        return saveSuccessful;
    }

    /// <summary>
    /// Writes each entry on its own through WriteVariableValue, passing forBuiltinSaveValues on. It
    /// returns one result per input in the same order, and an empty input gives an empty list.
    /// </summary>
    public override List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc)
    {
        List<WriteValueInfoResult> result = new List<WriteValueInfoResult>();

        foreach (WriteValueInfo writeValueInfo in writeValueList)
        {
            Velledex.CCS.Common.Status.Status status = WriteVariableValue(writeValueInfo.ValueIdentifier, context, writeValueInfo.Value, true, forBuiltinSaveValues);

            result.Add(new WriteValueInfoResult(writeValueInfo, status));
        }

        return result;
    }
}

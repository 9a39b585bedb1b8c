/*
 * Keeps local edits to device values in a workspace storage in front of a data source: reads are
 * served from the stored edit while a variable is modified, and from the data source otherwise.
 * Writes go through WriteVariableValue, which creates or updates a storage variable and raises
 * ParameterValue and IsModifiedValue change events. CommitChanges sends the modified values to the
 * data source and drops the applied ones, while DiscardChanges drops them all. Reads adjust
 * quality from related modified variables, run read actions, mask bit items and flag range results
 * before completing an async result. Incoming data source notifications are filtered so stored
 * edits are not reported over unless a builtin send-write command caused them, and Commit/Discard
 * are kept apart by a flag changed only while the storage object is locked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base for writable workspaces. Subclasses supply the data-source-level WriteValues, the
/// datasource id and the state-change notification, and this class handles edit tracking, commit,
/// discard and value reads on top of the storage from GetWorkspaceStorage().
/// </summary>
public abstract class ModifiableWorkspace : WorkspaceBase, ICommitWorkspace, IWritableWorkspace
{
    /// <summary>
    /// True while CommitChanges or DiscardChanges is running. Those two methods and SetScaledValue
    /// read or change it only while holding a lock on the workspace storage object. A second Commit
    /// or Discard, or a SetScaledValue, that arrives during that time throws InvalidUserCall
    /// instead of waiting.
    /// </summary>
    protected bool IsChangeOperationActive = false;
    /// <summary>
    /// Turns a storage key, or an EDD service reference, into the full value reference identifier
    /// that is used to address storage entries and to name values in change events.
    /// </summary>
    readonly ReferenceIdentifierBuilder _referenceIdentifierBuilder = new ReferenceIdentifierBuilder();

    /// <summary>
    /// Called after the set of modified variables may have grown or shrunk: on a first edit, after
    /// commit or discard removed entries, and after incoming changes removed entries.
    /// </summary>
    protected abstract void NotifyStateChanged();

    /// <summary>
    /// Data-source-level batch write. CommitChanges calls the DataSource's WriteValues with
    /// forceSave and true for the last two arguments, so this is the form a data source implements.
    /// </summary>
    public abstract List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc);

    /// <summary>
    /// Gets the identifier of the data this workspace stands for (the device, or a stand-in source).
    /// </summary>
    public abstract WorkspaceId GetDatasourceId();

    /// <summary>
    /// Constructor
    /// </summary>
    protected ModifiableWorkspace(
        IDataSource dataSource,
        IEddService eddService,
        IView deviceListView,
        IWorkspaceStorage workspaceStorageProvider,
        IAttributeResolverLocator attributeResolverLocator,
        IDefaultValueResolver defaultValueResolver,
        ILogger logger,
        IConfigurationSettings configurationSettingsProxy,
        ICallContextManager callContextManager,
        ICircularDependencyChecker circularDependencyChecker,
        WorkspaceId identifier,
        IActionHandler actionHandler)
    : base(dataSource, eddService, deviceListView, defaultValueResolver, logger, configurationSettingsProxy,
        workspaceStorageProvider, attributeResolverLocator, callContextManager, circularDependencyChecker,
        identifier, actionHandler)
    {
    }

    /// <summary>
    /// Bundles every given identifier into one change event for the current view's system, marked
    /// as not coming from a builtin send-write command. Each entry carries a null SourceValue, so
    /// listeners learn only which value and which attribute changed and must read the new state
    /// themselves.
    /// </summary>
    protected void RaiseValuesChanged(IEnumerable<IdedValueItemReferenceIdentifier> valueIdentifierList, string dependentAttribute, CallHandleContext context)
    {
        var valueChangedArgs = new ValueChangedEventArgs(GetView().SystemId, false);
        foreach (var value in valueIdentifierList)
        {
            valueChangedArgs.ValueList.Add(new ValueChange(value, WorkspaceHandle, dependentAttribute, (SourceValue)null, context));
        }

        // An empty identifier list raises no event at all, so listeners never see an event with no
        // entries.
        if (valueChangedArgs.ValueList.Any())
        {
            RaiseNotifyValueChanged(valueChangedArgs);
        }
    }

    /// <summary>
    /// Gets the list of modified variables.
    /// </summary>
    public GetModifiedVarListResult GetModifiedVariables(CallHandleContext callContext)
    {
        // Storage keys here are full value reference IDs. Only entries whose Parameter.IsModified
        // is true are reported, because the built list may also hold entries that are not
        // modified.
        var variableEntries = GetWorkspaceStorage().BuildModifiedKeyedValues();
        List<Reference> modifiedVariables = new List<Reference>();
        foreach (KeyedValue variableEntry in variableEntries)
        {
            if (variableEntry.Parameter.IsModified)
            {
                // Variable identifier in workspace storage is a full value reference ID, but we need to
                // return a DD item reference ID here.
                ReferenceIdentifierElement lastRefIdElement = variableEntry.Key.KeyElements.Last();
                // The last key element supplies the item type. The full key is passed twice, the
                // same way the full value identifiers are built elsewhere in this class.
                DdItemReferenceIdentifier valueIdentifier = new IdedValueItemReferenceIdentifier(lastRefIdElement.ItemType, variableEntry.Key, variableEntry.Key);
                // The display name is the SymbolName feature read from the EDD item and cast to
                // string, paired with the last key element's ItemId.
                var resolvedVariable = new Variable((string)GetEddService().GetItemById(valueIdentifier, callContext).LookUpFeature(FeatureType.SymbolName).Value, lastRefIdElement.ItemId);
                modifiedVariables.Add(new Reference(valueIdentifier, resolvedVariable));
            }
        }

        // The status is always success. Failures while looking up the EDD item surface as
        // exceptions instead of as a failed status.
        return new GetModifiedVarListResult(modifiedVariables, new ConfigurationStatus());
    }

    /// <summary>
    /// Commit Changes
    /// </summary>
    /// <returns>The result of the whole operation. Its return code indicates whether all operations were executed.
    /// The OperationResult instances in the returned IEnumerable indicate the results of the individual
    /// functions.</returns>
    public CommitChangesResult CommitChanges(bool forceSave, CallHandleContext context)
    {
        // Checking and setting the flag under the same lock makes the claim atomic. Two concurrent
        // commits cannot both pass the check.
        lock (GetWorkspaceStorage())
        {
            if (IsChangeOperationActive)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidUserCall), "CommitChanges operation is not allowed.");
            }

            IsChangeOperationActive = true;
        }

        // Stays null only if an exception leaves the try block, and in that case the method does
        // not reach the return statement.
        Status operationResult = null;
        // Collects one entry for every write that did not succeed, including writes that are
        // pending on the device. It is returned next to the overall status.
        List<CommitVariableResult> pendingTransferResult = new List<CommitVariableResult>();
        // Set when at least one write came back ConfigurationPendingOnDevice. It only decides the
        // overall status when nothing is left modified.
        bool isPendingOnDevice = false;
        try
        {
            List<WriteValueInfo> writeValueList = new List<WriteValueInfo>();
            List<KeyedValue> modifiedValuesList = GetWorkspaceStorage().BuildModifiedKeyedValues();
            List<IdedValueItemReferenceIdentifier> discardedVariableIds = new List<IdedValueItemReferenceIdentifier>();

            // First pass: builds one write request per modified entry, carrying the stored value
            // and whether the identifier is defined in any class.
            foreach (var keyedValueVariable in modifiedValuesList)
            {
                if (!keyedValueVariable.Parameter.IsModified)
                {
                    continue;
                }

                ReferenceIdentifierElement fullValueIdElement = keyedValueVariable.Key.KeyElements.Last();
                IdedValueItemReferenceIdentifier valueIdentifier = _referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(fullValueIdElement.ItemType, keyedValueVariable.Key, keyedValueVariable.Key);
                writeValueList.Add(new WriteValueInfo(valueIdentifier, keyedValueVariable.Parameter.GetValue(valueIdentifier), IsDefinedInAnyClass(valueIdentifier, context)));
            }

            // One batch write for all modified values. forceSave is passed through and the last
            // argument is always true here.
            List<WriteValueInfoResult> writeValueInfoResults = DataSource.WriteValues(GetView().SystemId, writeValueList, context, forceSave, true);

            foreach (WriteValueInfoResult valueInfo in writeValueInfoResults)
            {
                // A successful write counts as applied. A failure is still recorded, and counts as
                // applied only when its status is ConfigurationPendingOnDevice.
                bool isApplied = valueInfo.Status.IsSuccessful;
                if (!valueInfo.Status.IsSuccessful)
                {
                    pendingTransferResult.Add(new CommitVariableResult(valueInfo.Status, valueInfo.WriteValueInfo.ValueIdentifier, valueInfo.CommunicationRespose));

                    // The type check comes before the cast so that status data of another enum
                    // type cannot throw. Only this exact code changes the outcome.
                    if (valueInfo.Status.StatusData is StatusCodes.ConfigurationStatusCode && (StatusCodes.ConfigurationStatusCode)valueInfo.Status.StatusData == StatusCodes.ConfigurationStatusCode.ConfigurationPendingOnDevice)
                    {
                        isApplied = true;
                        isPendingOnDevice = true;
                    }
                }

                // An applied value leaves the storage, so later reads go to the data source. The
                // null check skips identifiers that are no longer in storage.
                if (isApplied && GetWorkspaceStorage().Get(GetView().SystemId, valueInfo.WriteValueInfo.ValueIdentifier) != null)
                {
                    discardedVariableIds.Add(valueInfo.WriteValueInfo.ValueIdentifier);
                    GetWorkspaceStorage().Remove(valueInfo.WriteValueInfo.ValueIdentifier);
                }
            }

            // Second pass: entries in the built list whose IsModified is already false are removed
            // too, and are reported as changed like the applied ones.
            foreach (var keyedValueVariable in modifiedValuesList)
            {
                if (keyedValueVariable.Parameter.IsModified)
                {
                    continue;
                }

                ReferenceIdentifierElement fullValueIdElement = keyedValueVariable.Key.KeyElements.Last();
                IdedValueItemReferenceIdentifier valueIdentifier = _referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(fullValueIdElement.ItemType, keyedValueVariable.Key, keyedValueVariable.Key);
                discardedVariableIds.Add(valueIdentifier);
                GetWorkspaceStorage().Remove(valueIdentifier);
            }

            // Example: A succeeds, B returns ConfigurationPendingOnDevice and C fails on
            // communication. A and B are removed, C stays modified, so the result is
            // ApplyModifiedErrorCommunication, with B and C in the pending list, and storage is
            // not cleared.
            if (GetWorkspaceStorage().BuildModifiedKeyedValues().Any())
            {
                operationResult = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ApplyModifiedErrorCommunication);
            }
            else
            {
                // This status is used only when every edit is gone from storage, so a pending
                // device write never hides an edit that failed.
                if (isPendingOnDevice)
                {
                    operationResult = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigurationPendingOnDevice);
                }
                else
                {
                    operationResult = new ConfigurationStatus();
                }

                // Clears the storage only when no modified entries remain. After a partial failure
                // the failed edits stay in place so they can be committed again.
                GetWorkspaceStorage().DiscardChanges();
            }

            // Two separate events are raised, one per dependent attribute, over the same list of
            // removed identifiers. With an empty list neither event is raised.
            RaiseValuesChanged(discardedVariableIds, "ParameterValue", context);
            RaiseValuesChanged(discardedVariableIds, "IsModifiedValue", context);

            if (discardedVariableIds.Count > 0)
            {
                NotifyStateChanged();
            }
        }
        finally
        {
            // The flag is cleared in finally, so a thrown write or storage error does not leave
            // the workspace blocked for every later commit, discard or SetScaledValue.
            lock (GetWorkspaceStorage())
            {
                IsChangeOperationActive = false;
            }
        }

        return new CommitChangesResult(operationResult, pendingTransferResult);
    }

    /// <summary>
    /// Drops every edit held in storage. Before clearing, it records the identifier of each entry,
    /// so listeners can be told which values now come from the data source again.
    /// </summary>
    public void DiscardChanges(CallHandleContext context)
    {
        // Uses the same claim protocol as CommitChanges, so Discard and Commit exclude each other
        // as well as themselves.
        lock (GetWorkspaceStorage())
        {
            if (IsChangeOperationActive)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidUserCall), "DiscardChanges operation is not allowed.");
            }

            IsChangeOperationActive = true;
        }
        try
        {
            List<IdedValueItemReferenceIdentifier> discardedVariableIds = new List<IdedValueItemReferenceIdentifier>();
            // Unlike commit, this loop takes every entry in the built list without checking
            // IsModified, so each one is reported as discarded.
            foreach (KeyedValue variableEntry in GetWorkspaceStorage().BuildModifiedKeyedValues())
            {
                ReferenceIdentifierElement fullValueIdElement = variableEntry.Key.KeyElements.Last();
                IdedValueItemReferenceIdentifier valueIdentifier = _referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(fullValueIdElement.ItemType, variableEntry.Key, variableEntry.Key);

                discardedVariableIds.Add(valueIdentifier);
            }

            // Only a ParameterValue event is raised afterwards. Unlike CommitChanges, no
            // IsModifiedValue event follows.
            GetWorkspaceStorage().DiscardChanges();
            RaiseValuesChanged(discardedVariableIds, "ParameterValue", context);

            if (discardedVariableIds.Count > 0)
            {
                NotifyStateChanged();
            }
        }
        finally
        {
            lock (GetWorkspaceStorage())
            {
                IsChangeOperationActive = false;
            }
        }
    }

    /// <summary>
    /// Reads the Validity attribute of the item and returns it as a bool. It throws when no
    /// Validity result comes back or when that result failed.
    /// </summary>
    protected bool GetIndexVariableValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        if (idedValueItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
        }

        List<AttributeSpecifier> attributeSpecifiers = new List<AttributeSpecifier>();
        AttributeSpecifier validitySpecifier = new AttributeSpecifier(AttributeNameEnum.Validity);
        attributeSpecifiers.Add(validitySpecifier);
        EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(idedValueItemReferenceIdentifier, attributeSpecifiers, context);
        // Only the first resolver container is used. If the locator returns none, First() throws
        // InvalidOperationException before any status check.
        IEnumerable<AttributeResolverContainer> resolvers = GetAttributeResolverLocator().GetAttributeResolvers(eddAttributesSpecifier);

        List<AttributeResult> attributeResults = new List<AttributeResult>();
        // Reuses the sequence as a list when it already is one, so the resolver enumeration is not
        // run twice by the two First() calls.
        IList<AttributeResolverContainer> resolverList = resolvers as IList<AttributeResolverContainer> ?? resolvers.ToList();
        attributeResults.AddRange(resolverList.First().AttributeResolver.GetAttributes(resolverList.First().EddAttributesSpecifier, context));
        AttributeResult validityResult = attributeResults.FirstOrDefault(attributeResult => attributeResult.AttributeName == AttributeNameEnum.Validity);

        if (validityResult == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnexpectedNullReturn), "Unexpected null return.");
        }

        if (!validityResult.Status.IsSuccessful)
        {
            throw new StatusException(validityResult.Status, string.Format("Unable to get validity value for {0}", idedValueItemReferenceIdentifier));
        }

        // Direct cast: a Validity value that is not a boxed bool throws InvalidCastException.
        return (bool)validityResult.Value;
    }

    /// <summary>
    /// Answers only the IsModified attribute, and does it from workspace storage, with no data
    /// source round trip. The results come in the order of the requested specifiers.
    /// </summary>
    public override IEnumerable<ValueAttributeResult> GetValueAttributes(IdedValueItemReferenceIdentifier referenceIdentifier, IEnumerable<ValueAttributeSpecifier> attributeList, CallHandleContext context)
    {
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(referenceIdentifier));
        }

        if (attributeList == null)
        {
            throw new ArgumentNullException(nameof(attributeList));
        }

        List<ValueAttributeResult> attributeResults = new List<ValueAttributeResult>();
        // Looked up once before the loop, because every requested attribute is answered from this
        // same variable.
        IVariable variable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;
        foreach (ValueAttributeSpecifier attribute in attributeList)
        {
            // Any other attribute name throws UnsupportedAttribute, and the results already
            // collected for earlier specifiers are lost with it.
            if (attribute.AttributeName != ValueAttributeNameEnum.IsModified)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnsupportedAttribute), string.Format("Unsupport attribute {0}.", attribute.AttributeName));
            }

            if (variable != null)
            {
                attributeResults.Add(new ValueAttributeResult(new ConfigurationStatus(), variable.IsModified, ValueAttributeNameEnum.IsModified));
            }
            else
            {
                // A value that has no storage entry is reported as not modified, with a success
                // status rather than an error.
                attributeResults.Add(new ValueAttributeResult(new ConfigurationStatus(), false, ValueAttributeNameEnum.IsModified));
            }
        }

        return attributeResults;
    }

    /// <summary>
    /// Validates the value against the EDD and then writes it with force set to true and with
    /// saving to the call context's builtin save values storage.
    /// </summary>
    public void SetValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, Object value)
    {
        if (idedValueItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
        }

        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Validation runs first, so a value that is rejected never creates a storage entry and
        // raises no change event.
        GetWorkspaceStorage().ValidateVariableValue(idedValueItemReferenceIdentifier, value, GetEddService(), context);
        Status status = WriteVariableValue(idedValueItemReferenceIdentifier, context, value, true, true);
        // WriteVariableValue is virtual, so an override can return a failed status. That status is
        // rethrown here as a StatusException.
        if (!status.IsSuccessful)
        {
            throw new StatusException(status, "Failed to SetValue.");
        }
    }

    /// <summary>
    /// Same flow as SetValue, but it is refused while a commit or discard is running, and the write
    /// goes through SetValue on the variable instead of ForceSetValue.
    /// </summary>
    public void SetScaledValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, Object value)
    {
        if (idedValueItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
        }

        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // The lock is released before validation and the write. The check only rejects calls that
        // start while the flag is already set.
        lock (GetWorkspaceStorage())
        {
            if (IsChangeOperationActive)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidUserCall), "SetScaledValue operation is not allowed.");
            }
        }

        GetWorkspaceStorage().ValidateVariableValue(idedValueItemReferenceIdentifier, value, GetEddService(), context);
        // force is false here, so the variable's SetValue is used. The value is still added to the
        // builtin save values storage.
        Status status = WriteVariableValue(idedValueItemReferenceIdentifier, context, value, false, true);
        if (!status.IsSuccessful)
        {
            throw new StatusException(status, "Failed to SetValue.");
        }
    }

    /// <summary>
    /// Forwards data source write notifications as this workspace's own, tagged with
    /// WorkspaceHandle and the current view's system id, and keeps the incoming builtin send-write
    /// flag.
    /// </summary>
    public override void OnNotifyValueWritten(ValueChangedEventArgs valueChangedEventArgs)
    {
        var writtenArgs = new ValueChangedEventArgs(GetView().SystemId, valueChangedEventArgs.IsBuiltinSendWriteCmd);
        foreach (ValueChange valueChange in valueChangedEventArgs.ValueList)
        {
            IVariable variable = null;
            try
            {
                // A StatusException with VariableNotInStorage is caught and leaves variable null,
                // so a value with no stored edit is treated the same as an unmodified one.
                variable = (IVariable)GetWorkspaceStorage().Get(GetView().SystemId, valueChange.ReferenceIdentifier);
            }
            catch (StatusException statusException) when (statusException.Status != null && statusException.Status.StatusData is StatusCodes.ConfigurationStatusCode && (StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData == StatusCodes.ConfigurationStatusCode.VariableNotInStorage)
            {
            }

            // While the workspace holds an edit for this value, ordinary write notifications are
            // withheld, so listeners keep seeing the local edit. Only builtin send-write commands
            // pass through.
            if (variable != null && !valueChangedEventArgs.IsBuiltinSendWriteCmd)
            {
                continue;
            }

            writtenArgs.ValueList.Add(new ValueChange(valueChange.ReferenceIdentifier, WorkspaceHandle, valueChange.DependentAttribute, valueChange.Value, valueChange.Context));

            // A builtin send-write with usable quality means the stored value reached the device,
            // so the edit is marked unmodified but its storage entry is kept.
            if (variable != null && valueChangedEventArgs.IsBuiltinSendWriteCmd && valueChange.Value.Quality.IsUsable)
            {
                variable.IsModified = false;
            }
        }

        // Nothing is raised when every entry was withheld.
        if (writtenArgs.ValueList.Any())
        {
            RaiseNotifyValueWritten(writtenArgs);
        }
    }

    /// <summary>
    /// Filters data source change notifications the same way as OnNotifyValueWritten. Here,
    /// confirmed edits are also removed from storage so reads fall back to the data source.
    /// </summary>
    public override void OnNotifyValueChanged(ValueChangedEventArgs valueChangedEventArgs)
    {
        var changedArgs = new ValueChangedEventArgs(GetView().SystemId, valueChangedEventArgs.IsBuiltinSendWriteCmd);
        bool isStateChanged = false;
        foreach (ValueChange valueChange in valueChangedEventArgs.ValueList)
        {
            IVariable variable = null;
            try
            {
                variable = (IVariable)GetWorkspaceStorage().Get(GetView().SystemId, valueChange.ReferenceIdentifier);
            }
            catch (StatusException statusException) when (statusException.Status != null && statusException.Status.StatusData is StatusCodes.ConfigurationStatusCode && (StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData == StatusCodes.ConfigurationStatusCode.VariableNotInStorage)
            {
            }

            if (variable != null && !valueChangedEventArgs.IsBuiltinSendWriteCmd)
            {
                continue;
            }

            changedArgs.ValueList.Add(new ValueChange(valueChange.ReferenceIdentifier, WorkspaceHandle, valueChange.DependentAttribute, valueChange.Value, valueChange.Context));

            // Removal needs all of these: a builtin send-write, usable quality, and a variable
            // already marked unmodified, for example one cleared by OnNotifyValueWritten. A
            // variable that is still modified stays in storage.
            if (variable != null && valueChangedEventArgs.IsBuiltinSendWriteCmd && valueChange.Value.Quality.IsUsable && !variable.IsModified)
            {
                GetWorkspaceStorage().Remove(valueChange.ReferenceIdentifier);
                // The IsModifiedValue event for each removed variable is raised here, inside the
                // loop. It therefore reaches listeners before the batched change event below.
                RaiseSingleValueChanged(valueChange.ReferenceIdentifier, "IsModifiedValue", new SourceValue(valueChange.Value,
                                                     new DataQuality(QualityEnum.Good, null,
                                                                      QualityEnum.Good),
                                                     DateTime.UtcNow), valueChange.Context);
                isStateChanged = true;
            }
        }

        // Returning early also skips NotifyStateChanged, but isStateChanged can only be true when
        // at least one entry was added, so no state change is lost.
        if (!changedArgs.ValueList.Any())
        {
            return;
        }

        RaiseNotifyValueChanged(changedArgs);

        if (isStateChanged)
        {
            // Raised once after the batch, however many variables were removed.
            NotifyStateChanged();
        }
    }

    /// <summary>
    /// Wraps one value change in its own event that is not marked as a builtin send-write.
    /// WriteVariableValue and OnNotifyValueChanged use it to report a single attribute change.
    /// </summary>
    public void RaiseSingleValueChanged(IdedValueItemReferenceIdentifier referenceIdentifier, string dependentAttribute, SourceValue sourceValue, CallHandleContext context)
    {
        var valueChangedArgs = new ValueChangedEventArgs(GetView().SystemId, false);
        valueChangedArgs.ValueList.Add(new ValueChange(referenceIdentifier, WorkspaceHandle, dependentAttribute, sourceValue, context));
        RaiseNotifyValueChanged(valueChangedArgs);
    }

    /// <summary>
    /// True as soon as any relation-watch reference from the EDD service points to a stored
    /// variable that is modified. Each reference is turned into a full value identifier from its
    /// resolved item type and attribute access key.
    /// </summary>
    protected virtual bool IsRelationWatched(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        foreach (EddServiceReferenceIdentifier eddServiceReferenceId in GetEddService().GetRelationWatchRefIds(context, idedValueItemReferenceIdentifier))
        {
            IdedValueItemReferenceIdentifier fullValueId = _referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(eddServiceReferenceId.ResolvedItemType, eddServiceReferenceId.AttributeAccessKey, eddServiceReferenceId.AttributeAccessKey);
            IVariable parameter = GetWorkspaceStorage().Get(GetView().SystemId, fullValueId) as IVariable;
            // Entries that are missing, or not IVariable, count as unmodified. The loop stops at
            // the first modified one.
            if (parameter != null && parameter.IsModified)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same check as IsRelationWatched, over the EDD service's update references instead: true when
    /// any update reference has a modified stored variable.
    /// </summary>
    protected virtual bool HasUpdateDependents(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        foreach (EddServiceReferenceIdentifier eddServiceReferenceId in GetEddService().GetUpdateRefIds(context, idedValueItemReferenceIdentifier))
        {
            IdedValueItemReferenceIdentifier fullValueId = _referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(eddServiceReferenceId.ResolvedItemType, eddServiceReferenceId.AttributeAccessKey, eddServiceReferenceId.AttributeAccessKey);
            IVariable parameter = GetWorkspaceStorage().Get(GetView().SystemId, fullValueId) as IVariable;
            if (parameter != null && parameter.IsModified)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Order matters: a relation-watched value gets Uncertain even when update dependents are also
    /// modified. Only when neither check applies does the device quality go through
    /// ApplyQualityChain.
    /// </summary>
    protected override DataQuality ResolveQuality(DataQuality valueQualityFromDevice, IdedValueItemReferenceIdentifier valueIdentifier, CallHandleContext context)
    {
        if (IsRelationWatched(valueIdentifier, context))
        {
            // Keeps the device quality's additional information and replaces the main quality. The
            // quality chain is not applied on this path.
            return new DataQuality(QualityEnum.Uncertain, valueQualityFromDevice.AdditionalInformation, QualityEnum.Good);
        }

        if (HasUpdateDependents(valueIdentifier, context))
        {
            return new DataQuality(QualityEnum.BadPending, valueQualityFromDevice.AdditionalInformation, QualityEnum.Good);
        }

        return ApplyQualityChain(valueQualityFromDevice, context);
    }

    /// <summary>
    /// GetValue Method
    /// </summary>
    public override IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        // Both arguments are checked before any storage access, so a missing callback fails at
        // once and is not found only when the result completes.
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(referenceIdentifier));
        }

        if (callback == null)
        {
            throw new ArgumentNullException(nameof(callback));
        }

        AsyncResult<Value> result = new AsyncResult<Value>(callback, state);
        IVariable variable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;

        // Missing or unmodified values are read from the data source, and completion is handled by
        // GetValueCallback2. The result is returned before that read finishes.
        if (variable == null || !variable.IsModified)
        {
            var getSourceValueSpecifier = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, configurationSettings.DefaultParameterReadPriority, context, true);
            DataSource.BeginGetSourceValue(getSourceValueSpecifier, context, GetValueCallback2, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, result));
            return result;
        }

        // A stored edit has no device timestamp, so both timestamp parts are the time of this
        // read.
        Timestamp valueTimestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
        var initialQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        // Starts from Good and lets ResolveQuality downgrade it to Uncertain or BadPending when
        // related variables are modified.
        var returnedQuality = ResolveQuality(initialQuality, referenceIdentifier, context);
        Object value = variable.GetValue(referenceIdentifier);
        // Kept so the code can tell whether the read actions changed the value.
        Object initialValue = value;

        List<KeyValuePair<IdedValueItemReferenceIdentifier, Object>> discardedPendingVariables = null;

        // Read actions may rewrite value through ref and may report pending variables they
        // discarded. A false return means the actions failed, and the value is kept with the
        // FailedToExecuteVariableRefreshAction quality.
        if (actionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.Read, WorkspaceHandle, referenceIdentifier, ref value, out discardedPendingVariables))
        {
            // Only when the actions left the value unchanged is a discarded pending entry with the
            // same value access key used. Its value replaces the stored one, and quality resets to
            // Good.
            if (AreValuesEqual(initialValue, value))
            {
                foreach (KeyValuePair<IdedValueItemReferenceIdentifier, Object> keyValuePair in discardedPendingVariables)
                {
                    if (((DdItemReferenceIdentifier)keyValuePair.Key).ValueAccessKeyEquals(referenceIdentifier))
                    {
                        value = keyValuePair.Value;
                        returnedQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                        break;
                    }
                }
            }
        }
        else
        {
            returnedQuality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, returnedQuality.AdditionalInformation, QualityEnum.Good);
        }

        // Bit items use the last key element's ItemId as a mask over the stored value. Example:
        // mask 4 and value 6 give 6 & 4 = 4, so 1u. Mask 4 and value 3 give 0, so 0u.
        if (value != null && ((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
        {
            value = (referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value)) != 0 ? 1u : 0u;
        }

        // When IsValueInAllowedRange returns true, ValueOutOfRange is set as the secondary
        // quality. The primary quality is left as it is.
        if (IsValueInAllowedRange(referenceIdentifier, context, value))
        {
            returnedQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
        }

        // The stored-edit path completes the result before returning, so the caller's async result
        // is already finished when it gets it.
        result.SetAsCompleted(new Value(value, valueTimestamp, returnedQuality), null, true);

        return result;
    }

    /// <summary>
    /// Provides the same functionality as BeginGetValue but without the pending quality.
    /// </summary>
    /// <param name="referenceIdentifier">The specifier to identify the item to get the value from.</param>
    /// <param name="context">Call handle to identify calls.</param>
    /// <param name="callback">The callback to be called when the request is handled.</param>
    /// <param name="state">optional user defined object to identify
    /// the request later.</param>
    /// <returns>An asynchronous result that references the asynchronous value-read operation.</returns>
    public override IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(referenceIdentifier));
        }

        if (callback == null)
        {
            throw new ArgumentNullException(nameof(callback));
        }

        // This path differs from BeginGetValue in two places: data source reads complete through
        // OnValueRetrieved, and stored edits skip ResolveQuality.
        AsyncResult<Value> result = new AsyncResult<Value>(callback, state);
        IVariable variable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;

        if (variable == null || !variable.IsModified)
        {
            var getSourceValueSpecifier = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, configurationSettings.DefaultParameterReadPriority, context, true);
            DataSource.BeginGetSourceValueWithoutPendingQuality(getSourceValueSpecifier, context, OnValueRetrieved, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, result));
            return result;
        }

        Timestamp valueTimestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
        var initialQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        // The quality chain alone is applied, so modified related variables never turn this value
        // Uncertain or BadPending.
        var returnedQuality = ApplyQualityChain(initialQuality, context);
        Object value = variable.GetValue(referenceIdentifier);
        Object initialValue = value;

        List<KeyValuePair<IdedValueItemReferenceIdentifier, Object>> discardedPendingVariables = null;

        // Read actions, discarded-pending substitution, bit masking and the range flag follow
        // exactly as in BeginGetValue.
        if (actionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.Read, WorkspaceHandle, referenceIdentifier, ref value, out discardedPendingVariables))
        {
            if (AreValuesEqual(initialValue, value))
            {
                foreach (KeyValuePair<IdedValueItemReferenceIdentifier, Object> keyValuePair in discardedPendingVariables)
                {
                    if (((DdItemReferenceIdentifier)keyValuePair.Key).ValueAccessKeyEquals(referenceIdentifier))
                    {
                        value = keyValuePair.Value;
                        returnedQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                        break;
                    }
                }
            }
        }
        else
        {
            returnedQuality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, returnedQuality.AdditionalInformation, QualityEnum.Good);
        }

        if (value != null && ((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
        {
            value = (referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(value)) != 0 ? 1u : 0u;
        }

        if (IsValueInAllowedRange(referenceIdentifier, context, value))
        {
            returnedQuality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
        }

        result.SetAsCompleted(new Value(value, valueTimestamp, returnedQuality), null, true);

        return result;
    }

    /// <summary>
    /// Returns the raw source value, with no read actions, bit masking or range flag. A modified
    /// stored edit answers at once, and anything else goes to the data source.
    /// </summary>
    public IAsyncResult BeginGetSourceValueWithoutPendingQuality(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, Object state)
    {
        AsyncResult<GetSourceValueResult> result = new AsyncResult<GetSourceValueResult>(callback, state);

        // Unlike BeginGetSourceValue, this method has no exception handling, so anything thrown by
        // this lookup reaches the caller.
        IVariable parameter = (IVariable)GetWorkspaceStorage().Get(GetView().SystemId, getSourceValueSpecifier.ReferenceIdentifier);

        if (parameter != null)
        {
            if (parameter.IsModified)
            {
                DateTime retrievedTimestamp = DateTime.UtcNow;
                DataQuality initialQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                DataQuality returnedQuality = ApplyQualityChain(initialQuality, getSourceValueSpecifier.Context);
                var getSourceValueResult = new GetSourceValueResult(new SourceValue(parameter.GetValue(getSourceValueSpecifier.ReferenceIdentifier), returnedQuality, retrievedTimestamp));
                result.SetAsCompleted(getSourceValueResult, null, true);
                return result;
            }
        }

        // The tuple carries the specifier and the outer result, so the callback can apply the
        // quality chain with the original context and complete the right result.
        DataSource.BeginGetSourceValueWithoutPendingQuality(getSourceValueSpecifier, context, GetSourceValueCallbackWithoutPendingQuality, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, result));
        return result;
    }

    /// <summary>
    /// Source-level read that resolves quality with ResolveQuality. Any exception while starting it
    /// is turned into a completed result with DeviceError quality instead of being thrown.
    /// </summary>
    public IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, Object state)
    {
        AsyncResult<GetSourceValueResult> result = new AsyncResult<GetSourceValueResult>(callback, state);

        try
        {
            IVariable parameter = (IVariable)GetWorkspaceStorage().Get(GetView().SystemId, getSourceValueSpecifier.ReferenceIdentifier);

            if (parameter != null)
            {
                if (parameter.IsModified)
                {
                    DateTime retrievedTimestamp = DateTime.UtcNow;
                    DataQuality initialQuality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                    // Unlike the without-pending-quality variant, a stored edit here can come back
                    // Uncertain or BadPending when related variables are modified.
                    DataQuality returnedQuality = ResolveQuality(initialQuality, getSourceValueSpecifier.ReferenceIdentifier, context);
                    var getSourceValueResult = new GetSourceValueResult(new SourceValue(parameter.GetValue(getSourceValueSpecifier.ReferenceIdentifier), returnedQuality, retrievedTimestamp));
                    result.SetAsCompleted(getSourceValueResult, null, true);
                    return result;
                }
            }

            DataSource.BeginGetSourceValue(getSourceValueSpecifier, context, GetSourceValueCallback, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, result));
        }
        catch (ObjectDisposedException)
        {
            var sourceValue = new SourceValue(null,
                                              new DataQuality(QualityEnum.DeviceError, null, QualityEnum.Good), DateTime.Now);
            var getSourceValueResult = new GetSourceValueResult(sourceValue);
            result.SetAsCompleted(getSourceValueResult, null, true);
        }
        catch (Exception exception)
        {
            // Other exceptions are logged under the General and WorkspaceStorage categories, if
            // the logger accepts the entry, and then end in the same DeviceError result.
            LogEntry logEntry = new LogEntry("Exception occurred in BeginGetSourceValue().", new List<string> { "General", "WorkspaceStorage" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            if (logger.ShouldLog(logEntry))
            {
                logger.Log(logEntry);
            }

            var sourceValue = new SourceValue(null,
                                              new DataQuality(QualityEnum.DeviceError, null, QualityEnum.Good), DateTime.Now);
            var getSourceValueResult = new GetSourceValueResult(sourceValue);
            result.SetAsCompleted(getSourceValueResult, null, true);
        }

        return result;
    }

    /// <summary>
    /// Passes straight through to the data source, with no workspace state involved.
    /// </summary>
    public Status LockCommunication(SystemId systemId, CallHandleContext context)
    {
        return DataSource.LockCommunication(systemId, context);
    }

    /// <summary>
    /// Passes straight through to the data source, the counterpart of LockCommunication.
    /// </summary>
    public Status UnlockCommunication(SystemId systemId, CallHandleContext context)
    {
        return DataSource.UnlockCommunication(systemId, context);
    }

    /// <summary>
    /// Invoked when the datasource calls the callback that was
    /// provided in call to BeginGetSourceValue.
    /// </summary>
    private void GetSourceValueCallback(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException(nameof(asyncResult));
        }

        // The state must be the tuple that BeginGetSourceValue passed. Any other state type throws
        // InvalidCastException here, before the result can be completed.
        Tuple<GetSourceValueSpecifier, IAsyncResult> tuple = (Tuple<GetSourceValueSpecifier, IAsyncResult>)asyncResult.AsyncState;

        AsyncResult<GetSourceValueResult> result = tuple.Item2 as AsyncResult<GetSourceValueResult>;

        // An outer result of another type cannot be completed, so an InternalLogicError is thrown
        // from the callback instead.
        if (result == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalLogicError));
        }

        try
        {
            GetSourceValueResult getSourceValueResult = DataSource.EndGetSourceValue(asyncResult);

            // A failed read is handed on unchanged. Quality is recomputed only for successful
            // reads.
            if (!getSourceValueResult.Status.IsSuccessful)
            {
                result.SetAsCompleted(getSourceValueResult, null, false);
            }
            else
            {
                // Data and timestamp are kept, and only the quality is replaced by ResolveQuality
                // with the original identifier and context.
                DataQuality returnedQuality = ResolveQuality(getSourceValueResult.Value.Quality, tuple.Item1.ReferenceIdentifier, tuple.Item1.Context);
                GetSourceValueResult newGetSourceValueResult = new GetSourceValueResult(
                    new SourceValue(getSourceValueResult.Value.Data, returnedQuality,
                                     getSourceValueResult.Value.Timestamp));
                result.SetAsCompleted(newGetSourceValueResult, null, false);
            }
        }
        catch (Exception ex)
        {
            // Exceptions from EndGetSourceValue or from quality resolution are stored in the
            // result, so they reach whoever ends the outer call.
            result.SetAsCompleted(null, ex, false);
        }
    }

    /// <summary>
    /// Method which is called when the the call to BeginGetSourceValueWithoutPendingQuality completes.
    /// </summary>
    /// <param name="asyncResult">An asynchronous result that represents asynchronous call.</param>
    private void GetSourceValueCallbackWithoutPendingQuality(IAsyncResult asyncResult)
    {
        if (asyncResult == null)
        {
            throw new ArgumentNullException(nameof(asyncResult));
        }

        // Same unpacking as GetSourceValueCallback. The inner read is also ended with
        // DataSource.EndGetSourceValue.
        Tuple<GetSourceValueSpecifier, IAsyncResult> tuple = (Tuple<GetSourceValueSpecifier, IAsyncResult>)asyncResult.AsyncState;

        AsyncResult<GetSourceValueResult> result = tuple.Item2 as AsyncResult<GetSourceValueResult>;

        if (result == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalLogicError));
        }

        try
        {
            GetSourceValueResult getSourceValueResult = DataSource.EndGetSourceValue(asyncResult);

            if (!getSourceValueResult.Status.IsSuccessful)
            {
                result.SetAsCompleted(getSourceValueResult, null, false);
            }
            else
            {
                // Only the quality chain is applied, so related modified variables do not affect
                // this quality.
                DataQuality returnedQuality = ApplyQualityChain(getSourceValueResult.Value.Quality, tuple.Item1.Context);
                GetSourceValueResult newGetSourceValueResult = new GetSourceValueResult(
                    new SourceValue(getSourceValueResult.Value.Data, returnedQuality,
                                     getSourceValueResult.Value.Timestamp));
                result.SetAsCompleted(newGetSourceValueResult, null, false);
            }
        }
        catch (Exception ex)
        {
            result.SetAsCompleted(null, ex, false);
        }
    }

    /// <summary>
    /// Method which is called when the the call to BeginGetValueWithoutPendingQuality completes.
    /// </summary>
    /// <param name="asyncResult">An asynchronous result that represents asynchronous call.</param>
    protected void OnValueRetrieved(IAsyncResult asyncResult)
    {
        // Runs in two phases. The first turns the data source reply into a Value, or leaves it
        // null and records in sourceState why. The second fills in a default value when needed,
        // then runs read actions, bit masking and the range flag before completing the result.
        Tuple<GetSourceValueSpecifier, IAsyncResult> tuple = (Tuple<GetSourceValueSpecifier, IAsyncResult>)asyncResult.AsyncState;

        AsyncResult<Value> result = (AsyncResult<Value>)tuple.Item2;
        Value value = null;
        Object sourceState = null;
        Exception exception;
        try
        {
            GetSourceValueResult getSourceValueResult = DataSource.EndGetSourceValue(asyncResult);

            if (!getSourceValueResult.Status.IsSuccessful)
            {
                // A failed status is kept as sourceState, so default value resolution can take the
                // failure into account.
                sourceState = getSourceValueResult.Status;
            }
            else
            {
                SourceValue sourceValue = getSourceValueResult.Value;
                sourceState = sourceValue.Quality;

                // A successful read with null data leaves value null, so the default value path
                // below is used, with the quality as sourceState.
                if (sourceValue.Data != null)
                {
                    Timestamp timestamp = new Timestamp(sourceValue.Timestamp, DateTime.UtcNow);
                    Object dataObject = sourceValue.Data;
                    DataQuality quality = ApplyQualityChain(sourceValue.Quality, tuple.Item1.Context);

                    if (IsValueInAllowedRange(tuple.Item1.ReferenceIdentifier, tuple.Item1.Context, dataObject))
                    {
                        // This range check applies to the device value. The second phase checks
                        // the range again after read actions may have changed the data.
                        quality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
                    }

                    value = new Value(dataObject, timestamp, quality);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Every exception in the first phase becomes a sourceState, so the method always
            // reaches default value resolution instead of failing at once.
            sourceState = new ConfigurationStatus(StatusCodes.CommonStatus.InvalidObject);
        }
        catch (StatusException sEx)
        {
            sourceState = sEx.Status;
        }
        catch (Exception ex)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in GetValueCallback().", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            if (logger.ShouldLog(logEntry))
            {
                logger.Log(logEntry);
            }

            sourceState = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InternalError);
        }

        exception = null;
        try
        {
            if (value == null)
            {
                // Only a missing value asks for a default. The returned exception, if any, is
                // passed on with the completed result.
                exception = ResolveDefaultValue(tuple.Item1.ReferenceIdentifier, tuple.Item1.Context, sourceState, false, out value);
            }

            Object dataObject = null;
            if (value != null)
            {
                dataObject = value.Data;
            }

            // With no value at all, the timestamp is the current UTC time and the quality starts
            // as Good.
            Timestamp timestamp = value != null ? value.Timestamp : new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            Object initialValue = dataObject;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, Object>> discardedPendingVariables = null;
            DataQuality quality;

            // The action outcome decides the quality: success keeps the value's quality, or Good
            // when there is none, and failure gives FailedToExecuteVariableRefreshAction with the
            // earlier additional information.
            if (actionHandler.ExecuteVariableActionsOnAccess(tuple.Item1.Context, null, VariableActionType.Read, WorkspaceHandle, tuple.Item1.ReferenceIdentifier, ref dataObject, out discardedPendingVariables))
            {
                quality = value != null ? value.Quality : new DataQuality(QualityEnum.Good, null, QualityEnum.Good);

                if (AreValuesEqual(initialValue, dataObject))
                {
                    foreach (KeyValuePair<IdedValueItemReferenceIdentifier, Object> keyValuePair in discardedPendingVariables)
                    {
                        if (((DdItemReferenceIdentifier)keyValuePair.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)tuple.Item1.ReferenceIdentifier))
                        {
                            dataObject = keyValuePair.Value;
                            quality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else
            {
                quality = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, value != null ? value.Quality.AdditionalInformation : null, QualityEnum.Good);
            }

            // The same bit mask as the stored-edit path: a set bit gives 1u and a clear bit gives
            // 0u, whatever other bits the value holds.
            if (dataObject != null && ((DdItemReferenceIdentifier)tuple.Item1.ReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
            {
                dataObject = (tuple.Item1.ReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(dataObject)) != 0 ? 1u : 0u;
            }

            if (IsValueInAllowedRange(tuple.Item1.ReferenceIdentifier, tuple.Item1.Context, dataObject))
            {
                quality.UpdateSecondaryQuality(QualityEnum.ValueOutOfRange);
            }

            // Rebuilt even when the data came from a default value, so the quality and range flag
            // worked out above are what the caller sees.
            value = new Value(dataObject, timestamp, quality);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
            exception = ex;
            LogEntry logEntry = new LogEntry("Unhandled exception occurred in ModifiableWorkspace.GetValueCallbackWithoutPendingQuality() - Fetching Default Value or running Actions.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", tuple.Item1.ReferenceIdentifier);

            // Logged without the ShouldLog check used elsewhere in this class. The exception is
            // also stored for the caller.
            logger.Log(logEntry);
        }

        // Always completes the result, with a value, an exception, or both null.
        result.SetAsCompleted(value, exception, false);
    }

    /// <summary>
    /// Method to set the value for a specified reference identifies. The method checks if values should be forced and
    /// then updates the workspace storage either by updating an existing variable or creating new variable.
    /// </summary>
    /// <param name="referenceIdentifier">Reference identifier which specifies the value which should be set</param>
    /// <param name="context">The call context for which the method is being executed</param>
    /// <param name="value">The value which needs to be set for the value reference</param>
    /// <param name="force">Force value should be set in this case</param>
    protected virtual Status WriteVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, Object value, Boolean force, Boolean addToSaveValuesStorage)
    {
        // Reuses an existing storage entry for the identifier, or creates one from the data source
        // and EDD service. The result is cast to IVariable in both cases.
        IVariable variable = (IVariable)GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier);

        if (variable == null)
        {
            variable = (IVariable)GetWorkspaceStorage().Create(GetView().SystemId, referenceIdentifier, DataSource, GetEddService(), context);
        }

        if (variable != null)
        {
            // True when the variable was not yet modified before this write, so only a first edit
            // raises NotifyStateChanged. Later edits to an already modified value do not.
            Boolean wasModified = !variable.IsModified;

            // force selects ForceSetValue and otherwise SetValue on the variable. SetValue uses
            // force and SetScaledValue does not.
            if (force)
            {
                variable.ForceSetValue(GetView().SystemId, DataSource, GetEddService(), referenceIdentifier, value, context);
            }
            else
            {
                variable.SetValue(GetView().SystemId, DataSource, GetEddService(), referenceIdentifier, value, context);
            }

            // There are some cases where we don't want to repopulate the builtin_save_values_only storage from its own values
            // i.e. when we have to refresh this storage from CCC after download from the device it is better to use current values and not the old ones
            if (addToSaveValuesStorage)
            {
                // The save values storage belongs to the call context found by the call handle.
                // The raw value passed in is stored, not a value read back from the variable.
                callContextManager.GetCallContext(context.CallHandle).PutValueToBuiltinSaveValuesStorage(referenceIdentifier, value);
            }

            // Two events are raised for every write, one per dependent attribute, both with Good
            // quality and the current UTC time.
            RaiseSingleValueChanged(referenceIdentifier, "ParameterValue", new SourceValue(value,
                                                         new DataQuality(QualityEnum.Good, null,
                                                                          QualityEnum.Good),
                                                         DateTime.UtcNow), context);

            RaiseSingleValueChanged(referenceIdentifier, "IsModifiedValue", new SourceValue(value,
                                                 new DataQuality(QualityEnum.Good, null,
                                                                  QualityEnum.Good),
                                                 DateTime.UtcNow), context);

            if (wasModified)
            {
                NotifyStateChanged();
            }
        }
        else
        {
            // Reached only if neither Get nor Create gave a variable.
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.VarNotFound), string.Format("The referenced variable {0} is not found.", referenceIdentifier));
        }

        // Returns success whenever the write got this far, because failures above are thrown
        // rather than returned.
        return new ConfigurationStatus();
    }

    public void Invalidate(CallHandleContext context)
    {

    }
}

/*
 * Keeps a workspace-storage cache of device variable values in step with incoming value changes
 * and invalidation requests. CacheValues walks each change in an event, fills in a resolved
 * default when a change has no data, and hands each one to CacheVariable. CacheVariable either
 * updates the stored variable's data, quality and timestamp, or creates a new stored variable. On
 * any failure other than disposal, it removes the entry from storage. Invalidate marks the data
 * source and stored variables as invalidated, then queues a value-changed notification for those
 * variables on the private thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    /// <summary>
    /// A change whose default cannot be resolved is logged and skipped, so the remaining changes in
    /// the same event are still cached.
    /// </summary>
    private void CacheValues(ValueChangedEventArgs e)
    {
        foreach (var item in e.ValueList)
        {
            var refId = item.ReferenceIdentifier;
            var value = item.Value;
            // When a change carries no data, only the data is replaced by the resolved default;
            // the change's own quality and timestamp are kept in the new SourceValue.
            if (value.Data == null)
            {
                Value defaultValue;
                var error = ResolveDefaultValue(refId, item.Context, value.Quality.AdditionalInformation, false, out defaultValue);
                // A returned error and a null default both count as failure; in the second case
                // the logged exception entry may itself be null.
                if (error != null || defaultValue == null)
                {
                    LogEntry log = new LogEntry("Unable to get a default value", new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Error);
                    log.ExtendedProperties.Add("Exception", error);
                    if (logger.ShouldLog(log))
                    {
                        logger.Log(log);
                    }
                    continue;
                }
                value = new SourceValue(defaultValue.Data, value.Quality, value.Timestamp);
            }
            CacheVariable(refId, value, item.Context);
        }
    }

    /// <summary>
    /// Only notifications flagged as built-in write commands are raised further; every other
    /// written-value notification stops here.
    /// </summary>
    public override void OnNotifyValueWritten(ValueChangedEventArgs newValues)
    {
        if (!newValues.IsBuiltinSendWriteCmd)
        {
            return;
        }
        base.RaiseNotifyValueWritten(newValues);
    }

    public void Invalidate(CallHandleContext context)
    {
        // The data source is invalidated before the storage qualities are lowered.
        DataSource.Invalidate(context);
        // The returned variables are reported with their stored value, quality and timestamp, so
        // subscribers see the invalidated quality rather than the old one.
        var variables = GetWorkspaceStorage().SetQualityBelow(GetView().SystemId, new ConfigurationReferenceIdentifier(), new List<IdedValueItemReferenceIdentifier>(), new DataQuality(QualityEnum.Invalidated));

        var args = new ValueChangedEventArgs(GetView().SystemId, false);

        foreach (var variable in variables)
        {
            args.ValueList.Add(new ValueChange(variable.RefId, WorkspaceHandle, "ParameterValue", new SourceValue(variable.GetValue(variable.RefId), variable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.Quality), variable.GetValueAttribute<System.DateTime>(ValueAttributeNameEnum.Timestamp)), context));
        }

        // If no variable was affected, no work item is queued and no notification is raised.
        if (!args.ValueList.Any())
        {
            return;
        }

        // HandleValueChanged runs later on the private thread pool, so Invalidate returns before
        // subscribers are notified.
        var workItem = new WorkItemContext(GetView().SystemId, context.Context, HandleValueChanged, args, "Invalidate");
        privateThreadPool.QueueUserWorkItem(workItem);
    }

    /// <summary>
    /// An existing stored variable is updated in place; a missing one is created from the full
    /// SourceValue.
    /// </summary>
    private void CacheVariable(IdedValueItemReferenceIdentifier refId, SourceValue value, CallHandleContext context)
    {
        try
        {
            IVariable variableHelper = GetWorkspaceStorage().Get(GetView().SystemId, refId) as IVariable;
            if (variableHelper != null)
            {
                // These two lists are paired by index, so quality and timestamp must stay in the
                // same order in both.
                var rangeOfValidValuesAttributeValuesNames = new List<ValueAttributeNameEnum>
                {
                    ValueAttributeNameEnum.Quality,
                    ValueAttributeNameEnum.Timestamp,
                };
                var rangeOfValidValuesAttributeValues = new List<object>
                {
                    value.Quality,
                    value.Timestamp
                };

                LogEntry log = new LogEntry(string.Format("Updating Cached Variable {0}", refId), new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Information);
                log.ExtendedProperties.Add("Variable", refId);
                log.ExtendedProperties.Add("Value", value);
                log.ExtendedProperties.Add("Secondary Quality", value.Quality.SecondaryQuality);
                logger.Log(log);

                // Writes the new data together with the paired quality and timestamp attributes to
                // the stored variable, using the data source and EDD service for the view's
                // system.
                variableHelper.ForceSetValueAndAttributes(GetView().SystemId, this.DataSource, this.GetEddService(), refId, value.Data, rangeOfValidValuesAttributeValuesNames, rangeOfValidValuesAttributeValues, context);
            }
            else
            {
                // Creation uses the whole SourceValue, so the new variable gets its data, quality
                // and timestamp in one call.
                variableHelper = GetWorkspaceStorage().CreateWithValue(GetView().SystemId, refId, this.DataSource,
                    GetEddService(), context, value) as IVariable;
                if (variableHelper != null)
                {
                    LogEntry log = new LogEntry(string.Format("Caching Variable {0}", refId), new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Information);
                    log.ExtendedProperties.Add("Variable", refId);
                    log.ExtendedProperties.Add("Value", value);
                    logger.Log(log);
                }
                else
                {
                    // Neither get nor create produced a variable, so nothing is cached for this
                    // reference.
                    LogEntry log = new LogEntry("Variable is null after get/create from the workspace storage.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Error);
                    if (logger.ShouldLog(log))
                    {
                        logger.Log(log);
                    }
                }
            }
        }
        catch (StatusException s)
        {
            // The entry is removed so that a partly written variable does not stay in the cache
            // after the failure.
            GetWorkspaceStorage().Remove(refId);
            LogEntry log = new LogEntry("StatusException was caught.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", s);
            if (logger.ShouldLog(log))
            {
                logger.Log(log);
            }
        }
        catch (ObjectDisposedException)
        {
            // ignore: cache value change event after workspace was disposed
        }
        catch (Exception e)
        {
            // Any other failure likewise drops the cached entry before logging, so a later change
            // for the same reference goes through the create path.
            GetWorkspaceStorage().Remove(refId);
            LogEntry log = new LogEntry("Exception was caught.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, null, System.Diagnostics.TraceEventType.Error);
            log.ExtendedProperties.Add("Exception", e);
            if (logger.ShouldLog(log))
            {
                logger.Log(log);
            }
        }

    }
}

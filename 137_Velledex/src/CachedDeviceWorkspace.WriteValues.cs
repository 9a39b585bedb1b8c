/*
 * Writes parameter values through the data source and, when something changed, reports a
 * configuration-changed event to the notification service. The event gathers the user writes, any
 * value the device returned that differs from what the workspace held before, modified values from
 * workspace storage and, for online sources, the matching config change counters. The config
 * change counter service is told afterwards if a counter was included. The other members pass list
 * counts, communication locking and quality resolution on to the data source or base class, and
 * build one attribute result per requested attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public partial class CachedDeviceWorkspace
{
    #region IWorkspace

    public List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc = true)
    {
        List<WriteValueInfoResult> results;
        try
        {
            // An empty input list returns a new empty list without calling the data source.
            if (writeValueList.Any())
            {
                var localWriteValues = new List<WriteValueInfo>();
                var userWriteValues = new List<WriteValueInfo>();
                // Stays true only if every entry is local; an all-local write reports no event at
                // all, even when values changed.
                bool areAllLocal = true;
                foreach (var writeValueInfo in writeValueList)
                {
                    if (!writeValueInfo.IsLocal)
                    {
                        areAllLocal = false;
                    }

                    // Captures the workspace value before the write, so it can later be compared
                    // with the value the data source returns.
                    var convertedValue = GetVariableValue(writeValueInfo.ValueIdentifier);
                    localWriteValues.Add(new WriteValueInfo(writeValueInfo.ValueIdentifier, convertedValue, writeValueInfo.IsLocal));

                    List<WriteValueInfo> dependentParameters = new List<WriteValueInfo>();
                    // A new dependentParameters list is passed for each item, so nothing collected
                    // for one item carries over to the next.
                    userWriteValues.AddRange(CollectWriteValueInfos(context, writeValueInfo.ValueIdentifier, ref dependentParameters));
                }
                // The caller's original list is written, not localWriteValues, which only serves
                // as the pre-write snapshot.
                results = DataSource.WriteValues(systemId, writeValueList, context, forBuiltinSaveValues, true);
                var changeTrackerEvent = new ConfigurationChangedEvent(GetView(), context.Context);
                changeTrackerEvent.ParameterValues.AddRange(BuildParameterValues(context, userWriteValues));

                foreach (var localWriteValue in localWriteValues)
                {
                    foreach (var result in results)
                    {
                        // Every snapshot entry is checked against every result, matching on value
                        // access key. Succeeded or SuccessfulButCccIncremented results whose value
                        // differs are added. For example, a prior value of 5 and a returned value
                        // of 7 add an entry carrying 7.
                        if ((result.Status.IsSuccessful
                            || (result.Status.StatusData is ConfigurationStatusCode && (ConfigurationStatusCode)result.Status.StatusData == ConfigurationStatusCode.SuccessfulButCccIncremented))
                            && ((DdItemReferenceIdentifier)localWriteValue.ValueIdentifier).ValueAccessKeyEquals((DdItemReferenceIdentifier)result.WriteValueInfo.ValueIdentifier)
                            && !AreValuesEqual(localWriteValue.Value, result.WriteValueInfo.Value))
                        {
                            // The three items of the returned tuple fill the type and size fields
                            // of the ParameterValue.
                            var typeAndSize = GetParameterInfo(localWriteValue.ValueIdentifier, context);
                            var isLocal = GetEddService().IsMemberOfCharacteristicRecord(localWriteValue.ValueIdentifier, context);
                            changeTrackerEvent.ParameterValues.Add(new ParameterValue(
                                localWriteValue.ValueIdentifier, result.WriteValueInfo.Value, typeAndSize.Item1,
                                typeAndSize.Item2, typeAndSize.Item3, isLocal));
                        }
                    }
                }

                // The event list already holds the user entries added from BuildParameterValues,
                // so it can be non-empty even when no returned value differed.
                if (changeTrackerEvent.ParameterValues.Any() && !areAllLocal)
                {
                    foreach (var mutableKeyedValue in GetWorkspaceStorage().BuildModifiedKeyedValues())
                    {
                        // Skips storage values that are no longer flagged as modified or that no
                        // class defines.
                        if (!mutableKeyedValue.Parameter.IsModified || !IsDefinedInAnyClass(mutableKeyedValue.Parameter.RefId, context))
                        {
                            continue;
                        }

                        var dataQuality = mutableKeyedValue.Parameter.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.QualityAttributeName);
                        // Only usable, non-default values are reported. Clearing IsModified stops
                        // them from being reported again by the next write, while values of other
                        // quality stay flagged.
                        if (dataQuality.IsUsable && !dataQuality.IsDefault)
                        {
                            var id = mutableKeyedValue.Parameter.RefId;
                            var value = mutableKeyedValue.Parameter.GetValue(mutableKeyedValue.Parameter.RefId);
                            var typeAndSize = GetParameterInfo(id, context);
                            var isLocal = GetEddService().IsMemberOfCharacteristicRecord(id, context);
                            changeTrackerEvent.ParameterValues.Add(new ParameterValue(id, value, typeAndSize.Item1, typeAndSize.Item2, typeAndSize.Item3, isLocal));
                            mutableKeyedValue.Parameter.IsModified = false;
                        }
                    }

                    // Only an online data source can supply config change counters; for any other
                    // source cccChanged stays false.
                    var onlineDataSource = DataSource as IOnlineDataSource;
                    bool cccChanged = false;
                    if (onlineDataSource != null)
                    {
                        var valueIdentifiers = new List<IdedValueItemReferenceIdentifier>();
                        foreach (var result in results)
                        {
                            // Gathers the identifiers of non-local writes that succeeded, so
                            // counters are looked up only for values that reached the device.
                            if ((result.Status.IsSuccessful
                                 || (result.Status.StatusData is ConfigurationStatusCode &&
                                     (ConfigurationStatusCode)result.Status.StatusData == ConfigurationStatusCode.SuccessfulButCccIncremented))
                                && !result.WriteValueInfo.IsLocal)
                            {
                                valueIdentifiers.Add(result.WriteValueInfo.ValueIdentifier);
                            }
                        }

                        // Counters are used only when at least one write qualified and the lookup
                        // returns true with its out list.
                        if (valueIdentifiers.Any() && onlineDataSource.GetConfigChangeCounterRefIds(context, valueIdentifiers, out var configChangeCounterIdentifierList))
                        {
                            foreach (var result in results)
                            {
                                foreach (var configChangeCounterIdentifier in configChangeCounterIdentifierList)
                                {
                                    // This check accepts the same successful statuses, including
                                    // SuccessfulButCccIncremented, that were added to
                                    // valueIdentifiers above.
                                    if ((result.Status.IsSuccessful
                                         || (result.Status.StatusData is ConfigurationStatusCode &&
                                             (ConfigurationStatusCode)result.Status.StatusData == ConfigurationStatusCode.SuccessfulButCccIncremented))
                                        && !result.WriteValueInfo.IsLocal &&
                                        ((DdItemReferenceIdentifier)result.WriteValueInfo.ValueIdentifier).ValueAccessKeyEquals((DdItemReferenceIdentifier)configChangeCounterIdentifier))
                                    {
                                        // The counter entry takes the value from the matching
                                        // write result rather than reading the counter again.
                                        var typeAndSize = GetParameterInfo(configChangeCounterIdentifier, context);
                                        var isLocal = GetEddService().IsMemberOfCharacteristicRecord(configChangeCounterIdentifier, context);
                                        changeTrackerEvent.ParameterValues.Add(new ParameterValue(
                                            configChangeCounterIdentifier, result.WriteValueInfo.Value,
                                            typeAndSize.Item1, typeAndSize.Item2, typeAndSize.Item3, isLocal));
                                        cccChanged = true;
                                        // Stops at the first matching counter, so each result adds
                                        // at most one counter entry.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Sent only after every entry is added, and before the counter service is
                    // notified.
                    notificationService.ReportNotification(changeTrackerEvent);
                    if (cccChanged)
                    {
                        configChangeCounterService.NotifyThatCccChanged();
                    }
                }
            }
            else
            {
                results = new List<WriteValueInfoResult>();
            }
            return results;
        }
        catch (ObjectDisposedException)
        {
            // If the workspace is disposed at any step, the caller gets an empty list instead of
            // the exception. This holds even when the data source write has already happened.
            return new List<WriteValueInfoResult>();
        }
    }

    /// <summary>
    /// Returns one result per requested attribute, in request order. Each result has a new
    /// ConfigurationStatus, false, and the attribute name.
    /// </summary>
    public override IEnumerable<ValueAttributeResult> GetValueAttributes(IdedValueItemReferenceIdentifier referenceIdentifier, IEnumerable<ValueAttributeSpecifier> attributeList,
        CallHandleContext context)
    {
        var results = new List<ValueAttributeResult>();
        // Reuses the sequence if it is already an IList, so it is enumerated at most once and can
        // be indexed.
        var list = attributeList as IList<ValueAttributeSpecifier> ?? attributeList.ToList();
        int index = 0;
        while (index < list.Count())
        {
            results.Add(new ValueAttributeResult(new ConfigurationStatus(), false, list[index].AttributeName));
            ++index;
        }
        return results;
    }

    /// <summary>
    /// Only an IdedNonValueItemReferenceIdentifier is accepted, and the count is read for the
    /// current view's SystemId. Any other identifier type throws ArgumentException.
    /// </summary>
    public uint GetActualListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        if (referenceIdentifier is IdedNonValueItemReferenceIdentifier qualifiedValueReferenceIdentifier)
        {
            return DataSource.GetListCount(qualifiedValueReferenceIdentifier, GetView().SystemId, context);
        }
        throw new ArgumentException("Invalid parameter type");
    }

    /// <summary>
    /// The base quality chain receives the given quality and context.
    /// </summary>
    protected override DataQuality ResolveQuality(DataQuality dataQuality, IdedValueItemReferenceIdentifier referenceId, CallHandleContext context)
    {
        return base.ApplyQualityChain(dataQuality, context);
    }

    public Status LockCommunication(SystemId systemId, CallHandleContext context)
    {
        return DataSource.LockCommunication(systemId, context);
    }
    #endregion

}

/*
 * Writes a batch of values for one system and returns a result list built up item by item. Local
 * values are written to LocalStorage, and their change notifications are held back until the end.
 * Device values are turned into write requests, sent through CommunicationManager, and the parsed
 * response becomes per-item results and notifications. The loop shares some state: identifiers
 * already covered by a device request, whether any device response was interpreted, and
 * config-change-counter states captured once before the first device write. After the loop come
 * post-actions, config-change result collection, the deferred local notifications and the optional
 * clearing of the config-change flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
    /// <summary>
    /// Throws only for null arguments; failures of single items become entries in the returned list
    /// instead. When forBuiltinSaveValues is set, each written value is also copied into the call
    /// context's builtin save-values storage.
    /// </summary>
    public List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc = true)
    {
        if (systemId == null)
        {
            throw new ArgumentNullException("systemId");
        }

        if (writeValueList == null)
        {
            throw new ArgumentNullException("writeValueList");
        }

        // An empty batch returns an empty result at once, without filtering, sending or triggering
        // anything.
        if (writeValueList.Count <= 0)
        {
            return new List<WriteValueInfoResult>();
        }

        var returnResults = new List<WriteValueInfoResult>();
        var requestedIdentifiers = new List<IdedValueItemReferenceIdentifier>();

        // The loop walks this list as filtered by Translator, not writeValueList itself.
        var newValuesInfoList = Translator.FilterWriteValues(writeValueList, context);
        var useTriggers = false;

        var changedIdentifiers = new List<IdedValueItemReferenceIdentifier>();
        var changedValues = new List<SourceValue>();
        var cccRefIdsCollected = false;
        var cccStates = new Dictionary<IdedValueItemReferenceIdentifier, bool>();

        using (var writeValueEnumerator = newValuesInfoList.GetEnumerator())
        {
            while (writeValueEnumerator.MoveNext())
            {
                var valueIdentifierFilter = new ValueIdentifierFilter();
                valueIdentifierFilter.ValueInfo = writeValueEnumerator.Current;
                var currentWriteValueInfo = valueIdentifierFilter.ValueInfo;

                // Skips an entry already covered by an earlier device request, because identifiers
                // are added to requestedIdentifiers when a request is built. Local writes never
                // add to that list, so repeated local entries are each written.
                if (requestedIdentifiers.Any(valueIdentifierFilter.MatchesValueIdentifier))
                {
                    continue;
                }

                // Declared outside the try so the catch blocks and the finally block see whatever
                // state the item reached before failing.
                var notifyIdentifiers = new List<IdedValueItemReferenceIdentifier>();
                var commitValueList = new List<IdedValueItemReferenceIdentifier>();
                List<SourceValue> newValuesList = null;

                try
                {
                    if (currentWriteValueInfo.IsLocal)
                    {
                        // A missing local variable is created on first write; only a failed create
                        // is an error.
                        var storageVariable = (IVariable)LocalStorage.Get(systemId, currentWriteValueInfo.ValueIdentifier);
                        var variableExisted = true;
                        if (storageVariable == null)
                        {
                            variableExisted = false;
                            storageVariable = (IVariable)LocalStorage.Create(systemId, currentWriteValueInfo.ValueIdentifier, this, EddService, context);
                        }

                        if (storageVariable == null)
                        {
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ReferencedMetadataItemNotFound), string.Format("The referenced variable {0} is not found.", currentWriteValueInfo.ValueIdentifier));
                        }

                        // A write counts as unchanged when both values are null, or when the
                        // variable already existed and the old value Equals the new one. Writing 5
                        // over an existing 5 raises no notification, but writing 5 into a freshly
                        // created variable does.
                        var valueUnchanged = false;
                        object existingValue = storageVariable.GetValue(currentWriteValueInfo.ValueIdentifier);

                        if (existingValue == null && currentWriteValueInfo.Value == null)
                        {
                            valueUnchanged = true;
                        }
                        else if (variableExisted && existingValue != null && currentWriteValueInfo.Value != null && existingValue.Equals(currentWriteValueInfo.Value))
                        {
                            valueUnchanged = true;
                        }

                        // The value is set even when it is unchanged; only the notification is
                        // skipped.
                        storageVariable.SetValue(systemId, this, EddService, currentWriteValueInfo.ValueIdentifier, currentWriteValueInfo.Value, context);

                        if (forBuiltinSaveValues)
                        {
                            WorkspaceDirector.CallContextManager.GetCallContext(context.CallHandle).PutValueToBuiltinSaveValuesStorage(currentWriteValueInfo.ValueIdentifier, currentWriteValueInfo.Value);
                        }

                        var newStatusOkay = new ConfigurationStatus();
                        returnResults.Add(new WriteValueInfoResult(new WriteValueInfo(currentWriteValueInfo.ValueIdentifier, currentWriteValueInfo.Value, currentWriteValueInfo.IsLocal), (Status)newStatusOkay));
                        // Emptied so the finally block raises nothing for a local write; its
                        // change goes to changedIdentifiers and is raised once after the loop.
                        notifyIdentifiers.Clear();

                        if (!valueUnchanged)
                        {
                            changedIdentifiers.Add(currentWriteValueInfo.ValueIdentifier);
                            changedValues.Add(new SourceValue(currentWriteValueInfo.Value, new DataQuality(QualityEnum.Good, null, 0), DateTime.UtcNow));
                        }

                        // The continue still runs the finally block, which sees an empty
                        // notifyIdentifiers.
                        continue;
                    }

                    var sendResultHolder = new SendResultHolder();

                    // Counter states are captured only once per call, before the first device
                    // write, so they describe the state before this batch. The flag is set even
                    // when no reference ids were obtained, so the lookup is not retried.
                    if (shouldTrySyncCcc && !cccRefIdsCollected)
                    {
                        if (GetConfigChangeCounterRefIds(context, new List<IdedValueItemReferenceIdentifier>(), out var cccRefIds))
                        {
                            foreach (var cccRefId in cccRefIds)
                            {
                                var isCurrent = IsCccCurrent(context, cccRefId);
                                cccStates.Add(cccRefId, isCurrent);
                            }
                        }

                        cccRefIdsCollected = true;
                    }

                    var requestPair = Translator.CreateWriteRequest(systemId, currentWriteValueInfo.ValueIdentifier, currentWriteValueInfo, context, RequestOperation.Write, ref ItemResolver, new AsyncResult<GetSourceValueResult>(AsyncCallbacks.Instance.OnWriteRequestComplete, null), configurationSettings.DefaultParameterWritePriority);
                    // commitValueList holds the identifiers this request writes, and
                    // notifyIdentifiers holds the dependent ones. They are added to
                    // requestedIdentifiers before sending, so later entries covered by this
                    // request are skipped even if the send fails.
                    commitValueList = requestPair.GetReferences().ToList();
                    notifyIdentifiers = requestPair.GetDependentReferences().ToList();
                    requestedIdentifiers.AddRange(commitValueList);
                    var sendRequestSpecifier = new SendRequestSpecifier(systemId, requestPair.Request, context.Context);

                    // BeginSendRequest is followed at once by EndSendRequest, so the send blocks
                    // until it completes.
                    var asyncResult = CommunicationManager.BeginSendRequest(sendRequestSpecifier, AsyncCallbacks.Instance.OnWriteSendComplete, null);
                    sendResultHolder.SendResult = CommunicationManager.EndSendRequest(asyncResult);
                    ItemResolver.LookupItem(requestPair.Name);

                    // When the send fails, each committed identifier gets a result built from the
                    // send result. The dependents are notified with null values and ShuttingDown
                    // quality, with one value per identifier so the two lists line up for
                    // RaiseValueChanges.
                    if (!sendResultHolder.SendResult.Status.IsSuccessful)
                    {
                        returnResults.AddRange(commitValueList.Select(sendResultHolder.BuildWriteResult));
                        var failedQuality = new DataQuality(QualityEnum.ShuttingDown, sendResultHolder.SendResult.Status, 0);
                        newValuesList = CreateSourceValues(notifyIdentifiers.Count, null, failedQuality);
                        continue;
                    }

                    var sourceResult = new SourceResultHolder();
                    sourceResult.Status = Translator.InterpretCommunicationResult(requestPair, sendResultHolder.SendResult.Response, out sourceResult.Response);
                    // Set once a response has been interpreted, even if the interpretation reports
                    // failure; this later enables post-actions, config-change collection and the
                    // flag clear.
                    useTriggers = true;
                    var responseQuality = Translator.ParseResponseQuality(requestPair, sendResultHolder.SendResult.Response, out var parsedEntries, out _);

                    // With no parsed entries, a successful interpretation still yields a
                    // WriteResponseMissing result, and a failed one keeps its own status and
                    // response. The dependents are notified as unusable either way.
                    if (parsedEntries == null)
                    {
                        var configStatusResult = new ConfigStatusWriteResult();
                        configStatusResult.ConfigStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.WriteResponseMissing);

                        if (sourceResult.Status.IsSuccessful)
                        {
                            returnResults.AddRange(commitValueList.Select(configStatusResult.BuildConfigStatusWriteResult));
                        }
                        else
                        {
                            returnResults.AddRange(commitValueList.Select(sourceResult.BuildWriteResultWithResponse));
                        }

                        var missingQuality = new DataQuality(QualityEnum.ShuttingDown, configStatusResult.ConfigStatus, 0);
                        newValuesList = CreateSourceValues(notifyIdentifiers.Count, null, missingQuality);
                        continue;
                    }

                    // For device values, the builtin save copy is made only once a parsed response
                    // exists.
                    if (forBuiltinSaveValues)
                    {
                        WorkspaceDirector.CallContextManager.GetCallContext(context.CallHandle).PutValueToBuiltinSaveValuesStorage(currentWriteValueInfo.ValueIdentifier, currentWriteValueInfo.Value);
                    }

                    newValuesList = new List<SourceValue>();
                    // Rebuilt from the response so notifications cover only the items actually
                    // returned, paired index by index with newValuesList.
                    notifyIdentifiers.Clear();

                    foreach (var parsedEntry in parsedEntries)
                    {
                        var ddValueItem = parsedEntry as DdValueItem;
                        if (ddValueItem == null)
                        {
                            continue;
                        }

                        // An item's own quality wins only when it is an error and the overall
                        // response quality is usable. Example: response Good and item Bad gives
                        // Bad. An unusable response quality is used as it stands, whatever the
                        // item says.
                        var quality = ddValueItem.Quality.IsError && responseQuality.IsUsable ? ddValueItem.Quality : responseQuality;

                        var sourceValue = new SourceValue(ddValueItem.Value, quality, DateTime.UtcNow);
                        StoreLocalValue(context, quality, ddValueItem.ReferenceId, sourceValue);
                        newValuesList.Add(sourceValue);
                        notifyIdentifiers.Add(ddValueItem.ReferenceId);

                        // Results are produced only for response entries whose value access key
                        // matches a committed identifier. Dependent entries are stored and
                        // notified but get no result, and each matching commit identifier adds one
                        // result.
                        foreach (var commitIdentifier in commitValueList)
                        {
                            if (!((DdItemReferenceIdentifier)commitIdentifier).ValueAccessKeyEquals((DdItemReferenceIdentifier)ddValueItem.ReferenceId))
                            {
                                continue;
                            }

                            // Good maps to an OK status, Uncertain to WriteValueQualityUncertain
                            // and anything else to WriteValueQualityBad. The quality's
                            // AdditionalInformation is wrapped as the inner status.
                            ConfigurationStatus itemStatus;
                            if (quality.Quality == QualityEnum.Good)
                            {
                                itemStatus = new ConfigurationStatus();
                            }
                            else if (quality.Quality == QualityEnum.Uncertain)
                            {
                                itemStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.WriteValueQualityUncertain, (Status)new ConfigurationStatus(quality.AdditionalInformation));
                            }
                            else
                            {
                                itemStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.WriteValueQualityBad, (Status)new ConfigurationStatus(quality.AdditionalInformation));
                            }

                            // A failed interpretation overrides the quality-based status and
                            // attaches the interpreted response.
                            if (sourceResult.Status.IsSuccessful)
                            {
                                returnResults.Add(new WriteValueInfoResult(new WriteValueInfo(ddValueItem.ReferenceId, ddValueItem.Value, false), (Status)itemStatus));
                            }
                            else
                            {
                                returnResults.Add(new WriteValueInfoResult(new WriteValueInfo(ddValueItem.ReferenceId, ddValueItem.Value, false), sourceResult.Status, sourceResult.Response));
                            }

                            // Only readable items are passed to ParamValueProvider, keyed by the
                            // ItemId of the last element of the value access key.
                            if (CanReadItem((DdItemReferenceIdentifier)ddValueItem.ReferenceId, context))
                            {
                                ParamValueProvider.AddParameter(systemId, ddValueItem.ReferenceId.ValueAccessKey.KeyElements.Last().ItemId, ddValueItem.Value);
                            }
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Drops this item's notifications and every deferred local change gathered so
                    // far, and adds no result for the item. Later items can still set useTriggers
                    // again.
                    newValuesList = new List<SourceValue>();
                    useTriggers = false;
                    notifyIdentifiers.Clear();
                    changedIdentifiers.Clear();
                }
                catch (StatusException ex)
                {
                    var statusExceptionHolder = new StatusExceptionHolder();
                    statusExceptionHolder.StatusException = ex;

                    // Dependency failures are reported in the results but not logged.
                    var isDependencyFailure = statusExceptionHolder.StatusException.Status.StatusData is StatusCodes.ConfigurationStatusCode statusCode && statusCode == StatusCodes.ConfigurationStatusCode.WriteParameterDependenciesFailure;
                    if (!isDependencyFailure)
                    {
                        var diagnosticLogEntry = new LogEntry("Unable to write.", TraceEventType.Error);
                        diagnosticLogEntry.ExtendedProperties.Add("Exception", statusExceptionHolder.StatusException);
                        if (Logger.ShouldLog(diagnosticLogEntry))
                        {
                            Logger.Log(diagnosticLogEntry);
                        }
                    }

                    // commitValueList is still empty if the exception came before the request was
                    // built, for example in the local branch. In that case only the entry for the
                    // requested identifier below is added.
                    returnResults.AddRange(commitValueList.Select(statusExceptionHolder.BuildStatusExceptionWriteResult));

                    returnResults.Add(new WriteValueInfoResult(new WriteValueInfo(currentWriteValueInfo.ValueIdentifier, null, false), statusExceptionHolder.StatusException.Status));
                    var returnValueItemAndHvdValueQuality = new DataQuality(QualityEnum.ShuttingDown, statusExceptionHolder.StatusException.Status, 0);
                    newValuesList = CreateSourceValues(notifyIdentifiers.Count, null, returnValueItemAndHvdValueQuality);
                }
                catch (Exception e)
                {
                    // Any other exception is reported as UnableToScaleValue for the committed
                    // identifiers and for the requested identifier.
                    var configStatusFailure = new ConfigStatusWriteFailure();
                    var diagnosticLogEntry = new LogEntry("Unable to parse write.", TraceEventType.Error);
                    diagnosticLogEntry.ExtendedProperties.Add("Exception", e);
                    if (Logger.ShouldLog(diagnosticLogEntry))
                    {
                        Logger.Log(diagnosticLogEntry);
                    }

                    configStatusFailure.ConfigStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToScaleValue);
                    returnResults.AddRange(commitValueList.Select(configStatusFailure.BuildConfigStatusFailureResult));
                    returnResults.Add(new WriteValueInfoResult(new WriteValueInfo(currentWriteValueInfo.ValueIdentifier, null, false), (Status)configStatusFailure.ConfigStatus));
                    var returnValueItemAndHvdValueQuality = new DataQuality(QualityEnum.ShuttingDown, configStatusFailure.ConfigStatus, 0);
                    newValuesList = CreateSourceValues(notifyIdentifiers.Count, null, returnValueItemAndHvdValueQuality);
                }
                finally
                {
                    // Runs after every path, including continue, so device notifications are
                    // raised per item as soon as the item finishes.
                    if (notifyIdentifiers.Count > 0)
                    {
                        RaiseValueChanges(systemId, notifyIdentifiers, newValuesList, context);
                    }
                }
            }
        }

        // Post-actions run once per call and only if at least one device response was interpreted.
        if (useTriggers)
        {
            commitActions.ExecutePostActions(this, context);
        }

        if (useTriggers && shouldTrySyncCcc)
        {
            // Receives the counter states captured before the first device write and may modify
            // returnResults through the reference.
            CollectConfigChangeResults(systemId, context, cccStates, ref returnResults);
        }

        if (changedIdentifiers.Count > 0)
        {
            // Deferred local notifications are raised after post-actions and config-change
            // collection.
            RaiseValueChanges(systemId, changedIdentifiers, changedValues, context);
        }

        // The permit service is asked only when a device write happened, because of the
        // short-circuit on useTriggers.
        if (useTriggers && clearConfigChangeFlagService.GetClearConfigChangeBitPermit(new GetClearConfigChangeBitPermitSpecifier(systemId)).Allowed)
        {
            ClearConfigChangeFlag(context);
        }

        return returnResults;
    }
}

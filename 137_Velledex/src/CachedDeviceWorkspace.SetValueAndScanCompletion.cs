using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;
using LogEntry = Velledex.CCS.Common.Logging.Interfaces.LogEntry;

/// <summary>
/// <para>Provide read and/or write workspaces</para>
/// </summary>
public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace
{
  /// <summary>
  ///    Unlock the communication module. Any transaction in progress is cleared and a Login() may be 
  ///    required to re-establish the resource
  /// </summary>
  /// <param name="systemId">
  ///    ID of system (gateway) being used to perform the method.
  /// </param>
  /// <param name="context">
  ///    <para>Context of the currently executing method call</para>
  /// </param>
  /// <returns>
  ///     a Status indicating the result of the unlock
  /// </returns>
  public Status UnlockCommunication(SystemId systemId, CallHandleContext context)
  {
    return this.DataSource.UnlockCommunication(systemId, context);
  }

  /// <summary>
  /// Get all of the element RIDs of a container (an Array or Collection).
  /// </summary>
  /// <param name="systemId">
  ///   ID of system (gateway) being used to perform the method.
  /// </param>
  /// <param name="containerRid">
  ///   RID of the Array or Collection to get the element RIDs from.
  /// </param>
  /// <param name="context">
  ///   Context of the currently executing method call.
  /// </param>
  /// <returns>
  ///   All element RIDs of the container.
  /// </returns>
  public IList<IdedValueItemReferenceIdentifier> GetContainerAllElementRids(SystemId systemId,
    IdedNonValueItemReferenceIdentifier containerRid, CallHandleContext context)
  {
    return this.GetWorkspaceStorage().GetContainerAllElementRids(systemId, containerRid, this, this.GetEddService(), context);
  }

  /// <summary>
  /// Permits direct writing to a device variable that is not affected by the limit state of the workspace. 
  /// Does not change the workspace.
  /// </summary>
  /// <param name="idedValueItemReferenceIdentifier">
  /// Identifies what is to be written to.
  /// </param>
  /// <param name="context">
  ///   Context of the currently executing method call.
  /// </param>
  /// <param name="value">
  /// The value to write to the variable.
  /// </param>
  public void SetValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, object value)
  {
    // Both arguments are checked before any device access, so no write starts for null input.
    Status status;
    if (idedValueItemReferenceIdentifier == null)
    {
      throw new ArgumentNullException("idedValueItemReferenceIdentifier");
    }

    if (value == null)
    {
      throw new ArgumentNullException("value");
    } 

    // A failed write normally throws inside WriteValueToDevice. This check covers a returned
    // unsuccessful status.
    status = this.WriteValueToDevice(idedValueItemReferenceIdentifier, context, value);
    if (status.IsSuccessful == false)
    {
      throw new StatusException(status, "Failed to SetValue for direct write.");
    }
  }

  /// <summary>
  /// Set a value.
  /// </summary>
  /// <param name="idedValueItemReferenceIdentifier">The referenced variable.</param>
  /// <param name="context">Call Handle Context</param>
  /// <param name="value">New value to be set.</param>
  /// <returns><see cref="Status"/></returns>
  private Status WriteValueToDevice(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, object value)
  {
    //
    // Recomposing DdItemReferenceIdentifier within the VariableItemReferenceIdentifier
    //
    List<ReferenceIdentifierElement> elements = idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements.ToList();
    // The first key element identifies the root item that owns the referenced value. An empty key
    // throws ArgumentOutOfRangeException here.
    IVariable rootVariable = (IVariable)this.dataItemFactory.CreateDataItem(elements[0].ItemType, elements[0].ItemId, this.GetEddService(), context, null).Create(this.GetView().SystemId, elements, this.GetEddService(), context);

    //
    // Root Variable from DataItemFactory should be available
    //
    if (rootVariable != null)
    {
      //
      // Force the new value into the variable
      //
      rootVariable.ForceSetValue(this.GetView().SystemId, this.DataSource, this.GetEddService(), idedValueItemReferenceIdentifier, value, context);

      // Retrieve the latest variable twin cached value.
      object latestValue = rootVariable.GetValue(idedValueItemReferenceIdentifier);

      //
      // Write to device
      //
      List<WriteValueInfo> modifiedRids = new List<WriteValueInfo>();
      // This flag tells the write whether the item belongs to any class, which controls whether a
      // config change counter change is checked.
      bool checkForCccChange = this.IsDefinedInAnyClass(idedValueItemReferenceIdentifier, context);
      WriteValueInfo info = new WriteValueInfo(idedValueItemReferenceIdentifier, latestValue, checkForCccChange);
      modifiedRids.Add(info);

      // Any failed result throws, so a status is returned only when every write result succeeded.
      foreach (WriteValueInfoResult result in this.WriteValues(this.GetView().SystemId, modifiedRids, context, false, true))
      {
        if (!result.Status.IsSuccessful)
        {
          //
          // Raise error
          //
          throw new StatusException(result.Status, "Failed to WriteValues to device.");
        }
      }
    }
    else
    {
      // Raised when the data item factory yields no root variable for the key.
      throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotFoundError), string.Format("The referenced variable {0} is not found.", idedValueItemReferenceIdentifier));
    }

    return new ConfigurationStatus();
  }

  #region Private methods

  /// <summary>
  /// Callback to complete asynchronous operation.
  /// </summary>
  /// <param name="ar">Asynchronous result object.</param>
  private void OnScanDeviceCompleted(IAsyncResult ar)
  {
    //
    // Initialize variables
    //
    Exception exception = null;
    ScanDeviceResult scanResults = null;
    CallHandleContext ctx = (CallHandleContext)ar.AsyncState;
    // Starts as SucessWithCommLoss, so if EndScanDevice throws, this is the status reported in the
    // finally block. The pending requests still receive the exception.
    Status status = new ConfigurationStatus(ConfigurationStatusCode.SucessWithCommLoss);

    // Event contents related
    List<ParameterValue> parameterValues = new List<ParameterValue>();
    try
    {
      //
      // Use the CallHandleContext returned to get the corresponding AsyncResult object.
      //
      ScanDeviceSourceValueResult enScanResults = ((IScannable)this.DataSource).EndScanDevice(ar);
      // Only the status is copied into the result handed to waiting requests. The values read go
      // out through the scan event instead.
      scanResults = new ScanDeviceResult(enScanResults.Status);
      status = scanResults.Status;

      if (status.IsSuccessful)
      {
        //
        // Create parameter values
        //
        bool memberOfCharacteristicRecord = false;
        foreach (var paramRead in enScanResults.Results)
        {
          //
          // Call edd to check update important param
          //
          memberOfCharacteristicRecord = this.GetEddService().IsMemberOfCharacteristicRecord(paramRead.RefId, ctx);
          var typeAndSize = this.GetParameterInfo(paramRead.RefId, ctx);
          // The tuple from GetParameterInfo is passed in order as Item1, Item2 and Item3,
          // alongside the characteristic-record flag for this parameter.
          parameterValues.Add(new ParameterValue(paramRead.RefId, paramRead.Value.Data, typeAndSize.Item1, typeAndSize.Item2, typeAndSize.Item3, memberOfCharacteristicRecord));

        }
      }
    }
    catch (Exception ex)
    {
      exception = ex;
      // Returning here still runs the finally block. Every waiting request is completed with the
      // caught exception and a null result.
      return;
    }
    finally
    {
      //
      // Complete all pending scan requests
      //
      lock (this.pendingScans)
      {
        foreach (AsyncResult<ScanDeviceResult> r in this.pendingScans)
        {
          r.SetAsCompleted(scanResults, exception, false);
        }
        this.pendingScans.Clear();
      }

      //
      // Report completion and release the scanning activity.
      //
      this.ReportScanCompletion(status, ctx, parameterValues);
      // Runs after reporting, so the Scanning activity stays checked out until listeners have been
      // notified.
      this.configActivityManager.CheckOutActivity(ConfigActivity.Scanning);
    }
  }

  /// <summary>
  /// Fire ScanDeviceEvent.
  /// </summary>
  /// <param name="scanningStatus">
  /// The final status after scanning.
  /// </param>
  /// <param name="context">
  /// Context of the currently executing method call.
  /// </param>
  /// <param name="values">
  /// Collections of parameters that were scanned and read.
  /// </param>
  private void ReportScanCompletion(Status scanningStatus, CallHandleContext context,
      List<ParameterValue> values)
  {
    // Send notification of completion along with any parameter values read.
    ScanDeviceEvent notificationEvent = new ScanDeviceEvent(scanningStatus, this.GetView(), values, context.Context);
    // The event is sent for every scan, including failed ones. The config change counter check
    // below runs only on success.
    this.notificationService.ReportNotification(notificationEvent);

    if (!scanningStatus.IsSuccessful)
    {
      return;
    }

    List<IdedValueItemReferenceIdentifier> cccParams;
    // If the counter RIDs cannot be resolved, no counter notice is raised, even when a counter
    // value was scanned.
    if (!this.GetConfigChangeCounterRefIds(context, new List<IdedValueItemReferenceIdentifier>(), out cccParams))
    {
      return;
    }

    foreach (ParameterValue value in values)
    {
      //
      // The value is a CC value.
      //
      if (cccParams.Any(cccParam => value.ParameterId.Equals(cccParam)))
      {
        // Returning on the first match means at most one notice per scan, however many counter
        // parameters were read.
        this.configChangeCounterService.NotifyThatCccChanged();
        return;
      }
    }
  }

  /// <summary>
  /// Ends an asynchronous scan device request.
  /// </summary>
  /// <param name="asyncResult">Asynchronous result object.</param>
  /// <returns>Returns a <see cref="ScanDeviceResult"/> indicating the scan results.</returns>
  /// <exception cref="StatusException">Thrown if <paramref name="asyncResult"/> is not a scan device result.</exception>
  /// <exception cref="ArgumentNullException">Thrown if <paramref name="asyncResult"/> is null.</exception>
  public ScanDeviceResult EndScanDevice(IAsyncResult asyncResult)
  {
    if (asyncResult == null)
    {
      throw new ArgumentNullException("asyncResult");
    }

    // The as-cast yields null for any other IAsyncResult type, and the type test below rejects
    // that case before EndInvoke is reached.
    AsyncResult<ScanDeviceResult> effectiveAsync = asyncResult as AsyncResult<ScanDeviceResult>;

    //
    // Check to see if asyncResult is valid.
    //
    if (asyncResult is AsyncResult<ScanDeviceResult> == false)
    {
      throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ApiParameterInvalid));
    }

    return effectiveAsync.EndInvoke();
  }

  /// <summary>
  /// Appends to ambiguousResults rather than creating a new list. Callers should pass an empty list
  /// unless earlier results are meant to be kept.
  /// </summary>
  private List<IdedValueItemReferenceIdentifier> ExpandChildReferenceIds(DdItemReferenceIdentifier ddItemRid,
      CallHandleContext context, ref List<IdedValueItemReferenceIdentifier> ambiguousResults)
  {
    var referenceIdentifierBuilder = new ReferenceIdentifierBuilder();

    //
    // Get the DdItemRid for each child. Append an AttributeAccessKeyElement containing the BIN (Block-Item Number).
    // If the child is not an Array or a Record querying this function will throw an error about not being found.
    //
    var childEddReferences = new List<EddServiceReference>();
    // A failed child lookup is logged as a warning and treated as having no children. The item
    // then contributes nothing, and expansion of its siblings continues.
    try
    {
      childEddReferences = this.GetEddService().GetChildren(new EddChildrenSpecifier(ddItemRid, context)).ToList();
    }
    catch (StatusException exc)
    {
      LogEntry entry = new LogEntry("Exception caught while executing ExpandComplexParameters()", TraceEventType.Warning);
      entry.ExtendedProperties.Add("Exception", exc);
      logger.Log(entry);

      childEddReferences = new List<EddServiceReference>();
    }
    catch (Exception unexpectedException)
    {
      LogEntry unprotectedEntry = new LogEntry("Exception caught while executing ExpandComplexParameters()", TraceEventType.Warning);
      unprotectedEntry.ExtendedProperties.Add("Exception", unexpectedException);
      logger.Log(unprotectedEntry);

      childEddReferences = new List<EddServiceReference>();
    }

    // Sub-indexes are 1-based and count the children in the order returned. For example, the third
    // child is appended with sub-index 3.
    uint subIndex = 1;
    foreach (var childEddReference in childEddReferences)
    {
      DdItemReferenceIdentifier childDdItemReferenceIdentifier =
          referenceIdentifierBuilder.CreateAppendedDdItemReferenceIdentifier(
              ddItemRid, childEddReference.EddServiceReferenceIdentifier.AttributeAccessKey, subIndex);

      // Increment to create sub-index for child array/record elements.
      subIndex++;

      // Value items are collected. Any other child is expanded recursively into the same list, so
      // nested arrays and records are flattened depth-first.
      if (childDdItemReferenceIdentifier is IdedValueItemReferenceIdentifier)
      {
        ambiguousResults.Add((IdedValueItemReferenceIdentifier)childDdItemReferenceIdentifier);
      }
      else
      {
        // If the child DDItemReferenceIdentifier is not Ided, then must be complex variable
        this.ExpandChildReferenceIds(childDdItemReferenceIdentifier, context, ref ambiguousResults);
      }
    }

    // This is the same list passed in by the caller, now holding the results appended from every
    // level of recursion.
    return ambiguousResults;
  }
  #endregion
}

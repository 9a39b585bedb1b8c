using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
    #region Private

    /// <summary>
    /// create a list of ReferenceIdentifiers based on all the blocks for a device workspace
    /// needed for change notification query in scan device.
    /// </summary>
    /// <param name="ctx">The context to use when invoking endpoints</param>
    /// <returns>List of ReferenceIdentifiers</returns>
    private IEnumerable<IdedValueItemReferenceIdentifier> CollectValueIdentifiers(CallHandleContext ctx)
    {
        // Holds block-level ids. When the device has no blocks, a single configuration-level id is
        // used instead, so the parameter query below still has one root to walk.
        var ret = new List<ReferenceIdentifier>();

        // Create references
        var blockSet = this.GetEddService().GetBlockSet(ctx).ToList();
        var refIdBuilder = new ReferenceIdentifierBuilder();

        if (blockSet.Any())
        {
            foreach (var block in blockSet)
            {
                // The block id is rebuilt as a full non-value reference from the block's item type
                // and access key, so it can prefix the value keys built below.
                ReferenceIdentifier blockIdToUse =
                    refIdBuilder.MakeFullNonValueReferenceIdentifier(
                        block.EddServiceReferenceIdentifier.ResolvedItemType,
                        block.EddServiceReferenceIdentifier.AttributeAccessKey);
                ret.Add(blockIdToUse);
            }
        }
        else
        {
            // Make a configuration level item
            ret.Add(new ConfigurationReferenceIdentifier());
        }

        var valueIds = new List<IdedValueItemReferenceIdentifier>();

        // Get the parameters for each block
        foreach (var block in ret)
        {
            var parameterSet = this.GetEddService().GetParameterSet(block, ctx);
            foreach (var parameter in parameterSet)
            {
                var itemType = parameter.EddServiceReferenceIdentifier.ResolvedItemType;
                // A Variable parameter maps directly to one value id, built from the
                // block-prefixed access key. That key is passed as both key arguments.
                if (itemType == ItemTypeEnum.Variable)
                {
                    var full = refIdBuilder.MakeFullValueAccessKey(block, parameter.EddServiceReferenceIdentifier.AttributeAccessKey);
                    var idedValue = refIdBuilder.MakeFullValueReferenceIdentifier(
                        itemType,
                        full,
                        full);
                    valueIds.Add(idedValue);
                }
                else
                {
                    // go get all its non-value-appended attributes
                    var arrayRefIds = new List<IdedValueItemReferenceIdentifier>();
                    // A non-Variable parameter is expanded through its child references. Its id is
                    // built from the item id of the last key element only, under the current
                    // block.
                    var arrayBlockId = refIdBuilder.CreateNonValueAppendedReferenceIdentifier(
                        block, itemType, parameter.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId);
                    arrayRefIds = this.ExpandChildReferenceIds(arrayBlockId, ctx, ref arrayRefIds);
                    foreach (var x in arrayRefIds)
                    {
                        valueIds.Add(x);
                    }
                }
            }
        }

        // Only value ids are returned. The block and configuration ids are never included.
        return valueIds;
    }

    #endregion Private

    /// <summary>
    /// The begin version of scan device.
    /// </summary>
    /// <param name="spec">
    /// Optional scan device specifier.
    /// </param>
    /// <param name="context">
    /// The context to use when invoking endpoints.
    /// </param>
    /// <param name="systemId">
    /// SystemID instance used for RDI lookup, for editor modules.
    /// Can be <code>null</code> (will be ignored).
    /// </param>
    /// <param name="callback">
    /// Optional asynchronous callback, to be called when this operation is done.
    /// Can be null.
    /// </param>
    /// <param name="state">
    /// A user-provided object that distinguishes successive requests and monitors. Can be null.
    /// </param>
    /// <returns>
    /// An IAsyncResult that references the asynchronous operation.
    /// </returns>
    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, CallHandleContext context, SystemId systemId, AsyncCallback callback, object state)
    {
        // create Async Result
        var asyncResult = new AsyncResult<ScanDeviceResult>(callback, state);
        // Failure paths use this empty list when reporting completion.
        var parameterValues = new List<ParameterValue>();

        // if the datasource doesn't support scan
        if (!(this.DataSource is IScannable))
        {
            // This is reached before any lock or activity check-in. The request completes
            // synchronously with NotSupported, and no scan is started.
            var cfmANotSupported = new ConfigurationStatus(ConfigurationStatusCode.NotSupported);
            LogEntry cfmANotSupportedLe = new LogEntry(string.Format("Scan device is not supported by datasource {0}", this.DataSource), TraceEventType.Error);
            if (logger.ShouldLog(cfmANotSupportedLe))
            {
                logger.Log(cfmANotSupportedLe);
            }

            // this is a terminal state, need to finish this function with a failure.
            ScanDeviceResult scanANotSupportRet = new ScanDeviceResult(cfmANotSupported);
            // Completion is reported before the async result is set, so listeners see the failure
            // before the caller's callback runs. The empty parameterValues list means no values
            // were read.
            this.ReportScanCompletion(cfmANotSupported, context, parameterValues);
            asyncResult.SetAsCompleted(scanANotSupportRet, null, true);
            return asyncResult;
        }

        // Every request is added under this lock, so only the first request in pendingScans starts
        // a device scan. Later requests stay pending and are not completed in this method.
        lock (this.pendingScans)
        {
            this.pendingScans.Add(asyncResult);

            // if there is another on going scan on device
            if (this.pendingScans.Count > 1)
            {
                // A scan is already running, so this request is returned uncompleted and shares
                // that scan.
                return asyncResult;
            }

            // The scan activity is checked in only by the request that actually starts the scan.
            var checkInStatus = this.configActivityManager.CheckInActivity(ConfigActivity.Scan);
            if (!checkInStatus.IsSuccessful)
            {
                this.pendingScans.Remove(asyncResult);
                asyncResult.SetAsCompleted(new ScanDeviceResult(checkInStatus), null, true);
                return asyncResult;
            }

            // The context is passed both for the call and as the async state handed to
            // OnScanDeviceCompleted. The value ids are collected under the lock before the data
            // source scan starts.
            try
            {
                // get Change notification reference ids
                IEnumerable<IdedValueItemReferenceIdentifier> referenceIds =
                    this.CollectValueIdentifiers(context);
                ((IScannable)this.DataSource).BeginScanDevice(spec, context, systemId, referenceIds, this.OnScanDeviceCompleted, context);
            }
            catch (StatusException ex)
            {
                LogEntry ex1Le = new LogEntry("Status exception caught", TraceEventType.Error);
                ex1Le.ExtendedProperties.Add("Exception", ex);
                if (logger.ShouldLog(ex1Le))
                {
                    logger.Log(ex1Le);
                }

                // this is a terminal state, need to finish this function with a failure.
                ScanDeviceResult ex1Result = new ScanDeviceResult(ex.Status);
                this.ReportScanCompletion(ex.Status, context, parameterValues);
                asyncResult.SetAsCompleted(ex1Result, null, true);
                // The scan start failed, so the scan activity is checked out again after the
                // failure has been reported.
                this.configActivityManager.CheckOutActivity(ConfigActivity.Scan);
            }
            catch (ObjectDisposedException)
            {
                // The device workspace may be destroyed at any time, since it runs
                // asynchronously to the underlying device and may detect that it cannot
                // communicate with it.
                Status status = new ConfigurationStatus(ConfigurationStatusCode.DeviceOffline);

                // this is a terminal state, need to finish this function with a failure.
                ScanDeviceResult disposedResult = new ScanDeviceResult(status);
                this.ReportScanCompletion(status, context, parameterValues);
                asyncResult.SetAsCompleted(disposedResult, null, true);
                this.configActivityManager.CheckOutActivity(ConfigActivity.Scan);
            }
            catch (Exception ex)
            {
                LogEntry ex2Le = new LogEntry("Exception caught", TraceEventType.Error);
                ex2Le.ExtendedProperties.Add("Exception", ex);
                if (logger.ShouldLog(ex2Le))
                {
                    logger.Log(ex2Le);
                }

                // this is a terminal state, need to finish this function with a failure.
                Status status = new ConfigurationStatus(ConfigurationStatusCode.DeviceOffline);
                // Any other exception is also reported as DeviceOffline, after it has been logged.
                ScanDeviceResult disposedResult = new ScanDeviceResult(status);
                this.ReportScanCompletion(status, context, parameterValues);
                asyncResult.SetAsCompleted(disposedResult, null, true);
                this.configActivityManager.CheckOutActivity(ConfigActivity.Scan);
            }
        }

        return asyncResult;
    }

    /// <summary>
    /// Callback method that gets called when all the pending operations are done.
    /// </summary>
    private void InvokeCompletionCallback()
    {
        // A null completion callback means nobody is waiting, and the call is skipped.
        if (this.completionCallback != null)
        {
            this.completionCallback();
        }
    }

    /// <summary>
    /// Gets the current unscanned progress.
    /// </summary>
    /// <returns>
    /// The current unscanned progress.
    /// </returns>
    public GetScanDeviceProgressResult GetScanDeviceProgress()
    {
        // The data source is cast without a check, so the cast throws when the data source does
        // not implement IScannable.
        return ((IScannable)this.DataSource).GetScanDeviceProgress();
    }

    /// <summary>
    /// Determines if the given event is relevant to this workspace.
    /// </summary>
    /// <param name="e">
    /// The event to analyze.
    /// </param>
    /// <returns>
    /// <code>true</code> if this is a relevant event.
    /// </returns>
    private bool IsViewMatch(InvalidateCacheEventArgs e)
    {
        // Only events for the same view enum as this workspace's view count as relevant.
        return e.View == this.GetView().ViewEnum;
    }
}

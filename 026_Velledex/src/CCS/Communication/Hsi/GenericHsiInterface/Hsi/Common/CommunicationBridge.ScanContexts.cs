/*
 * Scans every communication device the bridge's comm server reports, retrying each device's scan
 * until it stops asking to scan again, the retry limit is reached, or the bridge's cancellation
 * source is missing or cancelled. A successful scan that returns a remote mapping is turned into
 * Modbus hierarchy items. Their children are collected into the scan specifier's GpeItems. Between
 * retries the calling thread blocks for reconnectDelayMs, through a DelayContext holding the
 * cancellation source read under stateLock. When every device is done and at least one item was
 * collected, the status becomes Success and each device's scan is reset.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;

using Opc.Ua.Client;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge
    {
        /// <summary>
        /// Ties the bridge to the scan specifier that receives items and status, plus a cached
        /// delay delegate; ScanDevices runs synchronously and blocks its caller during retry waits.
        /// </summary>
        private sealed class AsyncScanContext
        {
            public CommunicationBridge Bridge;

            public GpeScanSpecifier ScanSpecifier;

            public Func<Task> Continuation;

            internal void ScanDevices()
            {
                var deviceMap = Bridge.commServer.GetServerCommunicationDevices();

                foreach (var keyValuePair in deviceMap)
                {
                    // A fresh DelayContext per device; its cancellation source is captured once
                    // here and used for all waits of this device.
                    var delayContext = new DelayContext();
                    delayContext.Parent = this;
                    int index = 0;
                    // Resetting to ScanAgain lets the retry loop start for each device and
                    // overwrites whatever status the previous device left.
                    this.ScanSpecifier.GpeCompletionStatus = ScanServiceErrorCode.ScanAgain;

                    lock (this.Bridge.stateLock)
                    {
                        // The bridge's source is read under stateLock into the per-device
                        // snapshot.
                        delayContext.CancellationSource = this.Bridge.cancellationSource;
                        this.Bridge._logger?.Log(new BridgeLogEntry(
                                                   this.ScanSpecifier.HostPath,
                                                   $"CommunicationBridge::ScanAsync(): ",
                                                   $"_cancellationTokenLock Connected",
                                                   TraceEventType.Information));
                    }

                    /* Retry maximum of this value */
                    while (this.ScanSpecifier.GpeCompletionStatus == ScanServiceErrorCode.ScanAgain
                           && index < this.Bridge.maxRetryCount
                           && this.Bridge.cancellationSource != null
                           && !this.Bridge.cancellationSource.IsCancellationRequested)
                    {
                        // Each pass performs one scan. With maxRetryCount of 3 and a server that
                        // answers ScanAgain every time, three scans run, each followed by a delay,
                        // and the loop ends with the status still ScanAgain.
                        XmlElement remoteMapping = null;
                        this.Bridge._logger?.Log(new BridgeLogEntry(
                                                   this.ScanSpecifier.HostPath,
                                                   $"CommunicationBridge::ScanAsync(): ",
                                                   $"Do Scan Called",
                                                   TraceEventType.Information));

                        // Scan fills remoteMapping through the out parameter; StatusData is
                        // treated as a ScanServiceErrorCode everywhere below.
                        var scanResult = this.Bridge.commServer.Scan(keyValuePair.Value, out remoteMapping);

                        // Accepted only when the call succeeded, the status equals the enum's
                        // default (zero) value and a mapping came back.
                        if (scanResult != null
                            && scanResult.IsSuccessful
                            && (ScanServiceErrorCode)scanResult.StatusData == default(ScanServiceErrorCode)
                            && remoteMapping != null)
                        {
                            // The device key places the items; only the children of the returned
                            // sub-category are added, and GpeItems is created on first use and
                            // accumulates across devices.
                            var modbusSubCategory = this.Bridge.GetModbusDeviceHierarchyItems(remoteMapping, keyValuePair.Key);
                            if (modbusSubCategory != null)
                            {
                                if (this.ScanSpecifier.GpeItems == null)
                                {
                                    this.ScanSpecifier.GpeItems = new IdentifiedDeviceHierarchyItem();
                                }

                                foreach (var i in modbusSubCategory.Children)
                                {
                                    this.ScanSpecifier.GpeItems.AddItem(i);
                                }
                            }

                            this.Bridge._logger?.Log(new BridgeLogEntry(
                                                       this.ScanSpecifier.HostPath,
                                                       $"CommunicationBridge::ScanAsync(): ",
                                                       $"Reset Scan called",
                                                       TraceEventType.Information));
                            this.ScanSpecifier.GpeCompletionStatus = (ScanServiceErrorCode)scanResult.StatusData;
                            break;
                        }

                        // Any status other than ScanAgain ends the retries for this device and is
                        // recorded; a later device can overwrite it.
                        if (scanResult == null || (ScanServiceErrorCode)scanResult.StatusData != ScanServiceErrorCode.ScanAgain)
                        {
                            this.ScanSpecifier.GpeCompletionStatus = (ScanServiceErrorCode)scanResult.StatusData;
                            break;
                        }

                        this.ScanSpecifier.GpeCompletionStatus = (ScanServiceErrorCode)scanResult.StatusData;

                        if (delayContext.CancellationSource != null)
                        {
                            this.Bridge._logger?.Log(new BridgeLogEntry(
                                                       this.ScanSpecifier.HostPath,
                                                       $"CommunicationBridge::ScanAsync(): Waiting for {this.Bridge.reconnectDelayMs} ms... cancellationToken != null ",
                                                       "Communication Bridge ",
                                                       TraceEventType.Verbose));
                            // WaitAsync is cached in WaitTask on first use; cancellation during
                            // the wait ends ScanDevices with an exception rather than a normal
                            // loop exit.
                            Task.Run(delayContext.WaitTask ?? (delayContext.WaitTask = delayContext.WaitAsync), delayContext.CancellationSource.Token)
                                .Wait(delayContext.CancellationSource.Token);
                        }
                        else
                        {
                            this.Bridge._logger?.Log(new BridgeLogEntry(
                                                       this.ScanSpecifier.HostPath,
                                                       $"CommunicationBridge::ScanAsync(): waiting  for {this.Bridge.reconnectDelayMs} ms... cancellationToken == null",
                                                       "Communication Bridge  ",
                                                       TraceEventType.Verbose));
                            // Without a cancellation source the wait cannot be cut short; the
                            // delay delegate is cached in Continuation.
                            Task.Run(this.Continuation ?? (this.Continuation = this.ScanDevicesAsync)).Wait();
                        }

                        ++index;
                    }
                }

                // With no collected items the method returns early, keeping the last device's
                // status and resetting no device.
                if (this.ScanSpecifier.GpeItems == null || !this.ScanSpecifier.GpeItems.Children.Any())
                {
                    return;
                }

                // Success replaces any failure status left by individual devices once at least one
                // item exists.
                this.ScanSpecifier.GpeCompletionStatus = ScanServiceErrorCode.Success;

                foreach (var identifier in deviceMap)
                {
                    // ResetScan runs for every device in the map, including those whose scan
                    // failed.
                    this.Bridge.commServer.ResetScan(identifier.Value);
                }
            }

            /// <summary>
            /// Plain delay of reconnectDelayMs with no cancellation token.
            /// </summary>
            internal async Task ScanDevicesAsync()
            {
                await Task.Delay(new TimeSpan(0, 0, 0, 0, this.Bridge.reconnectDelayMs));
            }
        }

        /// <summary>
        /// Per-device wait state; Parent and CancellationSource must be set before WaitAsync runs.
        /// </summary>
        private sealed class DelayContext
        {
            public CancellationTokenSource CancellationSource;

            public AsyncScanContext Parent;

            public Func<Task> WaitTask;

            internal async Task WaitAsync()
            {
                // A reconnectDelayMs of 5000 gives a five-second wait; it ends early as cancelled
                // when the token is signalled.
                await Task.Delay(new TimeSpan(0, 0, 0, 0, this.Parent.Bridge.reconnectDelayMs), this.CancellationSource.Token);
            }
        }
    }
}

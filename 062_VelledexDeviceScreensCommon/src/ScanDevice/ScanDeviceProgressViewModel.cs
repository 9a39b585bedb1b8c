/*
 * Follows the progress of a device scan on an IScannable view and exposes the scanned count, the
 * scannable count and an in-progress flag as bindable properties. The constructor first subscribes
 * to progress updates, passing itself as the receiver, and then reads the current progress once
 * unless an update has already been pushed. Later updates arrive through Publish, and each write
 * to IsInProgress that goes from true to false raises ScanDeviceCompletedEvent on the event
 * aggregator. Successful subscribe and unsubscribe calls are announced with SubscribeEvent and
 * UnsubscribeEvent so another component can track them. Dispose only starts the unsubscribe on a
 * background task and returns without waiting for it.
 */
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.Utilities.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.ScanDevice
{
    /// <summary>
    /// Implementing IPublishing lets the scannable view deliver progress through Publish and report
    /// a lost subscription through NotifySubscriptionGone.
    /// </summary>
    public class ScanDeviceProgressViewModel : BaseViewModel, IScanDeviceProgressViewModel, IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult>, IDisposable
    {
        private readonly IScannable scannableView;
        private readonly ILogger logger;
        /// <summary>
        /// Null until SubscribeToScanDeviceProgress succeeds; Dispose unsubscribes only when it has
        /// been set.
        /// </summary>
        private SubscriptionId subscriptionId;
        /// <summary>
        /// Set by the first successful Publish; when it is already true,
        /// GetInitialScanDeviceProgress skips its read so pushed values are not overwritten.
        /// </summary>
        private bool subscribedToScanDeviceProgress;
        private IEventAggregator eventAggregator;
        private bool isDisposed;
        private int scannableParametersCount;
        private int scannedParametersCount;
        private bool isInProgress;

        public int ScannableParametersCount
        {
            get
            {
                return scannableParametersCount;
            }

            set
            {
                RaiseAndSetIfChanged(() => ScannableParametersCount, ref scannableParametersCount, value);
            }
        }

        public int ScannedParametersCount
        {
            get
            {
                return scannedParametersCount;
            }

            set
            {
                RaiseAndSetIfChanged(() => ScannedParametersCount, ref scannedParametersCount, value);
            }
        }


        public bool IsInProgress
        {
            get
            {
                return isInProgress;
            }

            // Unlike the count setters, this raises PropertyChanged on every assignment, even when
            // the value is the same, and then checks for a transition.
            set
            {
                bool oldValue = isInProgress;
                isInProgress = value;
                OnPropertyChanged("IsInProgress");

                ProcessIsInProgressChanged(oldValue, value);
            }
        }

        private void ProcessIsInProgressChanged(bool oldValue, bool newValue)
        {
            // Only true to false counts as completion: false to false, as in the constructor, and
            // false to true raise nothing.
            if (oldValue && !newValue)
            {
                logger.Log(new DeviceScreenLogEntry("[ScanDeviceProgress] Raising ScanDeviceCompletedEvent.", TraceEventType.Information));
                eventAggregator.GetEvent<ScanDeviceCompletedEvent>().Publish(null);
            }
        }

        public ScanDeviceProgressViewModel(IScannable scannableView, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            if (scannableView == null)
            {
                throw new ArgumentNullException("scannableView");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentException("eventAggregator");
            }
            this.scannableView = scannableView;
            this.logger = logger;
            this.eventAggregator = eventAggregator;

            // The field already defaults to false, so this raises PropertyChanged but never the
            // completion event.
            IsInProgress = false;

            // Subscribing before the initial read means a publish that arrives in between sets
            // subscribedToScanDeviceProgress and makes the read a no-op.
            SetupScanDeviceProgress();                 
            GetInitialScanDeviceProgress();            
        }

        private void GetInitialScanDeviceProgress()
        {
            if (subscribedToScanDeviceProgress)
            {
                return;
            }

            StringBuilder logString = new StringBuilder();

            logString.AppendLine($"[ScanDeviceProgress] Reading initial ScanDeviceProgress with ScannableView: {scannableView}");

            var progressResult = scannableView.GetScanDeviceProgress();

            switch (progressResult.Status.IsSuccessful)
            {
                case true:
                    var progress = progressResult.Data;

                    logString.AppendLine($"[ScanDeviceProgress] Initial reading of ScanDeviceProgress successful, " +
                        $"IsInProgress: {progress.IsInProgress}, " +
                        $"ScannedParametersCount: {progress.ScannedParametersCount}, " +
                        $"ScannableParametersCount: {progress.ScannableParametersCount}");

                    logger.Log(new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Information));

                    // The counts are assigned before IsInProgress because that setter may publish
                    // ScanDeviceCompletedEvent, and handlers then already see the final counts.
                    ScannedParametersCount = progress.ScannedParametersCount;
                    ScannableParametersCount = progress.ScannableParametersCount;
                    IsInProgress = progress.IsInProgress;
                    break;

                case false:
                default:
                    // On failure the properties keep their values, which right after construction
                    // are zero, zero and false, until a Publish arrives.
                    logString.AppendLine("Failed to get initial ScanDeviceProgress.");
                    var failedLogEntry = new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Warning);
                    failedLogEntry.ExtendedProperties.Add("Status", progressResult.Status);
                    logger.Log(failedLogEntry);
                    break;
            }
        }

        private void SetupScanDeviceProgress()
        {
            StringBuilder logString = new StringBuilder();

            logString.AppendLine($"[ScanDeviceProgress] Subscribing to ScanDeviceProgress with ScannableView: {scannableView}");

            // The view model registers itself as the receiver; the second argument is passed as
            // null.
            var subResult = scannableView.SubscribeToScanDeviceProgress(this, null);

            switch (subResult.Status.IsSuccessful)
            {
                case true:
                    subscriptionId = subResult.Data;

                    logString.AppendLine("Subscription successful, SubId: " + subscriptionId.SubId + ".");
                    logger.Log(new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Information));
                    // The tag list identifies this class as the owner of the subscription for
                    // whoever tracks SubscribeEvent.
                    TrackedSubscriptionItem trackedSubscriptionItem = new TrackedSubscriptionItem(subscriptionId, new List<string> { "Class:ScanDeviceProgressViewModel" });
                    eventAggregator.GetEvent<SubscribeEvent>().Publish(trackedSubscriptionItem);
                    break;

                case false:
                default:
                    logString.AppendLine("Subscription failed.");
                    var failedLogEntry = new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Error);
                    failedLogEntry.ExtendedProperties.Add("Status", subResult.Status);
                    failedLogEntry.ExtendedProperties.Add("View", scannableView);
                    logger.Log(failedLogEntry);
                    break;
            }
        }

        private Task StartScanDeviceProgressUnsubAsync()
        {
            // Runs the unsubscribe on the thread pool; the returned task is not awaited by
            // Dispose, so failures only appear in the log.
            return Task.Run(() => UnSetupScanDeviceProgress());
        }

        public void Publish(PublishScanDeviceProgressResult publishScanDeviceProgressResult)
        {
            switch (publishScanDeviceProgressResult.Status.IsSuccessful)
            {
                case true:
                    // Set before the values are applied, so a later initial read is skipped.
                    subscribedToScanDeviceProgress = true;

                    var progress = publishScanDeviceProgressResult.ScanDeviceProgressResult.Data;

                    var logEntry = new DeviceScreenLogEntry($"[ScanDeviceProgress] Publish received, " +
                        $"IsInProgress: {progress.IsInProgress}, " +
                        $"ScannedParametersCount: {progress.ScannedParametersCount}, " +
                        $"ScannableParametersCount: {progress.ScannableParametersCount}", TraceEventType.Information);
                    logger.Log(logEntry);

                    // Same ordering as the initial read: counts first so completion handlers see
                    // them. For example, a publish of 40 scanned, 40 scannable and not in progress
                    // after an earlier in-progress one sets both counts to 40 and then raises
                    // completion.
                    ScannedParametersCount = progress.ScannedParametersCount;
                    ScannableParametersCount = progress.ScannableParametersCount;
                    IsInProgress = progress.IsInProgress;
                    break;
                case false:
                default:
                    // An unsuccessful publish leaves every property and the subscribed flag
                    // unchanged.
                    var unsuccessfulLogEntry = new DeviceScreenLogEntry("[ScanDeviceProgress] Publish was unsuccessful.", TraceEventType.Warning);
                    unsuccessfulLogEntry.ExtendedProperties.Add("Status", publishScanDeviceProgressResult.Status);
                    logger.Log(unsuccessfulLogEntry);
                    break;
            }
        }

        public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
        {
            var logEntry = new DeviceScreenLogEntry($"[ScanDeviceProgress] Notified with SubscriptionGone. SubId: {subGoneResult.SubscriptionId.SubId}.", TraceEventType.Warning);
            logEntry.ExtendedProperties.Add("Status", subGoneResult.Status);
            logger.Log(logEntry);

            // Announces the stored subscriptionId rather than the id carried by subGoneResult.
            eventAggregator.GetEvent<UnsubscribeEvent>().Publish(subscriptionId);
            // If a scan was running, this true to false change also raises
            // ScanDeviceCompletedEvent.
            IsInProgress = false;
        }

        public virtual void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Repeated Dispose calls return here, so the unsubscribe is started at most once.
            if (isDisposed)
            {
                return;
            }

            // With isDisposing false nothing is released; the instance is only marked as disposed.
            if (isDisposing)
            {
                if (subscriptionId != null)
                {
                    // Fire and forget: Dispose returns before the view has been unsubscribed.
                    StartScanDeviceProgressUnsubAsync();
                }
            }

            isDisposed = true;
        }

        private void UnSetupScanDeviceProgress()
        {
            StringBuilder logString = new StringBuilder();

            logString.AppendLine($"[ScanDeviceProgress] UnSubscribing to ScanDeviceProgress with ScannableView: {scannableView}");

            // Runs on the background task started by Dispose, not on the caller's thread.
            var unsubResult = scannableView.UnsubscribeToScanDeviceProgress(subscriptionId);

            switch (unsubResult.Status.IsSuccessful)
            {
                case true:                  
                    logString.AppendLine("UnSubscription successful, SubId: " + subscriptionId.SubId + ".");
                    logger.Log(new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Information));
                    // UnsubscribeEvent is published only on success; a failed unsubscribe is only
                    // logged, with the status and view.
                    eventAggregator.GetEvent<UnsubscribeEvent>().Publish(subscriptionId);
                    break;

                case false:
                default:
                    logString.AppendLine("Unsubscribe to ScannableView failed.");
                    var failedLogEntry = new DeviceScreenLogEntry(logString.ToString(), TraceEventType.Error);
                    failedLogEntry.ExtendedProperties.Add("Status", unsubResult.Status);
                    failedLogEntry.ExtendedProperties.Add("View", scannableView);
                    logger.Log(failedLogEntry);
                    break;
            }
        }
    }
}

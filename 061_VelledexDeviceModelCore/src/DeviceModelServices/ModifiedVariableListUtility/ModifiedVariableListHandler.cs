/*
 * Subscribes a device view to its modified-variable list and handles what the view then sends
 * back. InitiateSubscriptionAsync has to run first, because it stores the subscription status and
 * id that UnsubscribeAsync, PublishHelper and NotifySubscriptionGone read later. Each published
 * result goes to PublishHelper on a thread-pool task. PublishHelper drops item-directory entries,
 * passes the rest and the timestamp to the shared subscription-information object, logs the
 * outcome and reports the resulting edit-in-progress state to the callback. Subscribe and
 * unsubscribe events go out through the event aggregator, and Dispose starts an unsubscribe
 * without waiting for it.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
namespace Velledex.DeviceModel.Core.DeviceModelServices.ModifiedVariableListUtility
{
	public class ModifiedVariableListHandler : IModifiedVariableListHandler, IDisposable, ISubscribable, IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>
	{
		/// <summary>
		/// Serializes the callback's Notify calls, since several PublishHelper tasks can be running
		/// at the same time.
		/// </summary>
		private readonly object interlock = new object();
		private readonly ILogger logger;
		private readonly IView deviceView;
		private readonly IEventAggregator eventAggregator;
		private readonly IEditInProgressNotificationCallback editInProgressNotificationCallback;
		/// <summary>
		/// The only shared state: status, id, modified list and any subscription-gone result. It is
		/// created here, not injected, and the constructor binds it to the device view.
		/// </summary>
		private readonly IDeviceSubscriptionInformation deviceSubscriptionInformation = new DeviceSubscriptionInformation();

		/// <summary>
		/// Makes Dispose start the unsubscribe no more than once.
		/// </summary>
		private bool isDisposed;

		public ModifiedVariableListHandler(IView deviceView, 
										   IEditInProgressNotificationCallback editInProgressNotificationCallback,
										   ILogger logger,
										   IEventAggregator eventAggregator)
		{
			if (deviceView == null) throw new ArgumentNullException(nameof(deviceView));
			if (editInProgressNotificationCallback == null) throw new ArgumentNullException(nameof(editInProgressNotificationCallback));
			if (logger == null) throw new ArgumentNullException(nameof(logger));

			this.eventAggregator = eventAggregator;
			this.logger = logger;
			this.deviceView = deviceView;
			this.editInProgressNotificationCallback = editInProgressNotificationCallback;
			this.deviceSubscriptionInformation.DeviceView = deviceView;
		}

		/// <summary>
		/// Contains no await, so it runs synchronously. Returns null if the view returns no result
		/// or the call throws. Otherwise it returns the view's status, or a Critical, unsuccessful
		/// status when that status is null.
		/// </summary>
		public async Task<Status> InitiateSubscriptionAsync()
		{
			Status returnStatus = null;

			try
			{
				// Passes this handler, which implements the publishing interface, so its Publish
				// and NotifySubscriptionGone methods receive the updates.
				SingleResult<SubscriptionId> deviceModifiedParameterResult =
					this.deviceView.SubscribeToModifiedVariableList(this, null);

				if (deviceModifiedParameterResult != null)
				{
					string message;

					if (deviceModifiedParameterResult.Status != null && deviceModifiedParameterResult.Status.IsSuccessful)
					{
						message = "Successfully subscribed to the ModifiedVariableList attribute";

						// The tracked item pairs the new subscription id with three tags: the list
						// name, the browse name and the browse path.
						TrackedSubscriptionItem trackedSubscription = new TrackedSubscriptionItem(
							deviceModifiedParameterResult.Data,
							new List<string>() { "ModifiedVariableList" , "BrowseName:" + this.deviceView.BrowseName, "BrowsePath:"+ this.deviceView.BrowsePath });

						// Publish the Subscription Tracked Subscription Event
						this.eventAggregator.GetEvent<SubscribeEvent>().Publish(trackedSubscription);
					}
					else
					{
						message = "Fail to subscribe to the ModifiedVariableList";
					}

					this.logger.Log(new LogEntry(message, new List<string>() { this.deviceView.BrowsePath, "Subscription" }, TraceEventType.Information));

					SubscriptionId deviceSubscriptionId = deviceModifiedParameterResult.Data;

					if (deviceModifiedParameterResult.Status != null)
						returnStatus = deviceModifiedParameterResult.Status;
					else
						returnStatus = new Status(null, StatusType.Critical, false);

					// Set the Device Subscription Status on the Device Subscription Information Object
					this.SetDeviceSubscriptionStatus(returnStatus, deviceSubscriptionId);
				}
			}
			catch (Exception exception)
			{
				// Logged at Information level; the method then returns null and the stored status
				// is left unchanged.
				LogEntry logObject = new LogEntry("Error subscribing to the ModifiedVariableList", new List<string>() { this.deviceView.BrowsePath, "Subscription" }, TraceEventType.Information);
				logObject.ExtendedProperties.Add("Exception", exception);
				this.logger.Log(logObject);
			}

			return returnStatus;
		}

		/// <summary>
		/// The view's Unsubscribe is called only when a stored status exists, an id exists and the
		/// status is successful. UnsubscribeEvent is published only when that call also succeeds.
		/// </summary>
		public async Task<Status> UnsubscribeAsync()
		{
			StringBuilder messageBuilder = new StringBuilder();
			TraceEventType debugOrError = TraceEventType.Information;

			messageBuilder.Append("Unsubscribing to modified variable list.");
			LogEntry logEntry = new LogEntry(messageBuilder, null, debugOrError);
			Status unsubscribeStatus = null;

			try
			{
				SingleResult<string> deviceUnsubscribeResult = null;

				if (null != deviceSubscriptionInformation && deviceSubscriptionInformation.DeviceSubscriptionStatus != null)
				{
					if (deviceSubscriptionInformation.DeviceSubscriptionId != null)
					{
						if (deviceSubscriptionInformation.DeviceSubscriptionStatus.IsSuccessful)
						{
							// Runs deviceUnsubscribeTask on a factory task and awaits it, so the
							// view call happens off the caller's thread.
							deviceUnsubscribeResult = await Task.Factory.StartNew(deviceUnsubscribeTask);

							logEntry?.ExtendedProperties?.Add("UnsubscribeResult Status:", deviceUnsubscribeResult.Status);

							if (deviceUnsubscribeResult.Status.IsSuccessful)
							{
								// Publish the Un-subscription event
								this.eventAggregator.GetEvent<UnsubscribeEvent>().Publish(this.deviceSubscriptionInformation.DeviceSubscriptionId);
							}
						}
						else
						{
							// If the subscription never succeeded, only the stored status is
							// logged and no unsubscribe is tried.
							logEntry?.ExtendedProperties?.Add("\n\tDeviceSubscriptionStatus:", this.deviceSubscriptionInformation.DeviceSubscriptionStatus);
						}
					}
				}
				this.logger.Log(logEntry);
				// The success flag mirrors the stored subscription status, not the unsubscribe
				// result. A successful subscription whose unsubscribe call returns failure still
				// yields true here.
				unsubscribeStatus = new Status(null, StatusType.Information, this.deviceSubscriptionInformation?.DeviceSubscriptionStatus?.IsSuccessful ?? false);
			}
			catch (Exception exception)
			{
				//// unsubscription fails, log error and return
				debugOrError = TraceEventType.Error;
				// A fresh entry replaces the earlier one, so any UnsubscribeResult property added
				// before the exception is not logged.
				logEntry = new LogEntry(messageBuilder, null, debugOrError);
				logEntry?.ExtendedProperties?.Add("Exception", exception);
				this.logger.Log(logEntry);
				unsubscribeStatus = new Status(null, StatusType.Information, false);
			}

			return unsubscribeStatus;
		}

		/// <summary>
		/// Blocks the caller on .Result of a LongRunning task. A fault arrives wrapped in an
		/// AggregateException, is logged and turns into false.
		/// </summary>
		public bool AnyCriticalOrLoopWarning()
		{
			bool hasCriticalOrLoopWarning = false;
			try
			{
				hasCriticalOrLoopWarning = Task.Factory.StartNew(AnyCriticalOrLoopWarningHelper, TaskCreationOptions.LongRunning).Result;
			}
			catch (Exception exception)
			{
				LogEntry logObject = new LogEntry("Error Analyzing Crititical and Loop Warning Variables", new List<string>() { this.deviceView.BrowsePath, "AnyCriticalOrLoopWarning" }, TraceEventType.Information);
				logObject.ExtendedProperties.Add("Exception", exception);
				this.logger.Log(logObject);
			}
			return hasCriticalOrLoopWarning;
		}

		/// <summary>
		/// Null until InitiateSubscriptionAsync gets a non-null result from the view.
		/// </summary>
		public Status SubscriptionStatus
		{
			get
			{
				return this.deviceSubscriptionInformation.DeviceSubscriptionStatus;
			}
		}

		/// <summary>
		/// Returns at once without awaiting. Because each result is handled on its own task, two
		/// publishes can overlap and finish in either order.
		/// </summary>
		public void Publish(PublishModifiedVariableListResult publishResult)
		{
			Task.Run(()=> PublishHelper(publishResult)).ConfigureAwait(continueOnCapturedContext: false);
		}

		private async Task PublishHelper(PublishModifiedVariableListResult publishResult)
		{
			try
			{
				// A null result is logged as an error and dropped without touching the stored
				// state or the callback.
				if (publishResult == null)
				{
					string message = "Null published parameter result";
					List<string> messageContext = new List<string>() { this.deviceView.BrowsePath, "Publish" };
					messageContext.Add(this.deviceSubscriptionInformation?.DeviceSubscriptionId.ToString());
					LogEntry logObject = new LogEntry(message, messageContext, TraceEventType.Error);
					this.logger.Log(logObject);
					return;
				}

				bool isSub = false; 
				// Edit state captured before the update, only so the log can compare it with the
				// state afterward.
				bool isPreviouslyInEditInProgress = deviceSubscriptionInformation.IsEditInProgress();
				if (deviceSubscriptionInformation.DeviceSubscriptionStatus != null)
					isSub = deviceSubscriptionInformation.DeviceSubscriptionStatus.IsSuccessful;
				List<SingleResult<IParameter>> publishedParameters = await GetIParameterValuesAsync(publishResult.ParameterResultList);
				StringBuilder logMessageBuilder = new StringBuilder();

				// Count fields use null-conditional access and print blank when missing. The local
				// count logged next is the number of item directories dropped: with 5 items, 2 of
				// them directories, 3 are kept and 2 is logged.
				logMessageBuilder.Append("Published Modified Parameter List Information"
										+ $"\n\tTimestamp: {publishResult?.Timestamp:MM/dd/yyyy HH:mm:ss.fffff}"
										+ $"\n\tdeviceSubscriptionInfo.Status.IsSuccessful: {isSub}"
										+ $"\n\tisPreviouslyInEditInProgress: {isPreviouslyInEditInProgress}"
										+ $"\n\tPublishedSubscriptionId: {publishResult?.SubscriptionId}"
										+ $"\n\tParameterResultList.ItemsList.Count: {publishResult?.ParameterResultList?.ItemsList?.Count}");

				// Attempt to set Global Edit in Progress state while parameters are still located in the Modified Variable List
				logMessageBuilder.Append("\n\tIsModifiedList-LocalParemeterCount: " + $"{publishResult?.ParameterResultList?.ItemsList?.Count - publishedParameters.Count}");
				// Receives the filtered list with the publish timestamp. Its boolean result is
				// only logged and does not change control flow.
				bool isModifiedListProcessed = deviceSubscriptionInformation.TrySetDeviceModifiedParameterList(publishResult.Timestamp, publishedParameters);
				logMessageBuilder.Append($"\n\tIsModifiedListProcessed: {isModifiedListProcessed}");

				// The edit state read after the update is what the callback receives.
				bool isEditInProgress = deviceSubscriptionInformation.IsEditInProgress();
				logMessageBuilder.Append($"\n\tisEditInProgress: {isEditInProgress}");

				TraceEventType logEventType = TraceEventType.Information;

				LogEntry logEntry = new LogEntry(logMessageBuilder.ToString(),
					new List<string> { this.deviceView.BrowsePath, "Publish", publishResult?.SubscriptionId?.ToString() },
					logEventType);

				// The publish status is attached only when it is present.
				if (publishResult.Status != null)
				{
					 logEntry.ExtendedProperties.Add("PublishStatus", publishResult.Status);
				}

				this.logger.Log(logEntry);

				// Notify the editInProgressNotificationCallback
				lock (interlock)
				{
					// Notify is called on every processed publish, even when the edit state has
					// not changed, and the lock keeps concurrent tasks from calling it at the same
					// time.
					editInProgressNotificationCallback.Notify(isEditInProgress);
				}
			}
			catch (Exception exception)
			{
				// On any exception, including a null ItemsList in the filter step, the result is
				// logged and the callback is not notified.
				LogEntry logEntry = new LogEntry("Error encountered while processing published ModifiedVariableList."
					, new List<string>() { this.deviceView.BrowsePath, "Publish" }, TraceEventType.Error);
				logEntry?.ExtendedProperties?.Add("Error", exception);
				logger.Log(logEntry);
			}
		}

		/// <summary>
		/// Runs synchronously and wraps its list in a completed task. Entries with null Data or no
		/// Class attribute are kept; only entries whose Class flags include ItemDirectory are
		/// removed. A null ItemsList throws, and PublishHelper catches it.
		/// </summary>
		private Task<List<SingleResult<IParameter>>> GetIParameterValuesAsync(ResultList<IParameter> parameterResultList)
		{
			List<SingleResult<IParameter>> validPublishedParameters = new List<SingleResult<IParameter>>();

			foreach (var publishedParameter in parameterResultList.ItemsList)
			{
				var deviceParameterData = publishedParameter.Data;

				SingleResult<AttributeValue> publishedParameterClassAttributeResult = null;
				var isItemDirectoryClass = false;

				if (deviceParameterData != null)
				{
					publishedParameterClassAttributeResult = deviceParameterData.GetAttribute("Class");
				}

				if (publishedParameterClassAttributeResult?.Data?.Value != null)
				{
					// Class is treated as a flags value. Any combination that includes the
					// ItemDirectory bit makes the AND non-zero, so the entry is skipped.
					isItemDirectoryClass = ((long)(ClassEnum)publishedParameterClassAttributeResult.Data.Value & (long)ClassEnum.ItemDirectory) != 0;
				}

				// Skip all Item Directories
				if (isItemDirectoryClass)
					continue;

				// Add IParameter
				validPublishedParameters.Add(publishedParameter);
			}

			return Task.FromResult(validPublishedParameters);
		}

		/// <summary>
		/// Records the gone result and logs it as an error, then publishes UnsubscribeEvent with
		/// the stored id. The stored status is left as is, so a later UnsubscribeAsync still tries
		/// the view call if that status was successful.
		/// </summary>
		public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
		{
			this.deviceSubscriptionInformation.DeviceNotifySubscriptionGoneResult = subGoneResult;
			LogEntry logEntry = null;

			string subscriptionGoneMessage = string.Format("Subscription gone on ModifiedVariableList!\n\tSubscriptionId: {0}", subGoneResult?.SubscriptionId);
			var messageContext = new List<string>() { this.deviceView.BrowsePath, "NotifySubscriptionGone" };
			messageContext.Add(subGoneResult?.SubscriptionId?.ToString());
			logEntry = new LogEntry(subscriptionGoneMessage, messageContext, TraceEventType.Error);

			if (null != logEntry)
				logEntry.ExtendedProperties?.Add("Status", subGoneResult?.Status);

			this.logger.Log(logEntry);

			// Publish the Un-subscription event
			this.eventAggregator.GetEvent<UnsubscribeEvent>().Publish(this.deviceSubscriptionInformation.DeviceSubscriptionId);
		}

		/// <summary>
		/// Scans the stored modified list and returns true on the first entry whose IsCritical or
		/// IsLoopWarningVariable attribute value is true. Both values are cast directly to bool;
		/// missing attributes or a null entry count as false, and a null list gives false.
		/// </summary>
		private bool AnyCriticalOrLoopWarningHelper()
		{
			bool isCriticalOrLoopWarningVariable = false;
			if (deviceSubscriptionInformation?.DeviceModifiedParameterList != null)
			{
				foreach (var deviceModifiedParameter in deviceSubscriptionInformation.DeviceModifiedParameterList)
				{
					SingleResult<AttributeValue> deviceModifiedParameterIsCriticalAttribute = null;
					bool isCritical = false;
					bool isLoopWarningVariable = false;
					IBaseNode deviceModifiedParameterData = deviceModifiedParameter?.Data;
					if (deviceModifiedParameterData != null)
					{
						if (deviceModifiedParameterData != null)
							deviceModifiedParameterIsCriticalAttribute = deviceModifiedParameterData.GetAttribute("IsCritical");
					}
					if (deviceModifiedParameterIsCriticalAttribute?.Data != null)
					{
						isCritical = (bool)deviceModifiedParameterIsCriticalAttribute.Data.Value;
					}
					SingleResult<AttributeValue> deviceLoopWarningVariableAttribute = null;
					if (deviceModifiedParameterData != null)
					{
						deviceLoopWarningVariableAttribute = deviceModifiedParameterData.GetAttribute("IsLoopWarningVariable");
					}
					if (deviceLoopWarningVariableAttribute?.Data != null)
					{
						isLoopWarningVariable = (bool)deviceLoopWarningVariableAttribute.Data.Value;
					}

					if (isCritical || isLoopWarningVariable)
					{
						isCriticalOrLoopWarningVariable = true;
						break;
					}
				}
			}
			return isCriticalOrLoopWarningVariable;
		}

		/// <summary>
		/// Clearing the gone result keeps a fresh subscription from carrying an earlier
		/// subscription-gone notice.
		/// </summary>
		private void SetDeviceSubscriptionStatus(Status deviceSubscriptionStatus,
												 SubscriptionId deviceSubscriptionId)
		{
			this.deviceSubscriptionInformation.DeviceSubscriptionStatus = deviceSubscriptionStatus;
			this.deviceSubscriptionInformation.DeviceSubscriptionId = deviceSubscriptionId;
			this.deviceSubscriptionInformation.DeviceNotifySubscriptionGoneResult = null;
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Sets isDisposed right away while UnsubscribeAsync runs in the background, so Dispose
		/// returns before the unsubscribe finishes.
		/// </summary>
		private void Dispose(bool isDisposing)
		{
			if (!isDisposed)
			{
				if (isDisposing)
					Task.Run(() => this.UnsubscribeAsync()).ConfigureAwait(continueOnCapturedContext: false);

				isDisposed = true;
			}
		}

		/// <summary>
		/// Delegates to the subscription information, whose state PublishHelper updates on each
		/// processed publish.
		/// </summary>
		public bool IsEditInProgress()
		{
			return deviceSubscriptionInformation.IsEditInProgress();
		}

		/// <summary>
		/// Exposes the subscription information's modified list, the same list
		/// AnyCriticalOrLoopWarningHelper scans.
		/// </summary>
		public List<SingleResult<IParameter>> GetModifiedParameterList()
		{
			return this.deviceSubscriptionInformation.DeviceModifiedParameterList;
		}

		/// <summary>
		/// Uses the stored id. UnsubscribeAsync calls this only after checking that the id is not
		/// null.
		/// </summary>
		private SingleResult<string> deviceUnsubscribeTask()
		{
			return this.deviceView.Unsubscribe(this.deviceSubscriptionInformation.DeviceSubscriptionId);
		}
	}
}

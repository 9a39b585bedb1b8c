using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;


namespace Velledex.DeviceScreens.Common.HostServices
{
	public class CriticalParamatersHostServices : BaseViewModel, ICriticalParametersHostServices, IActionNotificationService, IIsMarkedForTransferParameterHostCallback
	{
		public CriticalParamatersHostServices(ILogger logger, IDeviceMessenger messenger,
		IRendererBootstrapper uidRendererBootstrapper, IContent parentContent) : base(logger)
		{
			_messenger = messenger;
			_rendererBootstrapper = uidRendererBootstrapper;
			_parentContent = parentContent;
		}

		/// <summary>
		/// Tells host to invoke actions for a given uid and specifier. (Especially for robot actions and uid actions which are designed to run on ccs client.)
		/// Actions bypass uid and presentation model so host can/should(?) attach to a uid as needed to run them.
		/// </summary>
		public IAsyncResult BeginInvokeActions(ClientInvokeActionSpecifier clientInvokeActionSpecifier, AsyncCallback callback, object state)
		{
			if (clientInvokeActionSpecifier == null) throw new ArgumentNullException("clientInvokeActionSpecifier");

			if (callback == null) throw new ArgumentNullException("callback");
			try
			{
				AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
				
				UidActionMessage message = new UidActionMessage
						{
								RendererBootstrapper = _rendererBootstrapper,
								ClientInvokeActionSpecifier = clientInvokeActionSpecifier,
								AsyncResult = asyncResult,
								SubWindowContent = this._parentContent,
								RendererBehavior = clientInvokeActionSpecifier.RendererBehavior
						};
						// The worker only posts a message to the host window; the async result is
						// not completed here, so the caller's callback fires only when the host
						// side completes it. The empty completion handler means worker failures
						// are handled inside TriggerUserActions, which logs them and completes the result.
						QueueWork(null, (w) =>
						{
							Task result = this.TriggerUserActions(submittedClientSpecifier: clientInvokeActionSpecifier, message: message);
						}, (a) =>
						{
						});
						return asyncResult;
			}
			catch (Exception e)
			{
				Logger.Log(new RendererLogEntry.CriticalParametersLogEntry($"{GetType().Name}:BeginInvokeActions, Error encountered while executing method - {e.Message}", TraceEventType.Error));
				var ar = new AsyncResult<Status>(callback, state);
				ar.SetAsCompleted(new Status(null, StatusType.Error, false), null, true);
				return ar;
			}
		}

		private Task TriggerUserActions(ClientInvokeActionSpecifier submittedClientSpecifier, UidActionMessage message)
		{
			try
			{
				// User specifiers open an interactive action view; every other specifier,
				// including subtypes not listed here, goes to a discreet action view.
				if (submittedClientSpecifier is UserInvokeActionSpecifier)
				{
					_messenger.Send(MessengerName.DeviceScreenHost, MessageType.OpenUserAction, message);
				}
				else
				{
					_messenger.Send(MessengerName.DeviceScreenHost, MessageType.CreateDiscreetActionView, message);
				}
			}
			catch(Exception e)
			{
				// Send errors are logged and the async result is completed with an Error status so
				// the callback fires and EndInvokeActions does not wait on it.
				Logger.Log(new RendererLogEntry.CriticalParametersLogEntry($"{GetType().Name}:TriggerUserActions, Error encountered while executing method - {e.Message}", TraceEventType.Error));
				message.AsyncResult?.SetAsCompleted(new Status(null, StatusType.Error, false), null, false);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Called when end user selects finishes invoke actions.
		/// </summary>
		public Status EndInvokeActions(IAsyncResult asyncResult)
		{
			Status status = default(Status);
			try
			{
				// Only results created by BeginInvokeActions are accepted; anything else becomes
				// an Error status rather than an exception.
				var ar = asyncResult as AsyncResult<Status>;
				if (ar is null) throw new InvalidDataException(nameof(asyncResult));

				// Blocks until the host completes the result, and rethrows any exception it was
				// completed with, which the catch turns into an Error status.
				status = ar.EndInvoke();
			}
			catch(Exception e)
			{
				Logger.Log(new RendererLogEntry.CriticalParametersLogEntry($"{GetType().Name}:EndInvokeActions, Error encountered while executing method - {e.Message}", TraceEventType.Error));
				status = new Status(null, StatusType.Error, false);
			}

			return status;
		}

		/// <summary>
		/// Marking and unmarking are acknowledged without any action, so both return a completed
		/// task.
		/// </summary>
		public Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter)
		{
			return Task.CompletedTask;
		}

		public Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter)
		{
			return Task.CompletedTask;
		}
		private readonly IDeviceMessenger _messenger;

		private readonly IRendererBootstrapper _rendererBootstrapper;

		private readonly IContent _parentContent;
	}
}

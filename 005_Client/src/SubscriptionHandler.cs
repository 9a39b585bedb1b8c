/*
 * Relays a subscription between a host and a subscribe call. Subscribe wraps the host's publishing
 * interface and state in a PublishingHost<T> and passes that package as the state of the
 * underlying subscribe, with this handler's own publishing interface as the target. When Publish
 * or NotifySubscriptionGone is later called with a result whose PublishState is that package, the
 * handler unpacks it and builds a host result carrying the host's own state and the subscription
 * id. It then maps the status and forwards the result to the host interface. Every failure is
 * logged with the browse path; Publish rethrows, while NotifySubscriptionGone swallows.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Data;

/// <summary>
/// Relays subscriptions, publishes and subscription gone notifications between a base node and the host.
/// </summary>
public class SubscriptionHandler
{
	/// <summary>
	/// Publishing interface given to the subscribe call as the target, shared by every subscription
	/// this handler makes.
	/// </summary>
	private readonly IPublishing<PublishResult, SubscriptionGoneResult> _client;
	private readonly ILogger _logger;
	/// <summary>
	/// Used only as the BrowsePath entry in log data.
	/// </summary>
	private readonly String _browseName;
	/// <summary>
	/// Subscribe call taking the interface name to monitor, the publishing target and an opaque
	/// state object, and returning the subscription id result.
	/// </summary>
	private readonly Func<String, IPublishing<PublishResult, SubscriptionGoneResult>, Object, SingleResult<SubscriptionId>> _subscribe;

	public SubscriptionHandler(BaseNode baseNode, IPublishing<PublishResult, SubscriptionGoneResult> publishingInterface, ILogger logger)
	{
		if (baseNode == null)
			throw new ArgumentNullException("baseNode", "baseNode cannot be null.");

		if (logger == null)
			throw new ArgumentNullException("logger", "logger cannot be null.");

		if (publishingInterface == null)
			throw new ArgumentNullException("publishingInterface", "publishingInterface cannot be null.");

		_logger = logger;
		_client = publishingInterface;
		// An empty browse path is rejected as well as a null one.
		if (String.IsNullOrEmpty(baseNode.BrowsePath))
			throw new ArgumentNullException("BaseNode.BrowsePath", "BrowsePath is null or empty");

		_browseName = baseNode.BrowsePath;
		// The method group conversion binds the delegate to this particular base node, so every
		// subscription goes through it.
		_subscribe = baseNode.Subscribe;
	}

	/// <summary>
	/// This constructor takes the base subscribe call directly instead of a base node.
	/// </summary>
	public SubscriptionHandler(Func<String, IPublishing<PublishResult, SubscriptionGoneResult>, Object, SingleResult<SubscriptionId>> baseSubscribeMethod, IPublishing<PublishResult, SubscriptionGoneResult> publishingInterface, ILogger logger)
	{
		if (baseSubscribeMethod == null)
			throw new ArgumentNullException("baseSubscribeMethod", "baseSubscribeMethod cannot be null.");

		if (logger == null)
			throw new ArgumentNullException("logger", "logger cannot be null.");

		if (publishingInterface == null)
			throw new ArgumentNullException("publishingInterface", "publishingInterface cannot be null.");

		_logger = logger;
		_client = publishingInterface;
		// With no base node, a fixed placeholder fills the BrowsePath log entry.
		_browseName = "No Browse Path";
		_subscribe = baseSubscribeMethod;
	}

	/// <summary>
	/// Subscribes the host to changes of the monitored interface.
	/// </summary>
	/// <param name="interfaceToMonitor">The interface whose changes are monitored.</param>
	/// <param name="publishingInterface">The host interface that receives the publishes.</param>
	/// <param name="publishState">State handed back to the host with each publish.</param>
	/// <returns>The result holding the id of the subscription created.</returns>
	public SingleResult<SubscriptionId> Subscribe<T>(String interfaceToMonitor, IPublishing<T, SubscribeToModelGoneResult> publishingInterface , Object publishState) where T : PublishModelResult
	{
		// This package is the state that Publish and NotifySubscriptionGone see later. The T
		// chosen here must match the T used there, because they cast back with as
		// PublishingHost<T> and a different T gives null.
		PublishingHost<T> subscriptionPackage = new PublishingHost<T>(publishingInterface, publishState);

		// The underlying subscribe sees only _client and the package; the host interface stays
		// inside the package.
		return _subscribe(interfaceToMonitor, _client, subscriptionPackage);
	}

	/// <summary>
	/// Notify the Client Sub System that a subscription is gone
	/// </summary>
	public void NotifySubscriptionGone<T>(SubscriptionGoneResult subscriptionGoneResult) where T : PublishModelResult
	{
		IPublishing<T, SubscribeToModelGoneResult> hostPublishingInterface;
		// Created up front so every log entry below can include it, even before its id and state
		// are filled.
		SubscribeToModelGoneResult hostSubscriptionGoneResult = new SubscribeToModelGoneResult();

		try
		{
			PublishingHost<T> subscriptionPackage = subscriptionGoneResult.PublishState as PublishingHost<T>;

			// Unlike Publish, a state of the wrong type or a wrong T is logged and the
			// notification dropped without throwing.
			if (subscriptionPackage == null)
			{
				// The logged result is still empty here, since nothing has been copied into it
				// yet.
				LogEntry logEntry = new LogEntry("Unable to interpret the PublishState as a SubscriptionPackage in NotifySubscriptionGone", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }}, System.Diagnostics.TraceEventType.Error);
				_logger.Log(logEntry);
				return;
			}
			else
			{
				hostPublishingInterface = subscriptionPackage.GetPublishing();

				// The host gets back the state it passed to Subscribe, not the package.
				hostSubscriptionGoneResult.PublishState = subscriptionPackage.GetContext();
				hostSubscriptionGoneResult.SubscriptionId = subscriptionGoneResult.SubscriptionId;
			}
		}
	    catch (StatusException se )
	    {
			// Every catch in this block returns, which is why hostPublishingInterface is certain
			// to be assigned when it is used below.
			LogEntry logEntry = new LogEntry("Status Exception caught, Unable to interpret the PublishState as a SubscriptionPackage", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", se } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			return;
		}
		catch (Exception ex)
		{
			LogEntry logEntry = new LogEntry("Exception caught, Unable to interpret the PublishState as a SubscriptionPackage", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", ex } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			return;
		}

		// Pass the status of the gone subscription on to the host
		try
		{
			// A successful status is passed through as is, and a failed one becomes PublishFailed
			// wrapping the original. A null Status throws NullReferenceException, which ends in
			// PublishFailed with no inner status.
			if (subscriptionGoneResult.Status.IsSuccessful)
				hostSubscriptionGoneResult.Status = subscriptionGoneResult.Status;
			else
				hostSubscriptionGoneResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, subscriptionGoneResult.Status, false);
		}
		catch (StatusException se )
		{
			LogEntry logEntry = new LogEntry("Status Exception caught while interpreting a NotifySubscriptoinGone publish status.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", se } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			// The StatusException's own status becomes the inner status, in place of the one from
			// the notification.
			hostSubscriptionGoneResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, se.Status, false);
		}
		catch (Exception ex)
		{
			LogEntry logEntry = new LogEntry("Exception caught while interpreting a NotifySubscriptoinGone publish status.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", ex } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			hostSubscriptionGoneResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, false);
		}

		// Notify the Client Host App (or Unit Test) that the subscription is gone
		try 
		{ 
			// Failures by the host here are logged and not rethrown, so the caller of
			// NotifySubscriptionGone never sees them.
			hostPublishingInterface.NotifySubscriptionGone(hostSubscriptionGoneResult);
		}
		catch (StatusException se )
		{
			LogEntry logEntry = new LogEntry("The host threw a status exception while trying to send a NotifySubscriptionGone.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "StatusException", se } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			LogEntry logEntry = new LogEntry("The host threw an exception while trying to send a NotifySubscriptionGone.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "HostSubscriptionGoneResult", hostSubscriptionGoneResult }, { "exception", ex } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
		}

		return;
	}

	/// <summary>
	/// Publish changes to the host app.
	/// </summary>
	public void Publish<T>(PublishResult subscriptionUpdate, Func<Object, T> PublishMethod) where T : PublishModelResult, new()
	{
		// Stays default until a branch below assigns it; every path that reaches the send assigns
		// a non-null T.
		T hostPublishResult = default(T);

		IPublishing<T, SubscribeToModelGoneResult> hostPublishingInterface;
		Object hostPublishState = null;
		SubscriptionId hostSubscriptionId = null;

		// verify the PublishResult is valid
		try
		{
			PublishingHost<T> subscriptionPackage = subscriptionUpdate.PublishState as PublishingHost<T>;

			// The StatusException thrown here is caught by this same try's StatusException
			// handler. This case therefore logs two entries and then propagates to the caller.
			if (subscriptionPackage == null)
			{
				LogEntry logEntry = new LogEntry("Unable to interpret the PublishState as a SubscriptionPackage in Publish", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "PublishResultStatus", subscriptionUpdate.Status } }, System.Diagnostics.TraceEventType.Error);
				_logger.Log(logEntry);
				throw new StatusException(new Status(ClientStatus.ClientInvalidInputParameterValue, StatusType.Operational, false));
			}
			else
			{
				hostPublishingInterface = subscriptionPackage.GetPublishing();

				hostPublishState = subscriptionPackage.GetContext();
				hostSubscriptionId = subscriptionUpdate.SubscriptionId;
			}
		}
		catch (StatusException se )
		{
			LogEntry logEntry = new LogEntry("StatusException caught, Unable to interpret the PublishState as a SubscriptionPackage", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "StatusException", se }, { "PublishResultStatus", subscriptionUpdate.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			throw;
		}	
		catch (Exception e)
		{
			LogEntry logEntry = new LogEntry("Exception caught, Unable to interpret the PublishState as a SubscriptionPackage", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "exception", e }, { "PublishResultStatus", subscriptionUpdate.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			throw;
		}

		// Turn the published value into the result for the host
		try
		{
			// Only a successful update is converted. A failed one gets an empty new T(), made
			// possible by the new() constraint, whose status is PublishFailed with the update's
			// status as inner.
			if (subscriptionUpdate.Status.IsSuccessful)
			{
				// If PublishMethod returns null, reading Status throws NullReferenceException, and
				// the general handler below turns that into an empty T with PublishFailed.
				hostPublishResult = PublishMethod(subscriptionUpdate.AttributeValue);

				// A converter that leaves Status null is taken as a success.
				if (hostPublishResult.Status == null)
					hostPublishResult.Status = new Status(ClientStatus.Success, StatusType.Operational, true);
			}
			else
			{
				hostPublishResult = new T();
				hostPublishResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, subscriptionUpdate.Status, false);
			}
		}
		catch (StatusException se )
		{
			LogEntry logEntry = new LogEntry("Status Exception caught while interpreting the value to publish to the Client Host App.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "StatusException", se }, { "PublishResultStatus", subscriptionUpdate.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			// Any partly built result from PublishMethod is dropped and replaced by an empty one.
			hostPublishResult = new T();
			hostPublishResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, se.Status, false);
		}
		catch (Exception e)
		{
			LogEntry logEntry = new LogEntry("Exception caught while interpreting the value to publish to the Client Host App.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "exception", e }, { "PublishResultStatus", subscriptionUpdate.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			hostPublishResult = new T();
			hostPublishResult.Status = new Status(ClientStatus.PublishFailed, StatusType.Operational, false);
		}

		// Set after conversion, so these overwrite anything PublishMethod put there; the host
		// always gets the update's subscription id and its own state.
		hostPublishResult.SubscriptionId = hostSubscriptionId;
		hostPublishResult.PublishState = hostPublishState;

		// Send the Publish to the Client Host App (or Unit Test)
		try
		{
			// Unlike NotifySubscriptionGone, host failures here are logged and rethrown to the
			// caller of Publish.
			hostPublishingInterface.Publish(hostPublishResult);
		}
		catch (StatusException se )
		{
			LogEntry logEntry = new LogEntry("The host threw a status exception while the Client Sub System is trying to send a Publish.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "StatusException", se }, { "hostPublishResultStatus", hostPublishResult.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			throw;
		}
		catch (Exception e)
		{
			LogEntry logEntry = new LogEntry("The host threw an exception while the Client Sub System is trying to send a Publish.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "BrowsePath", _browseName }, { "exception", e }, { "hostPublishResultStatus", hostPublishResult.Status } }, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			throw;
		}
	}
}

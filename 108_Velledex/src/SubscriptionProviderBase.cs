/*
 * Unsubscribes a configuration-node attribute asynchronously, leaving derived classes to decide
 * which attribute names are valid. BeginUnsubscribe takes the single subscription id from the
 * outbound response, passes it to the node's configuration manager and hands the caller its own
 * AsyncResult. When the manager finishes, UnSubscribeCallback gets that AsyncResult and the node
 * back from a tuple state, ends the manager call, converts its status and completes the caller's
 * result, which EndUnsubscribe returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public abstract class SubscriptionProviderBase
{
	private readonly ILogger _logger;

	protected abstract void ValidateAttributeName(string attributeName, INode node);

	protected SubscriptionProviderBase(ILogger logger)
	{
		this._logger = logger;
	}

	public virtual IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState outBoundSubscription, CallContext context, AsyncCallback callback, object state)
	{
		// Materialized once so the count check and First read the same sequence.
		List<SubscriptionId> subscriptionIds = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList<SubscriptionId>();
		// ValidateAttributeName runs before the count check, so it is called even when the request is
		// then rejected with an ArgumentException.
		this.ValidateAttributeName(attributeName, node);
		if (subscriptionIds.Count<SubscriptionId>() != 1)
		{
			throw new ArgumentException(string.Format("Unsuscribe with count of subscriptions {0} is invalid. It should always be one", subscriptionIds.Count<SubscriptionId>()), "outBoundSubscription");
		}
		IConfigurationNode configurationNode = (IConfigurationNode)node;
		UnsubscribeSpecifier specifier = new UnsubscribeSpecifier(subscriptionIds.First<SubscriptionId>(), context);
		AsyncResult<StatusHolder> asyncResult = new AsyncResult<StatusHolder>(callback, state);
		// The callback is an instance method with no other access to the caller's result or node,
		// so both ride along as the async state.
		Tuple<AsyncResult<StatusHolder>, IConfigurationNode> callbackState = new Tuple<AsyncResult<StatusHolder>, IConfigurationNode>(asyncResult, configurationNode);
		configurationNode.ConfigurationManager.BeginUnsubscribe(specifier, new AsyncCallback(this.UnSubscribeCallback), callbackState);
		return asyncResult;
	}

	private void UnSubscribeCallback(IAsyncResult asyncResult)
	{
		try
		{
			Tuple<AsyncResult<StatusHolder>, IConfigurationNode> tuple = (Tuple<AsyncResult<StatusHolder>, IConfigurationNode>)asyncResult.AsyncState;
			AsyncResult<StatusHolder> callerAsyncResult = tuple.Item1;
			IConfigurationNode configurationNode = tuple.Item2;
			// Preset to UnknownError so that if EndUnsubscribe throws, the caller still receives a
			// failing status.
			StatusHolder result = new StatusHolder();
			result.SetStatus(new Status(StatusCodes.InformationModelStatus.UnknownError, StatusType.None, false));
			try
			{
				UnsubscribeResult unsubscribeResult = configurationNode.ConfigurationManager.EndUnsubscribe(asyncResult);
				// On success the manager status is wrapped as the inner status of a new successful
				// one; a failure is passed through unchanged.
				Status status = unsubscribeResult.Status.IsSuccessful ? new Status(null, StatusType.None, unsubscribeResult.Status, true) : unsubscribeResult.Status;
				result.SetStatus(status);
			}
			catch (Exception ex)
			{
				this._logger.Log(new LogEntry("Exception unsubscribing Configuration attribute", AttributeProviderHandler.SubscribePath, null, TraceEventType.Error)
				{
					ExtendedProperties = 
					{
						{
							"Exception",
							ex
						}
					}
				});
			}
			// Reached whether or not EndUnsubscribe threw, so the caller is completed with either
			// the converted status or UnknownError.
			callerAsyncResult.SetAsCompleted(result, null, false);
		}
		catch (Exception ex)
		{
			// Exceptions here, such as a failed state cast, are only logged rather than thrown
			// from the callback.
			this._logger.Log(new LogEntry("Unhandled exception in UnSubscribeCallback for Configuration AttributeProvider", AttributeProviderHandler.SubscribePath, null, TraceEventType.Error)
			{
				ExtendedProperties = 
				{
					{
						"Exception",
						ex
					}
				}
			});
		}
	}

	public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
	{
		// Needs the IAsyncResult returned by BeginUnsubscribe.
		return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
	}
}

namespace Velledex.DeviceScreens.Interfaces.Events
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Base for publish/subscribe events. All access to the subscription list is serialized by
	/// locking that list.
	/// </summary>
	public abstract class EventBase
	{
		/// <summary>
		/// Subscriptions is a list of the respective IEventSubscription objects
		/// </summary>
		private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

		/// <summary>
		/// Returns the same list as _subscriptions, so locking this property and using the field
		/// share one lock.
		/// </summary>
		protected ICollection<IEventSubscription> Subscriptions
		{
			get
			{
				return this._subscriptions;
			}
		}

		/// <summary>
		/// Subscribe method that will add a given IEventSubscription to a list of routed events
		/// </summary>
		/// <param name="eventSubscription">IEventSubscription object that we are registering</param>
		/// <returns>Returns the Subscription Token associated with the IEventSubscription</returns>
		protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
		{
			if (eventSubscription == null)
			{
				throw new ArgumentNullException("eventSubscription");
			}

			// A fresh token is set on every subscribe. Subscribing the same object twice replaces
			// its token, so the first token stops matching.
			eventSubscription.SubscriptionToken = new SubscriptionToken();

			lock (Subscriptions)
			{
				Subscriptions.Add(eventSubscription);
			}

			return eventSubscription.SubscriptionToken;
		}

		/// <summary>
		/// Retrieves the list of Execution Actions from the subscription list and removes subscriptions that no longer provide one
		/// </summary>
		private List<Action<object[]>> GetMatchingSubscriptionsStrategies()
		{
			List<Action<object[]>> returnList = new List<Action<object[]>>();

			Action<object[]> executionStrategy = null;

			lock (Subscriptions)
			{
				// Walks backwards so RemoveAt does not shift entries not yet visited. The result
				// is in reverse order, so the newest subscriber runs first.
				for (int i = Subscriptions.Count - 1; i >= 0; i--)
				{
					executionStrategy = this._subscriptions[i].GetExecutionStrategy();

					if (executionStrategy != null)
					{
						returnList.Add(executionStrategy);
					}
					else
					{
						// A subscription whose strategy comes back null is dropped here, during
						// publish.
						this._subscriptions.RemoveAt(i);
					}
				}
			}

			return returnList;
		}

		/// <summary>
		/// Calls the GetMatchingSubscriptionsStrategies method to retrieve the List of Execution Actions and then executes them
		/// </summary>
		/// <param name="arguments">Any arguments that we wish to pass to the subscribed delegates</param>
		protected virtual void InternalPublish(params object[] arguments)
		{
			// Actions run from a copy, outside the lock, so a handler can subscribe or unsubscribe
			// without changing this round. An exception stops the remaining actions.
			foreach (Action<object[]> action in this.GetMatchingSubscriptionsStrategies())
			{
				action.Invoke(arguments);
			}
		}

		/// <summary>
		/// Removes the a currently subscribed token
		/// </summary>
		/// <param name="token">The token associated with a given IEventSubscription</param>
		public virtual void Unsubscribe(SubscriptionToken token)
		{
			lock (Subscriptions)
			{
				// With no == overload on SubscriptionToken this compares references, and only the
				// first match is removed.
				IEventSubscription item =
					Subscriptions.FirstOrDefault(eventSubscription => eventSubscription.SubscriptionToken == token);

				if (item != null)
				{
					Subscriptions.Remove(item);
				}
			}
		}

		/// <summary>
		/// Determines if the given Subscription Token is currently subscribed to the events
		/// </summary>
		/// <param name="token">The token associated with a given IEventSubscription</param>
		/// <returns>true if the token is subscribed, false otherwise</returns>
		public virtual bool Contains(SubscriptionToken token)
		{
			bool contains;

			lock (Subscriptions)
			{
				IEventSubscription item =
					Subscriptions.FirstOrDefault(eventSubscription => eventSubscription.SubscriptionToken == token);

				contains = item != null;
			}

			return contains;
		}
	}
}

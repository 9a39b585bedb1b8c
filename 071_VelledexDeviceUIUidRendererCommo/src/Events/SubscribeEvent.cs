/*
 * Event that carries a TrackedSubscriptionItem, which pairs a SubscriptionId with a list of detail
 * strings that may be null. Both properties have public setters, so the item can still be changed
 * after it is published.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceUI.UidRenderer.Common.Events
{
    public class SubscribeEvent : CompositePresentationEvent<TrackedSubscriptionItem>
    {
    }

    public class TrackedSubscriptionItem
    {
        private SubscriptionId _id;
        private List<string> _subscriptionDetails;

        public TrackedSubscriptionItem(SubscriptionId id, List<string> subscriptionDetails)
        {
            // Only the constructor rejects a null id; the Id setter stores whatever it is given,
            // null included.
            if (id == null)
                throw new ArgumentNullException("id");

            this.Id = id;
            // The list is stored by reference and is not checked, so later changes to the caller's
            // list show through here.
            this.SubscriptionDetails = subscriptionDetails;
        }

        public SubscriptionId Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public List<string> SubscriptionDetails
        {
            get { return _subscriptionDetails; }
            set { _subscriptionDetails = value; }
        }
    }
}

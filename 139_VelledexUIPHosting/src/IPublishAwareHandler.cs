/*
 * Adds to child subscription handling a step that reads a node path's data value and status code
 * from a PublishResult.
 */
using System;
using Velledex.CCS.Common.Subscription.Interfaces;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Velledex.UIPHosting;

namespace Velledex.UIPHosting
{
    public interface IPublishAwareHandler : ISubscribeChildrenHandler
    {
        Tuple<DataValue, StatusCode> GetDataValueFromPublish(PublishResult result, string nodePath, MonitoredSubscriptionItem monitoredSubscriptionItem);
    }
}

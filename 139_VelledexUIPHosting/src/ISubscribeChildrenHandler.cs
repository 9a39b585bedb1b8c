/*
 * Subscribes a monitored item's children from its node path and XML element, reporting timing to a
 * recorder.
 */
using System.Xml.Linq;
using Velledex.UIPHosting;

namespace Velledex.UIPHosting
{
    public interface ISubscribeChildrenHandler
    {
        SubscribeChildrenResult SubscribeChildren(MonitoredSubscriptionItem monitoredSubscriptionItem, string nodePath, XElement itemXml, IPerformanceRecorder recorder);
    }
}

/*
 * Bundles the inputs of a request to subscribe to one attribute of a node: where to find it, how
 * often to publish, and the callback plus opaque state that receives publications. The constructor
 * checks the required arguments and then sets every property once, since all setters are private.
 */
using System;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public class SubscribeSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        public SystemId Id { get; private set; }
        public NodeRelativePath NodeRelativePath { get; private set; }
        public string AttributeName { get; private set; }
        public uint Interval { get; private set; }
        public IPublishing<PublishResult, SubscriptionGoneResult> PublishCallback { get; private set; }
        public object PublishState { get; private set; }
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Checks run in the order node ID, path, attribute, callback, context, and the first
        /// failure throws; an empty attribute name, a zero interval and a null systemId or
        /// publishState are all accepted.
        /// </summary>
        public SubscribeSpecifier(NodeId nodeId, string relativePath, string attributeName, uint interval, CallContext callContext, SystemId systemId, IPublishing<PublishResult, SubscriptionGoneResult> publishCallback, object publishState)
        {
            if (nodeId == null)
            {
                throw new ArgumentException(string.Format("Node ID is null"));
            }
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty"));
            }
            if (attributeName == null)
            {
                throw new ArgumentException(string.Format("Node attribute is null"));
            }
            if (publishCallback == null)
            {
                throw new ArgumentException(String.Format("Publish callback is null"));
            }
            if (callContext == null)
            {
                // ArgumentNullException derives from ArgumentException, so a caller catching
                // ArgumentException sees every rejection in this constructor.
                throw new ArgumentNullException("callContext", "CallContext is null");
            }
            // Node ID and path are stored together as one NodeRelativePath rather than as separate
            // properties.
            NodeRelativePath = new NodeRelativePath{NodeId = nodeId, RelativePath = relativePath};
            Interval = interval;
            AttributeName = attributeName;
            PublishCallback = publishCallback;
            PublishState = publishState;
            CallContext = callContext;
            Id = systemId;
        }
    }
}

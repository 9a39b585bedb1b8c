/*
 * Abstract base for item subscriptions: it validates and holds the system id, item reference,
 * workspace handle, publish interval, callback, caller state and context. The attribute,
 * collection-change, moniker and value-attribute specifiers chain here first, so these checks run
 * before any of their own fields are set.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public abstract class SubscribeSpecifier : ISpecifier
    {
        public SystemId Id { get; private set; }
        public ReferenceIdentifier ReferenceIdentifier { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }
        public uint Interval { get; private set; }
        public IConfigurationPublishing PublishCallback { get; private set; }
        public object PublishState { get; private set; }
        public CallContext Context { get; private set; }

        protected SubscribeSpecifier(SystemId id, ReferenceIdentifier referenceIdentifier, WorkspaceHandle workspaceHandle, uint interval, IConfigurationPublishing publishCallback, object publishState, CallContext context)
        {
            // Both null checks throw ArgumentException rather than ArgumentNullException, so
            // callers catching the failure must catch that type.
            if (referenceIdentifier == null)
            {
                throw new ArgumentException(String.Format("DDItem reference identifier is null"));
            }

            if (publishCallback == null)
            {
                throw new ArgumentException(String.Format("Publish callback is null"));
            }

            // Id, handle, interval, state and context are stored unchecked; a zero interval is
            // kept as is.
            Id = id;
            ReferenceIdentifier = referenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            Interval = interval;
            PublishCallback = publishCallback;
            PublishState = publishState;
            Context = context;
        }
    }
}

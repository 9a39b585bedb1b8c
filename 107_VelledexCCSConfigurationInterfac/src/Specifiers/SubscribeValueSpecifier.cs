/*
 * Bundles what a value subscription needs: the item reference, workspace handle, update interval,
 * the callback to publish through, caller state carried along with it, and the call context. The
 * constructor checks the two arguments a subscription cannot work without, then stores every
 * argument. All properties have private setters, so the object does not change after construction.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SubscribeValueSpecifier : ISpecifier
    {
        public Velledex.CCS.Common.Data.SystemId Id { get; private set; }

        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        public Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Unsigned, so a negative interval cannot be passed; zero is accepted without a check.
        /// </summary>
        public uint Interval { get; private set; }

        public IConfigurationPublishing PublishCallback { get; private set; }

        /// <summary>
        /// Stored as given; this class never reads or inspects it.
        /// </summary>
        public object PublishState { get; private set; }

        public Velledex.CCS.Common.Contexts.CallContext Context { get; private set; }


        public SubscribeValueSpecifier(Common.Data.SystemId id, DdItemReferenceIdentifier ddItemReferenceIdentifier, 
            Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle, uint interval, IConfigurationPublishing publishCallback,
            object publishState, CallContext context)
        {
            // A null reference identifier or callback throws ArgumentException, not
            // ArgumentNullException, before any property is set.
            if (ddItemReferenceIdentifier == null)
                throw new ArgumentException(string.Format("DDItem reference identifier is null"));
            
            if (publishCallback == null)
                throw new ArgumentException(string.Format("Publish callback is null"));

            // Id, workspace handle, state and context are stored without checks.
            this.Id = id;
            this.DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            this.WorkspaceHandle = workspaceHandle;
            this.Interval = interval;
            this.PublishCallback = publishCallback;
            this.PublishState = publishState;
            this.Context = context;
         
            
        }
    }
}

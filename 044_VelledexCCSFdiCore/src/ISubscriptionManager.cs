/*
 * Manages subscriptions for workspaces registered by handle. Each Create method takes a specifier
 * for one kind of change plus a call context and returns a SubscribeResult. The kinds are value,
 * unscaled value, attribute, children, value attribute, modified variable list, scan progress and
 * moniker translation. Unsubscribe takes its own specifier.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public interface ISubscriptionManager
    {
        SubscribeResult CreateValueSubscription(SubscribeValueSpecifier spec, CallHandleContext contexte);

        SubscribeResult CreateUnscaledValueSubscription(SubscribeValueSpecifier spec, CallHandleContext context);

        SubscribeResult CreateAttributeSubscription(SubscribeAttributeSpecifier spec, CallHandleContext context);

        SubscribeResult CreateChildrenSubscription(SubscribeCollectionChangeSpecifier spec, CallHandleContext context);

        UnsubscribeResult Unsubscribe(UnsubscribeSpecifier unsubscribeSpecifier, CallHandleContext context);

        void AddWorkspace(WorkspaceHandle workspaceHandle);

        void RemoveWorkspace(WorkspaceHandle workspaceHandle);

        /// <summary>
        /// Takes no context or specifier, so it acts on the manager as a whole rather than on one
        /// subscription.
        /// </summary>
        void ShutdownSubscription();
        SubscribeResult CreateValueAttributeSubscription(SubscribeValueAttributeSpecifier spec, CallHandleContext context);
        SubscribeResult CreateModifiedVarListSubscription(SubscribeModifiedVarListSpecifier spec, CallHandleContext context);

        SubscribeResult CreateScanDeviceProgressSubscription(SubscribeScanDeviceProgressSpecifier spec, CallHandleContext context);

        SubscribeResult CreateTranslateMonikerSubscription(SubscribeTranslateMonikerSpecifier spec, CallHandleContext context);
    }
}

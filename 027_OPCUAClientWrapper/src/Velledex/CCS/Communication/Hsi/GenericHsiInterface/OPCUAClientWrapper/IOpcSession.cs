/*
 * Describes what callers may do with an OPC UA client session, going only through this contract:
 * attach and detach event handlers, read and write node values, invoke server methods, browse,
 * resolve node ids, manage named subscriptions, and reach the underlying session objects.
 */
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper
{
    using Opc.Ua;
    using Opc.Ua.Client;
    using Opc.Ua.Configuration;
    using System;
    using System.Collections.Generic;

    public interface IOpcSession
    {
        /// <summary>
        /// Handlers come in add/remove pairs, so a caller can later detach the same delegate
        /// instance it attached.
        /// </summary>
        void AddKeepAliveHandler(EventHandler<KeepAliveEventArgs> handler);
        void RemoveKeepAliveHandler(EventHandler<KeepAliveEventArgs> handler);
        void AddStatusChangedHandler(EventHandler<StatusEventArgs> handler);
        void RemoveStatusChangedHandler(EventHandler<StatusEventArgs> handler);

        void DeleteSubscription(string subscriptionName);
        bool HasSubscription(string subscriptionName);
        DataValueCollection Read(ReadValueIdCollection nodesToRead);
        StatusCodeCollection Write(WriteValueCollection nodesToWrite);
        /// <summary>
        /// Unlike Call, this returns nothing and takes a caller-supplied state object.
        /// </summary>
        void BeginCall(NodeId objectId, NodeId methodId, VariantCollection inputArguments, object state);
        /// <summary>
        /// Method results come back through the out parameter, not as a return value.
        /// </summary>
        void Call(NodeId objectId, NodeId methodId, VariantCollection inputArguments, out CallMethodResultCollection results);
        ApplicationInstance GetApplicationInstance();
        Session GetSession();
        ConfiguredEndpoint GetEndpoint();
        List<ReferenceDescription> Browse();
        Dictionary<string, ExpandedNodeId> ResolveNodeIds();
        void Disconnect();
    }
}

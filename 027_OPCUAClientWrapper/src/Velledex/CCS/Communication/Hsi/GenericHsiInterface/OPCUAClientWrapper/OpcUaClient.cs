namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper
{
    using System;
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.Ua.Client;

    /// <summary>
    /// A client of one OPC UA server: its application certificate, one session, the browse of the server's nodes,
    /// reads and method calls. It passes on the keep-alives of its session and the completion of the calls it
    /// started without waiting.
    /// </summary>
    public abstract class OpcUaClient
    {
        /// <summary>A keep-alive of the session (the sender is the session).</summary>
        public event EventHandler<KeepAliveEventArgs> SessionKeepAlive;

        /// <summary>A call started by BeginCallMethod has completed.</summary>
        public event EventHandler<CallCompletedEventArgs> MethodCallCompleted;

        /// <summary>Makes the client's configuration with its certificate stores below the folder and finds or creates its certificate.</summary>
        public abstract void Certificates(string certificateDir);

        /// <summary>Opens a session with the server at the endpoint; false when that fails.</summary>
        public abstract bool Connect(string endpointUrl);

        public abstract Session GetSession();

        /// <summary>The server's objects, methods and variables as one list, each object before what it holds.</summary>
        public abstract List<ReferenceDescription> BrowseServerNodeReferences();

        /// <summary>The communication devices (channels) the last browse found, by browse name.</summary>
        public abstract Dictionary<string, ExpandedNodeId> GetCommunicationDevices();

        public abstract void CallMethod(NodeId objectId, NodeId methodId, VariantCollection inputArguments, ref CallMethodResultCollection results);

        /// <summary>Starts a method call and returns; MethodCallCompleted tells its result with the call identifier.</summary>
        public abstract void BeginCallMethod(NodeId objectId, NodeId methodId, VariantCollection inputArguments, object callIdentifier);

        public abstract DataValueCollection ReadValues(ReadValueIdCollection nodesToRead);

        public abstract void Disconnect();

        protected void OnSessionKeepAlive(object sender, KeepAliveEventArgs e)
        {
            this.SessionKeepAlive?.Invoke(sender, e);
        }

        protected void OnMethodCallCompleted(object sender, CallCompletedEventArgs e)
        {
            this.MethodCallCompleted?.Invoke(sender, e);
        }
    }
}

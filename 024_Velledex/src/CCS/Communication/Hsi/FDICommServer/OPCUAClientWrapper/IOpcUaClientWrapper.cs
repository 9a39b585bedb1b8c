/*
 * Declares the contract for an OPC UA client used by this communication server: setting up
 * certificates, connecting and reconnecting a session, reading, writing, browsing nodes, calling
 * server methods, and shutting down. It pairs blocking calls with Task-returning ones, and exposes
 * two events.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Client;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper
{

    public interface IOpcuaClientWrapper
    {
        /// <summary>
        /// Raised with the OPC UA client library's keep-alive arguments.
        /// </summary>
        event System.EventHandler<Opc.Ua.Client.KeepAliveEventArgs> ConnectionStatusUpdate;
        event System.EventHandler<MethodCompletionEventArgs> CallCompleted;

        void Initialize(string certificateDir, bool acceptUntrustedCertificate);

        Task CreateOpcuaClientConnectServerAsync(string url);

        Task ReconnectSessionAsync();

        Task<string> GetUntrustedOpcUaServerCertificateAsync();

        DataValueCollection ReadValue(List<ReferenceDescription> refDescExes);

        StatusCodeCollection Write(WriteValueCollection nodesToWrite);

        /// <summary>
        /// Unlike Call, this returns only a Task, with no status or results, and takes an untyped
        /// callIdentifier.
        /// </summary>
        Task CallAsync(NodeId objectToCall, NodeId methodToCall, VariantCollection inputArguments,
            object callIdentifier);

        /// <summary>
        /// Gives the overall status as the return value and the per-method results through the out
        /// parameter.
        /// </summary>
        StatusCode Call(NodeId objectToCall, NodeId methodToCall, VariantCollection inputArguments,
            out CallMethodResultCollection results);

        bool Connected();

        IList<ReferenceDescription> OpcuaServerAllNodeBrowse();

        Dictionary<string, ExpandedNodeId> GetServerCommunicationDevices();

        string ReadNodeBrowseName(ExpandedNodeId expandedNodeId);

        void Shutdown();
    }
}

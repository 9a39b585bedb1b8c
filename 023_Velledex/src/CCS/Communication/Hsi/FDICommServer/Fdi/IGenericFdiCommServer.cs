using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Interfaces;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// FDI codes' common interface
    /// </summary>
    public interface IGenericFdiCommServer
    {
        /// <summary>
        /// Event raised when FDI com server's state is changed
        /// </summary>
        event EventHandler<ServerState> ConnectionStatusUpdate;

        /// <summary>
        /// Event raised when a method call to FDI com server is completed
        /// </summary>
        event EventHandler<MethodCompletionEventArgs> MethodCallCompleted;

        /// <summary>
        /// Returns FDI com server's (OPCUA server current connection status)
        /// </summary>
        /// <returns></returns>
        bool Connected();

        /// <summary>
        /// FDI Com server OPCUA server connection
        /// </summary>
        /// <param name="commServerIpAddress"></param>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        bool ConnectOpcuaServer(string commServerIpAddress, uint portNumber);

        /// <summary>
        /// Disconnects an existing FDI server connection
        /// </summary>
        /// <returns></returns>
        Task DisconnectOpcuaSessionAsync();

        /// <summary>
        /// Reconnects FDI server connection
        /// </summary>
        /// <returns></returns>
        Task ReconnectOpcuaSessionAync();

        /// <summary>
        /// Gets FDI comm server extented notes details
        /// </summary>
        /// <returns></returns>
        Dictionary<string, ExpandedNodeId> GetServerCommunicationDevices();

        /// <summary>
        /// Returns a communication server's name if connected flag is true (server connected and having a valid PD tag object id)
        /// </summary>
        /// <returns></returns>
        string GetFdiCommServerName();

        /// <summary>
        /// Returns the Untrusted communication server certificate rejected and moved to workspace rejected folder
        /// </summary>
        /// <returns></returns>
        Task<string> GetUntrustedOpcUaServerCertificateAsync();

        /// <summary>
        /// FDI com server node's initialize method
        /// </summary>
        /// <returns></returns>
        Status Initialize();

        /// <summary>
        ///  Reset the scan/initialize status which would be set as false when communication between HSI server and FDI cim server gets lost or disconnect is called
        /// </summary>
        /// <returns></returns>
        Status Reset();

        /// <summary>
        /// finds all the addressable IO-Link devices on a (master/port/channel)
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        Status Scan(string channel, out XmlElement xmlElement);

        /// <summary>
        /// processes the Scanresults XML object and populate HierarchyItem with Scan results
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        HierarchyItem ScanResult(XmlElement xmlElement, string channel);

        /// <summary>
        /// FDI Transfer callas into a byte array formatted for communication with an OPC UA method
        /// </summary>
        /// <param name="hostPath"></param>
        /// <param name="requestBase"></param>
        /// <param name="callIdentifier"></param>
        /// <returns></returns>
        Task BeginTransfer(string hostPath, RequestBase requestBase, object callIdentifier);

        /// <summary>
        /// Method called by OPCUA method call completion event
        /// </summary>
        /// <param name="transferSpec"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        bool TransferCompleted(TransferSpecifier transferSpec, MethodCompletionEventArgs args);

        /// <summary>
        /// Stops the communicating with an OPC UA server
        /// </summary>
        void Shutdown();
    }
}

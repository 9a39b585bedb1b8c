using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Interfaces;
using Opc.Ua;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// Per-protocol handler behind the comm server. It owns disposable resources, so dispose it
    /// when its channel or session is no longer used. Transfers start with BeginTransfer and finish
    /// in TransferCompleted, which is driven by the OPC UA method completion event.
    /// </summary>
    public interface IProtocolHandler : IDisposable
    {
        /// <summary>
        /// Disconnects a device based on the CommRelId
        /// </summary>
        /// <param name="commRelId"></param>
        /// <returns></returns>
        Status Disconnect(byte[] commRelId);

        /// <summary>
        /// Initiates a transfer of request/response to the communication server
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
        /// Retruns a collection of device's hierarchy from the scanned response
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        HierarchyItem GetDeviceHierarchyItems(XmlElement xmlElement, string channel);
    }
}

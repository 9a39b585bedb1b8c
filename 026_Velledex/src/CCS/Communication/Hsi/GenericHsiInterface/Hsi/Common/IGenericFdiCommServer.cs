/*
 * Declares what a generic FDI communication server offers on top of an OPC UA client Session:
 * connecting, listing devices as node ids keyed by string, initializing, resetting, scanning and
 * connecting channels, and starting transfers.
 */
using Velledex.CCS.Common.Status;
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// Interface for interaction with generic FDI communication server.
    /// </summary>
    public interface IGenericFdiCommServer
    {
        event EventHandler<ServerState> ConnectionStatusUpdate;
        event EventHandler<CallCompletedEventArgs> MethodCallCompleted;

        Session GetSession();

        ModbusConfiguration GetModbusConfiguration();

        bool ConnectOpcuaServer();

        Dictionary<string, ExpandedNodeId> GetServerCommunicationDevices();

        Velledex.CCS.Common.Status.Status Initialize();

        Velledex.CCS.Common.Status.Status Reset();

        /// <summary>
        /// Reports its outcome as a Status and hands the scan result back through the out
        /// XmlElement.
        /// </summary>
        Velledex.CCS.Common.Status.Status Scan(ExpandedNodeId channel, out XmlElement xmlElement);

        Velledex.CCS.Common.Status.Status ResetScan(ExpandedNodeId channel);

        Velledex.CCS.Common.Status.Status Connect(byte[] commRelId, byte[] sAddress, ExpandedNodeId channel);

        /// <summary>
        /// Returns a Task for the started transfer; callIdentifier is an object of the caller's
        /// choosing, typed only as object.
        /// </summary>
        Task BeginTransfer(byte[] commRelId, String header, byte[] requestData, EddDataTypeInfo[] requestDataTypes, EddDataTypeInfo[] responseDataTypes, object callIdentifier);

        void Shutdown();
    }
}

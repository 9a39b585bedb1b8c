using Opc.Ua;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// Names the communication device a protocol handler serves, and finds that device in the browsed node list.
    /// </summary>
    public class ProtocolHandlerInfo
    {
        /// <summary>
        /// Node id of the communication device (a value of GetServerCommunicationDevices).
        /// </summary>
        public ExpandedNodeId serverCommProtocolHandler;

        /// <summary>
        /// True for the browsed node of the communication device.
        /// </summary>
        public bool FindProtocolOnServer(ReferenceDescription referenceDescription)
        {
            return referenceDescription != null && referenceDescription.NodeId == serverCommProtocolHandler;
        }
    }
}

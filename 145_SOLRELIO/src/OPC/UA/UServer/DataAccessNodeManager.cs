using Opc.Ua.Server;

namespace OPC.UA.UServer
{
    /// <summary>
    /// The base of the server's data access node managers: an address space of node states kept in memory, whose
    /// system context the server uses to route method calls.
    /// </summary>
    public class DataAccessNodeManager : CustomNodeManager2
    {
        /// <summary>
        /// Initializes the node manager; the namespaces are set by the derived manager.
        /// </summary>
        public DataAccessNodeManager(IServerInternal server)
        : base(server)
        {
        }
    }
}

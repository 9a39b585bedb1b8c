/*
 * Keeps the server's address space in step with the Modbus channel configuration. Each configured
 * TCP and RTU channel either gets a subtree of object nodes under the sub-device node and is
 * activated on the communication server, or has that subtree removed and is deactivated. A
 * channel's subtree is a channel object holding a method set that references scan methods, and a
 * service provider whose own method set references connect, disconnect and transfer methods. The
 * builder helpers construct each node and store it in PredefinedNodes under a string id of the
 * form prefix.channelName. Removal rebuilds the same ids from the channel name, so the naming in
 * both paths must match.
 */
using System;
using System.Linq;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Configuration;
using Opc.Ua;
using OPC.UA.UServer;

namespace MideTix
{
    /// <summary>
    /// Class Data access node manager
    /// </summary>
    public partial class FdiDataAccessNodeManager : DataAccessNodeManager
    {
        /// <summary>
        /// To activate and deactivate channels
        /// </summary>
        private void CreateorRemoveActiveChannelNodes()
        {
            Logger.LogInfo("FdiDataAccessNodeManager::CreateorRemoveActiveChannelNodes(+)");
            // One try covers both loops, so an exception in any channel stops every channel after
            // it, including all RTU channels once a TCP channel fails; the exception is logged and
            // the exit entry is still written.
            try
            {
                // The counter advances for every channel, active or not, so a name depends on the
                // channel's position in the list: the first TCP channel named "Pump" becomes
                // "MBTCPChannel 1-Pump". Reordering the configuration therefore renames nodes, and
                // removal only finds nodes built under the same position.
                int tcpCount = 1;
                // The null-conditional calls skip a missing configuration or channel list without
                // error.
                _ChannelConfigurations?.ModbusTCPChannel?.ForEach(delegate (ModbusTCPChannel channelInfo)
                {
                    string channelName = "MBTCPChannel " + tcpCount++ + "-" + channelInfo.TcpChannelName;
                    // The node is built before the channel is activated, and on the other branch
                    // it is removed before the channel is deactivated; both paths must receive the
                    // same name text.
                    if (channelInfo.TcpActivateChannel)
                    {
                        OnCreateChannelInstance(channelName);
                        _CommunicationServer.ActivateChannel(channelInfo.TcpChannelId);
                    }
                    else
                    {
                        OnChannelInstanceDeactivated(channelName);
                        _CommunicationServer.DeactivateChannel(channelInfo.TcpChannelId);
                    }
                });
                // RTU names count from 1 on their own, so "MBTCPChannel 1-..." and "MBRTUChannel
                // 1-..." can both exist.
                int rtuCount = 1;
                _ChannelConfigurations?.ModbusRTUChannel?.ForEach(delegate (ModbusRTUChannel channelInfo)
                {
                    string channelName = "MBRTUChannel " + rtuCount++ + "-" + channelInfo.RtuChannelName;
                    if (channelInfo.RtuActivateChannel)
                    {
                        OnCreateChannelInstance(channelName);
                        _CommunicationServer.ActivateChannel(channelInfo.RtuChannelId);
                    }
                    else
                    {
                        OnChannelInstanceDeactivated(channelName);
                        _CommunicationServer.DeactivateChannel(channelInfo.RtuChannelId);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::CreateorRemoveActiveChannelNodes", ex);
            }
            Logger.LogInfo("FdiDataAccessNodeManager::CreateorRemoveActiveChannelNodes(-)");
        }

        /// <summary>
        /// Removes the channel instance node
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        private void OnChannelInstanceDeactivated(string channelName)
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::OnDeleteChannelInstance(+)");
                // GetIndex gives -1 for a namespace URI that is not registered, and the cast turns
                // that into 65535, so no stored node would match.
                NodeId nodeId = new NodeId(NodeIds.SUBDEVICE_NODE_ID, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace));
                string address = string.Empty;
                NodeState nodeState = base.PredefinedNodes[nodeId];
                if (nodeState == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:subDeviceState is null");
                    return;
                }
                // A fresh channel node is built only to obtain the browse name and node id that
                // the creation path would have used. The helper also stores it in PredefinedNodes,
                // and that entry is removed again below.
                BaseInstanceState newChannelInstanceNode = GetNewChannelInstanceNode(nodeState, address, channelName, NodeIds.DEVICE_INFO_NODE_ID);
                if (newChannelInstanceNode == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:newDeviceNode is null");
                    return;
                }
                // Only a direct child of the parent with that browse name is removed. When no such
                // child exists, only the stored entries for the channel are dropped.
                BaseInstanceState node = nodeState.FindChild(base.Server.DefaultSystemContext, newChannelInstanceNode.BrowseName);
                if (node != null)
                {
                    nodeState.RemoveChild(node);
                }
                ushort namespaceIndex = (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace);
                base.PredefinedNodes.Remove(newChannelInstanceNode.NodeId);
                // These ids repeat the "prefix.channelName" form that GetNewMethodSetNode and
                // GetServiceProviderNode build, so a change to that form must be made in both
                // places. Each Remove runs whether or not its entry is stored.
                base.PredefinedNodes.Remove(new NodeId($"{NodeIds.METHODSET_NODE_ID}.{channelName}", namespaceIndex));
                base.PredefinedNodes.Remove(new NodeId($"{NodeIds.SERVICE_PROVIDER_NODE_ID}.{channelName}", namespaceIndex));
                base.PredefinedNodes.Remove(new NodeId($"{NodeIds.SERVICE_PROVIDER_METHODSET_NODE_ID}.{channelName}", namespaceIndex));
                // The exit entry is not written on the early returns above or when an exception is
                // caught.
                Logger.LogInfo("FdiDataAccessNodeManager::OnDeleteChannelInstance(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::OnDeleteChannelInstance", ex);
            }
        }

        /// <summary>
        /// Creates the channel instance node
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        private void OnCreateChannelInstance(string channelName)
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::OnCreateChannelInstance(+)");
                string address = string.Empty;
                NodeId nodeId = new NodeId(NodeIds.SUBDEVICE_NODE_ID, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace));
                NodeState nodeState = base.PredefinedNodes[nodeId];
                if (nodeState == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:subDeviceState is null");
                    return;
                }
                // The browse name checked here is the one GetNewChannelInstanceNode gives the
                // channel node. A second call for an active channel therefore returns before any
                // node is built or stored.
                if (nodeState.FindChild(base.Server.DefaultSystemContext, new QualifiedName(channelName, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace))) != null)
                {
                    Logger.LogInfo("FdiDataAccessNodeManager::OnCreateChannelInstance:channel node already exists");
                    return;
                }
                BaseInstanceState newChannelInstanceNode = GetNewChannelInstanceNode(nodeState, address, channelName, NodeIds.DEVICE_INFO_NODE_ID);
                if (newChannelInstanceNode == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:newDeviceNode is null");
                    return;
                }
                // Both method set nodes share the browse name "MethodSet"; they are told apart
                // only by their id prefixes.
                BaseInstanceState newMethodSetNode = GetNewMethodSetNode(nodeState, channelName, "MethodSet", NodeIds.METHODSET_NODE_ID);
                if (newMethodSetNode == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:methodSetNode is null");
                    return;
                }
                // The scan methods are referenced by id in the FDI7 namespace rather than built
                // here, so the method set holds only forward HasComponent references to them.
                newMethodSetNode.AddReference(Opc.Ua.ReferenceTypeIds.HasComponent, isInverse: false, new NodeId(NodeIds.SCAN_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)));
                newMethodSetNode.AddReference(Opc.Ua.ReferenceTypeIds.HasComponent, isInverse: false, new NodeId(NodeIds.RESET_SCAN_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)));
                newChannelInstanceNode.AddChild(newMethodSetNode);
                AddPredefinedNode(base.Server.DefaultSystemContext, newMethodSetNode);
                BaseInstanceState serviceProviderNode = GetServiceProviderNode(nodeState, channelName, "ServiceProvider", NodeIds.SERVICE_PROVIDER_NODE_ID);
                if (serviceProviderNode == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:serviceProviderNode is null");
                    return;
                }
                BaseInstanceState serviceProviderMethodSetNode = GetNewMethodSetNode(nodeState, channelName, "MethodSet", NodeIds.SERVICE_PROVIDER_METHODSET_NODE_ID);
                if (serviceProviderMethodSetNode == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::OnCreateChannelInstance:serviceProviderMethodSetNode is null");
                    return;
                }
                serviceProviderMethodSetNode.AddReference(Opc.Ua.ReferenceTypeIds.HasComponent, isInverse: false, new NodeId(NodeIds.DISCONNECT_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)));
                serviceProviderMethodSetNode.AddReference(Opc.Ua.ReferenceTypeIds.HasComponent, isInverse: false, new NodeId(NodeIds.CONNECT_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)));
                serviceProviderMethodSetNode.AddReference(Opc.Ua.ReferenceTypeIds.HasComponent, isInverse: false, new NodeId(NodeIds.TRANSFER_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)));
                // The service provider receives its method set before it is attached to the
                // channel node. The whole channel subtree is therefore complete by the time it is
                // attached to the parent below.
                serviceProviderNode.AddChild(serviceProviderMethodSetNode);
                AddPredefinedNode(base.Server.DefaultSystemContext, serviceProviderMethodSetNode);
                newChannelInstanceNode.AddChild(serviceProviderNode);
                AddPredefinedNode(base.Server.DefaultSystemContext, serviceProviderNode);
                // When a child with the same browse name already exists, the new tree is not
                // attached and the existing child stays. Such a child is also checked for before
                // any node is built, so no stored entries are replaced.
                if (nodeState.FindChild(base.Server.DefaultSystemContext, newChannelInstanceNode.BrowseName) == null)
                {
                    nodeState.AddChild(newChannelInstanceNode);
                    AddPredefinedNode(base.Server.DefaultSystemContext, newChannelInstanceNode);
                    AddPredefinedNode(base.Server.DefaultSystemContext, nodeState);
                }
                Logger.LogInfo("FdiDataAccessNodeManager::OnCreateChannelInstance:Information model built successfully");
                Console.WriteLine("Information built successfully");
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::OnBuildChannelInstance:Information model building unsuccessful....", ex);
            }
            finally
            {
                // The finally block writes the exit entry on every path, including the early
                // returns.
                Logger.LogInfo("FdiDataAccessNodeManager::OnCreateChannelInstance:(-)");
            }
        }

        /// <summary>
        /// Get Varaibale node using node Id
        /// </summary>
        /// <param name="nodeId">Identifier of the node</param>
        /// <returns>The variable node, or null if not found</returns>
        private BaseVariableState GetVariableNode(string nodeId)
        {
            BaseVariableState baseVariableState = null;
            try
            {
                // Scans every stored node and compares only the identifier's text, ignoring the
                // namespace index. When two namespaces share an identifier, the first match in the
                // dictionary's enumeration order wins, and a numeric identifier 42 matches the
                // string "42".
                NodeState nodeState =base.PredefinedNodes?.Values?.FirstOrDefault((NodeState n) => n?.NodeId?.Identifier?.ToString() == nodeId);
                if (nodeState == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::GetVariableNode:Unable to get nodeId => " + nodeId + " from InMemoryNodes");
                    return null;
                }
                // A node that exists but is not a variable yields null, the same result as a
                // missing id.
                baseVariableState = nodeState as BaseVariableState;
                if (baseVariableState == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::GetVariableNode:nodeId is invalid type=> " + nodeId + " to VariableNode");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the method then returns null, because no non-null
                // value is assigned before anything that can throw.
                Logger.Exception("FdiDataAccessNodeManager::GetVariableNode:Error occured during GetVariableNode ", ex);
            }
            return baseVariableState;
        }

        /// <summary>
        /// Gets new method set Node
        /// </summary>
        /// <param name="subDeviceState">Parent node</param>
        /// <param name="deviceName">Name used in the node id</param>
        /// <param name="methodName">Browse and display name</param>
        /// <param name="nodeId">Numeric prefix of the node id</param>
        /// <returns>The method set node, or null on failure</returns>
        private BaseInstanceState GetNewMethodSetNode(NodeState subDeviceState, string deviceName, string methodName, int nodeId)
        {
            Logger.LogInfo("FdiDataAccessNodeManager::GetNewMethodSetNode(+)");
            try
            {
                // The constructor argument sets the node's parent but does not list it among the
                // parent's children; callers attach it with AddChild.
                BaseInstanceState baseInstanceState = new BaseObjectState(subDeviceState)
                {
                    BrowseName = new QualifiedName(methodName, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace)),
                    DisplayName = new LocalizedText(methodName),
                    ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasComponent,
                    ModellingRuleId = new NodeId(NodeIds.MODELLING_RULE_OPTIONAL_ID)
                };
                // The type definition is the node's own default, because method sets are given no
                // FDI type, unlike the service provider and channel nodes.
                baseInstanceState.TypeDefinitionId = baseInstanceState.GetDefaultTypeDefinitionId(base.Server.DefaultSystemContext);
                // For example, prefix 7 and name "MBTCPChannel 1-Pump" give the string id
                // "7.MBTCPChannel 1-Pump" in the server namespace.
                baseInstanceState.NodeId = new NodeId($"{nodeId}.{deviceName}", (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace));
                // Storing through the indexer replaces any entry with the same id, so rebuilding a
                // channel's method set overwrites the old entry rather than failing.
                base.PredefinedNodes[baseInstanceState.NodeId] = baseInstanceState;
                Logger.LogInfo("FdiDataAccessNodeManager::GetNewMethodSetNode(-)");
                return baseInstanceState;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::GetNewMethodSetNode", ex);
            }
            Logger.LogInfo("FdiDataAccessNodeManager::GetNewMethodSetNode(-)");
            return null;
        }

        /// <summary>
        /// Builds the service provider object the same way as a method set node, but with a
        /// mandatory modelling rule and a Modbus service type from the FDI7 namespace. It stores
        /// the node in PredefinedNodes under "prefix.deviceName" and returns null after logging an
        /// exception.
        /// </summary>
        private BaseInstanceState GetServiceProviderNode(NodeState subDeviceState, string deviceName, string methodName, int nodeId)
        {
            Logger.LogInfo("FdiDataAccessNodeManager::GetServiceProviderNode(+)");
            try
            {
                BaseInstanceState baseInstanceState = new BaseObjectState(subDeviceState)
                {
                    BrowseName = new QualifiedName(methodName, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace)),
                    DisplayName = new LocalizedText(methodName),
                    ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasComponent,
                    ModellingRuleId = new NodeId(NodeIds.MODELLING_RULE_MADATORY_ID),
                    TypeDefinitionId = new NodeId(NodeIds.SERVER_COMMUNICATION_MODBUS_SERVICE_TYPE_NODE_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)),
                    NodeId = new NodeId($"{nodeId}.{deviceName}", (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace))
                };
                base.PredefinedNodes[baseInstanceState.NodeId] = baseInstanceState;
                Logger.LogInfo("FdiDataAccessNodeManager::GetServiceProviderNode(-)");
                return baseInstanceState;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::GetServiceProviderNode:", ex);
            }
            return null;
        }

        /// <summary>
        /// Create new device node
        /// </summary>
        /// <param name="subDeviceState">Parent node</param>
        /// <param name="ipAddress">Address of the channel</param>
        /// <param name="methodName">Browse and display name</param>
        /// <param name="nodeId">Numeric prefix of the node id</param>
        /// <returns>The channel instance node, or null on failure</returns>
        private BaseInstanceState GetNewChannelInstanceNode(NodeState subDeviceState, string ipAddress, string methodName, int nodeId)
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::GetNewChannelInstanceNode(+)");
                // The channel node hangs from the parent by an Organizes reference, while its
                // method set and service provider hang from it by HasComponent.
                BaseInstanceState baseInstanceState = new BaseObjectState(subDeviceState)
                {
                    BrowseName = new QualifiedName(methodName, (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace)),
                    DisplayName = new LocalizedText(methodName),
                    ReferenceTypeId = Opc.Ua.ReferenceTypeIds.Organizes,
                    TypeDefinitionId = new NodeId(NodeIds.SERVER_COMMUNICATION_MODBUS_DEVICE_TYPE_NODE_ID, (ushort)base.Server.NamespaceUris.GetIndex(NodeIds.FDI7_NAMESPACE)),
                    NodeId = new NodeId($"{nodeId}.{methodName}", (ushort)base.Server.NamespaceUris.GetIndex(_MBServerNamespace))
                };
                base.PredefinedNodes[baseInstanceState.NodeId] = baseInstanceState;
                Logger.LogInfo("FdiDataAccessNodeManager::GetNewChannelInstanceNode(-)");
                return baseInstanceState;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::GetNewChannelInstanceNode :", ex);
            }
            return null;
        }

        /// <summary>
        /// Groups a method, the node it is called on and an integer index as one value. Because
        /// this is a struct, each assignment copies all three fields.
        /// </summary>
        private struct CallOperationState
        {
            public NodeState Source;

            public MethodState Method;

            public int Index;
        }
    }
}

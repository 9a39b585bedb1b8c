// Stand-in for an FDI Communication Server (an OPC UA server, here on the OPC UA stand-in of stubs/Opc.Ua): the
// server object with its parameters and the Initialize and Reset methods, and under SubDevices one object per
// communication device with Scan and ResetScan, and a service object with Connect, Disconnect and Transfer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Server;

namespace FdiCommServer
{
    /// <summary>The OPC UA server with the FDI node manager.</summary>
    public sealed class FdiServer : StandardServer
    {
        private readonly IList<CommunicationDevice> _communicationDevices;

        public FdiServer(IList<CommunicationDevice> communicationDevices)
        {
            _communicationDevices = communicationDevices;
        }

        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null, new FdiNodeManager(server, _communicationDevices));
        }

        protected override ServerProperties LoadServerProperties()
        {
            return new ServerProperties { ManufacturerName = FdiNodeManager.Manufacturer, ProductName = FdiNodeManager.Model, SoftwareVersion = "1.0" };
        }
    }

    /// <summary>The address space of the FDI Communication Server and the handlers of its methods.</summary>
    public sealed class FdiNodeManager : CustomNodeManager2
    {
        public const string NamespaceUri = "urn:localhost:FdiCommServer:StandIn";
        public const string ServerName = "FDICommunicationServer";
        public const string Manufacturer = "FDI Stand-in";
        public const string Model = "FDI Communication Server Stand-in";

        private readonly IList<CommunicationDevice> _communicationDevices;
        private ushort _ns;

        public FdiNodeManager(IServerInternal server, IList<CommunicationDevice> communicationDevices)
            : base(server, NamespaceUri)
        {
            _communicationDevices = communicationDevices;
        }

        protected override NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            _ns = (ushort)Server.NamespaceUris.GetIndex(NamespaceUri);
            var nodes = new NodeStateCollection();

            NodeState serverType = Type("CommunicationServerType");
            nodes.Add(serverType);
            BaseObjectState server = Object(null, ServerName, ServerName, serverType.NodeId);
            server.ReferenceTypeId = ReferenceTypeIds.Organizes;
            server.AddReference(ReferenceTypeIds.Organizes, true, ObjectIds.ObjectsFolder);
            nodes.Add(server);

            BaseObjectState parameters = Object(server, "ParameterSet", ServerName + ".ParameterSet", null);
            // The parameter values are set once when the nodes load and are never updated in this
            // stub; in the OPC UA Device Integration model, on which FDI builds, a device's
            // RevisionCounter is raised whenever its configuration changes.
            Variable(parameters, "SerialNumber", "FDICS-0001");
            Variable(parameters, "RevisionCounter", 1);
            Variable(parameters, "Manufacturer", Manufacturer);
            Variable(parameters, "Model", Model);
            Variable(parameters, "DeviceManual", string.Empty);
            Variable(parameters, "DeviceRevision", "1");
            Variable(parameters, "SoftwareRevision", "1.0");
            Variable(parameters, "HardwareRevision", "1");

            BaseObjectState methods = Object(server, "MethodSet", ServerName + ".MethodSet", null);
            Method(methods, "Initialize", (inputs, outputs) =>
            {
                foreach (CommunicationDevice device in _communicationDevices) device.Initialize();
                outputs.Add(ServiceError.Success);
            });
            Method(methods, "Reset", (inputs, outputs) =>
            {
                foreach (CommunicationDevice device in _communicationDevices) device.Reset();
                outputs.Add(ServiceError.Success);
            });

            BaseObjectState subDevices = Object(server, "SubDevices", ServerName + ".SubDevices", null);
            foreach (string protocol in _communicationDevices.Select(d => d.Protocol).Distinct())
            {
                nodes.Add(Type("ServerCommunication" + protocol + "DeviceType"));
                nodes.Add(Type("ServerCommunication" + protocol + "ServiceType"));
            }

            foreach (CommunicationDevice device in _communicationDevices)
            {
                AddCommunicationDevice(subDevices, device);
            }

            return nodes;
        }

        private void AddCommunicationDevice(NodeState subDevices, CommunicationDevice device)
        {
            string path = ServerName + ".SubDevices." + device.Name;
            BaseObjectState node = Object(subDevices, device.Name, path, TypeId("ServerCommunication" + device.Protocol + "DeviceType"));
            BaseObjectState methods = Object(node, "MethodSet", path + ".MethodSet", null);
            Method(methods, "Scan", (inputs, outputs) =>
            {
                int error = device.Scan(out XmlElement topology);
                outputs.Add(topology);
                outputs.Add(error);
            });
            Method(methods, "ResetScan", (inputs, outputs) => outputs.Add(device.ResetScan()));

            BaseObjectState service = Object(node, "Service", path + ".Service", TypeId("ServerCommunication" + device.Protocol + "ServiceType"));
            BaseObjectState serviceMethods = Object(service, "MethodSet", path + ".Service.MethodSet", null);
            var line = device as ProfibusLine;
            var segment = device as FfH1Segment;
            Method(serviceMethods, "Connect", (inputs, outputs) =>
            {
                outputs.Add(line != null
                    ? line.Connect((byte[])inputs[0], (byte)inputs[1], (ushort)inputs[2])
                    : segment.Connect((byte[])inputs[0], (ushort)inputs[1], (byte)inputs[2], (int)inputs[3], (bool)inputs[4]));
            });
            Method(serviceMethods, "Disconnect", (inputs, outputs) => outputs.Add(device.Disconnect((byte[])inputs[0])));
            Method(serviceMethods, "Transfer", (inputs, outputs) =>
            {
                byte[] reply;
                if (line != null)
                {
                    int error = line.Transfer((byte[])inputs[0], (string)inputs[1], (byte)inputs[2], (byte)inputs[3], (byte[])inputs[4], out reply, out byte[] responseCode);
                    outputs.Add(reply);
                    outputs.Add(responseCode);
                    outputs.Add(error);
                }
                else
                {
                    int error = segment.Transfer((byte[])inputs[0], (string)inputs[1], (string)inputs[2], (uint)inputs[3], (uint)inputs[4], (byte[])inputs[5], out reply);
                    outputs.Add(reply);
                    outputs.Add(error);
                }
            });
        }

        private NodeId TypeId(string name)
        {
            return new NodeId("Types." + name, _ns);
        }

        private NodeState Type(string name)
        {
            return new BaseTypeState(NodeClass.ObjectType) { NodeId = TypeId(name), BrowseName = new QualifiedName(name, _ns), DisplayName = name };
        }

        private BaseObjectState Object(NodeState parent, string name, string path, NodeId typeDefinition)
        {
            var node = new BaseObjectState(parent)
            {
                NodeId = new NodeId(path, _ns),
                BrowseName = new QualifiedName(name, _ns),
                DisplayName = name,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                TypeDefinitionId = typeDefinition ?? ObjectTypeIds.BaseObjectType
            };
            if (parent != null) parent.AddChild(node);
            return node;
        }

        private void Variable(NodeState parent, string name, object value)
        {
            var node = new BaseVariableState(parent)
            {
                NodeId = new NodeId(((BaseInstanceState)parent).NodeId.Identifier + "." + name, _ns),
                BrowseName = new QualifiedName(name, _ns),
                DisplayName = name,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                TypeDefinitionId = VariableTypeIds.BaseDataVariableType,
                Value = value
            };
            parent.AddChild(node);
        }

        /// <summary>
        /// A method whose handler fills the outputs from the inputs; inputs of the wrong number or type are refused
        /// with BadInvalidArgument.
        /// </summary>
        private void Method(NodeState parent, string name, Action<IList<object>, IList<object>> handler)
        {
            // The method gets no InputArguments or OutputArguments properties here, so clients
            // cannot browse the expected arguments. In OPC UA, a method that takes or returns
            // arguments declares them in those properties. Wrong inputs are therefore caught only
            // by the casts in the handlers.
            var method = new MethodState(parent)
            {
                NodeId = new NodeId(((BaseInstanceState)parent).NodeId.Identifier + "." + name, _ns),
                BrowseName = new QualifiedName(name, _ns),
                DisplayName = name,
                ReferenceTypeId = ReferenceTypeIds.HasComponent
            };
            method.OnCallMethod = (context, called, inputs, outputs) =>
            {
                try
                {
                    handler(inputs, outputs);
                    return ServiceResult.Good;
                }
                catch (Exception e) when (e is InvalidCastException || e is ArgumentOutOfRangeException || e is NullReferenceException)
                {
                    outputs.Clear();
                    return new ServiceResult(StatusCodes.BadInvalidArgument);
                }
            };
            parent.AddChild(method);
        }
    }
}

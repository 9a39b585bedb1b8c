// Stand-in for the communication devices of an FDI Communication Server (its PROFIBUS and FF H1 gateways): each
// scans its bus into a topology document, keeps the communication relations made by Connect and hands transfers to
// the addressed device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace FdiCommServer
{
    /// <summary>
    /// A communication device (a bus behind the server). Initialize and Reset of the server start and stop all of them;
    /// a scan lists the devices on the bus, a communication relation (Connect) is needed before a transfer.
    /// </summary>
    public abstract class CommunicationDevice
    {
        protected readonly object Lock = new object();
        private readonly Dictionary<string, SimulatedDevice> _relations = new Dictionary<string, SimulatedDevice>();
        private XmlElement _lastScan;

        protected CommunicationDevice(string name)
        {
            Name = name;
        }

        /// <summary>Browse name of the device's node.</summary>
        public string Name { get; private set; }

        /// <summary>The protocol part of the type names: PROFIBUS or FFH1.</summary>
        public abstract string Protocol { get; }

        public bool Initialized { get; private set; }

        public abstract IEnumerable<SimulatedDevice> Devices { get; }

        internal void Initialize()
        {
            lock (Lock) Initialized = true;
        }

        internal void Reset()
        {
            lock (Lock)
            {
                Initialized = false;
                _relations.Clear();
                _lastScan = null;
            }
        }

        /// <summary>Scan: the topology of the bus (kept until ResetScan) and the service error.</summary>
        internal int Scan(out XmlElement topology)
        {
            lock (Lock)
            {
                topology = null;
                if (!Initialized)
                {
                    return ServiceError.NotInitialized;
                }

                if (_lastScan == null)
                {
                    var document = new XmlDocument();
                    XmlElement root = document.CreateElement("Topology");
                    root.SetAttribute("CommunicationDevice", Name);
                    document.AppendChild(root);
                    foreach (SimulatedDevice device in Devices.OrderBy(d => d.Address))
                    {
                        root.AppendChild(ConnectionPoint(document, device));
                    }

                    _lastScan = root;
                }

                topology = _lastScan;
                return _lastScan.ChildNodes.Count == 0 ? ServiceError.NoDeviceFound : ServiceError.Success;
            }
        }

        /// <summary>ResetScan: the next Scan reads the bus again.</summary>
        internal int ResetScan()
        {
            lock (Lock)
            {
                if (!Initialized)
                {
                    return ServiceError.NotInitialized;
                }

                _lastScan = null;
                return ServiceError.Success;
            }
        }

        /// <summary>The communication device loses its relations (as after a restart of the bus); a transfer needs Connect again.</summary>
        public void DropRelations()
        {
            lock (Lock) _relations.Clear();
        }

        internal int Disconnect(byte[] commRelId)
        {
            lock (Lock) return commRelId != null && _relations.Remove(Key(commRelId)) ? ServiceError.Success : ServiceError.DisconnectNoExistingComm;
        }

        /// <summary>The device of a communication relation, or null.</summary>
        protected SimulatedDevice Related(byte[] commRelId)
        {
            lock (Lock) return commRelId != null && _relations.TryGetValue(Key(commRelId), out SimulatedDevice device) ? device : null;
        }

        protected void Relate(byte[] commRelId, SimulatedDevice device)
        {
            lock (Lock) _relations[Key(commRelId)] = device;
        }

        protected abstract XmlElement ConnectionPoint(XmlDocument document, SimulatedDevice device);

        private static string Key(byte[] commRelId)
        {
            return BitConverter.ToString(commRelId);
        }
    }

    /// <summary>A PROFIBUS line: station addresses 0 to 125.</summary>
    public sealed class ProfibusLine : CommunicationDevice
    {
        private readonly List<ProfibusPaDevice> _devices = new List<ProfibusPaDevice>();

        public ProfibusLine(string name) : base(name) { }

        public override string Protocol { get { return "PROFIBUS"; } }

        public override IEnumerable<SimulatedDevice> Devices { get { lock (Lock) return _devices.ToList(); } }

        public void Add(ProfibusPaDevice device)
        {
            lock (Lock) _devices.Add(device);
        }

        /// <summary>Connect (commRelId, station address, channel): makes a relation to the device at the address.</summary>
        internal int Connect(byte[] commRelId, byte address, ushort channel)
        {
            if (commRelId == null || commRelId.Length == 0)
            {
                return ServiceError.ConnectCallFailed;
            }

            if (address > 125)
            {
                return ServiceError.ConnectInvalidAddress;
            }

            ProfibusPaDevice device;
            lock (Lock) device = _devices.FirstOrDefault(d => d.Address == address);
            if (device == null)
            {
                return ServiceError.ConnectDeviceNotFound;
            }

            Relate(commRelId, device);
            return ServiceError.Success;
        }

        /// <summary>Transfer over a relation: the reply data, the response code (two bytes, 0 for success) and the service error.</summary>
        internal int Transfer(byte[] commRelId, string operation, byte slot, byte index, byte[] data, out byte[] reply, out byte[] responseCode)
        {
            reply = null;
            responseCode = null;
            var device = Related(commRelId) as ProfibusPaDevice;
            if (device == null)
            {
                return ServiceError.TransferNoExistingComRelation;
            }

            device.Receive();
            int error = device.Transfer(operation, slot, index, data, out reply);
            responseCode = error == ServiceError.Success ? new byte[2] : null;
            return error;
        }

        protected override XmlElement ConnectionPoint(XmlDocument document, SimulatedDevice simulated)
        {
            var device = (ProfibusPaDevice)simulated;
            XmlElement point = document.CreateElement("ConnectionPoint");
            point.SetAttribute("Address", device.Address.ToString(CultureInfo.InvariantCulture));
            XmlElement identification = document.CreateElement("Identification");
            identification.SetAttribute("Ident_Number", "0x" + device.IdentNumber.ToString("X4", CultureInfo.InvariantCulture));
            identification.SetAttribute("MANUFACTURER_ID", "0x" + device.ManufacturerId.ToString("X4", CultureInfo.InvariantCulture));
            identification.SetAttribute("SERIAL_NUMBER", device.SerialNumber);
            identification.SetAttribute("SOFTWARE_REVISION", device.SoftwareRevision);
            point.AppendChild(identification);
            return point;
        }
    }

    /// <summary>An FF H1 segment: node addresses 0x10 to 0xF7.</summary>
    public sealed class FfH1Segment : CommunicationDevice
    {
        private readonly List<FfH1Device> _devices = new List<FfH1Device>();

        public FfH1Segment(string name) : base(name) { }

        public override string Protocol { get { return "FFH1"; } }

        public override IEnumerable<SimulatedDevice> Devices { get { lock (Lock) return _devices.ToList(); } }

        public void Add(FfH1Device device)
        {
            lock (Lock) _devices.Add(device);
        }

        /// <summary>Connect (commRelId, link id, node address, ordinal number, SIF connection): a relation to the device at the address.</summary>
        internal int Connect(byte[] commRelId, ushort linkId, byte address, int ordinalNumber, bool sifConnection)
        {
            if (commRelId == null || commRelId.Length == 0)
            {
                return ServiceError.ConnectCallFailed;
            }

            if (address < 0x10 || address > 0xF7)
            {
                return ServiceError.ConnectInvalidAddress;
            }

            FfH1Device device;
            lock (Lock) device = _devices.FirstOrDefault(d => d.Address == address);
            if (device == null)
            {
                return ServiceError.ConnectDeviceNotFound;
            }

            if (ordinalNumber != device.OrdinalNumber)
            {
                return ServiceError.ConnectInvalidOrdinalNumber;
            }

            Relate(commRelId, device);
            return ServiceError.Success;
        }

        /// <summary>Transfer over a relation: the data read (empty for a write) and the service error.</summary>
        internal int Transfer(byte[] commRelId, string operation, string blockTag, uint index, uint subIndex, byte[] data, out byte[] reply)
        {
            reply = null;
            var device = Related(commRelId) as FfH1Device;
            if (device == null)
            {
                return ServiceError.TransferNoExistingComRelation;
            }

            device.Receive();
            return device.Transfer(operation, blockTag, index, subIndex, data, out reply);
        }

        protected override XmlElement ConnectionPoint(XmlDocument document, SimulatedDevice simulated)
        {
            var device = (FfH1Device)simulated;
            XmlElement point = document.CreateElement("ConnectionPoint");
            point.SetAttribute("Address", device.Address.ToString(CultureInfo.InvariantCulture));
            point.SetAttribute("OrdinalNumber", device.OrdinalNumber.ToString(CultureInfo.InvariantCulture));
            point.SetAttribute("SIFConnection", device.SifConnection ? "true" : "false");
            point.SetAttribute("PDTag", device.PdTag);
            point.SetAttribute("DeviceId", device.DeviceId);
            XmlElement identification = document.CreateElement("Identification");
            identification.SetAttribute("MANUFAC_ID", device.ManufacturerId.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("DEV_TYPE", device.DeviceType.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("DEV_REV", device.DeviceRevision.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("ITK_VER", device.ItkVersion.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("HARDWARE_REV", device.HardwareRevision);
            identification.SetAttribute("SOFTWARE_REV", device.SoftwareRevision);
            identification.SetAttribute("COMPATIBILITY_REV", device.CompatibilityRevision.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("CAPABILITY_LEV", device.CapabilityLevel.ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("SIF_ITK_VER", (device.SifConnection ? device.ItkVersion : 0).ToString(CultureInfo.InvariantCulture));
            identification.SetAttribute("FD_VER", device.FdVersion.ToString(CultureInfo.InvariantCulture));
            point.AppendChild(identification);
            foreach (FfBlock block in device.Blocks)
            {
                XmlElement instance = document.CreateElement("BlockScanInstance");
                instance.SetAttribute("BlockTag", block.Tag);
                instance.SetAttribute("DDItem", block.DdItem.ToString(CultureInfo.InvariantCulture));
                instance.SetAttribute("DirectoryPosition", block.DirectoryPosition.ToString(CultureInfo.InvariantCulture));
                point.AppendChild(instance);
            }

            return point;
        }
    }
}

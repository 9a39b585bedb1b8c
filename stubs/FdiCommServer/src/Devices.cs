// Stand-in for the field devices behind an FDI Communication Server: one simulated PROFIBUS PA device and one
// simulated FOUNDATION Fieldbus H1 device, each with its identification and parameters, answering reads and writes
// from its own state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FdiCommServer
{
    /// <summary>Service errors of the Transfer and Connect services (0 is success).</summary>
    public static class ServiceError
    {
        public const int Success = 0;
        public const int NotInitialized = -1;
        public const int NoDeviceFound = -3;
        public const int ConnectCallFailed = -2;
        public const int ConnectDeviceNotFound = -3;
        public const int ConnectInvalidAddress = -4;
        public const int ConnectInvalidOrdinalNumber = -7;
        public const int DisconnectNoExistingComm = -1;
        public const int TransferNoExistingComRelation = -3;
        public const int TransferInvalidSendData = -5;
        public const int TransferParameterCheck = -7;
        public const int TransferDataNeverWritable = -11;
        public const int TransferDuplicateBlockTag = -12;
        public const int TransferInvalidIndexSubIndex = -13;
    }

    /// <summary>
    /// A device on a simulated bus. Hold makes it busy: transfers to it wait until Release (as a device that is slow to
    /// answer); Arrived is released once for each transfer that reaches it.
    /// </summary>
    public abstract class SimulatedDevice
    {
        private readonly ManualResetEventSlim _free = new ManualResetEventSlim(true);

        protected SimulatedDevice(byte address)
        {
            Address = address;
        }

        public byte Address { get; private set; }

        public SemaphoreSlim Arrived { get; } = new SemaphoreSlim(0);

        public void Hold()
        {
            _free.Reset();
        }

        public void Release()
        {
            _free.Set();
        }

        /// <summary>Called by the bus for each transfer: counts it and waits while the device is held.</summary>
        internal void Receive()
        {
            Arrived.Release();
            _free.Wait();
        }
    }

    /// <summary>A record of a device: its bytes and whether it may be written.</summary>
    public sealed class Record
    {
        public Record(byte[] value, bool writable)
        {
            Value = value;
            Writable = writable;
        }

        public byte[] Value { get; set; }
        public bool Writable { get; private set; }
    }

    /// <summary>
    /// A PROFIBUS PA device: identification (ident number, manufacturer id, serial number, software revision) and
    /// records addressed by slot and index. A write must give a record's full length.
    /// </summary>
    public sealed class ProfibusPaDevice : SimulatedDevice
    {
        private readonly object _lock = new object();
        private readonly Dictionary<int, Record> _records = new Dictionary<int, Record>();

        public ProfibusPaDevice(byte address, ushort identNumber, ushort manufacturerId, string serialNumber, string softwareRevision)
            : base(address)
        {
            IdentNumber = identNumber;
            ManufacturerId = manufacturerId;
            SerialNumber = serialNumber;
            SoftwareRevision = softwareRevision;
        }

        public ushort IdentNumber { get; private set; }
        public ushort ManufacturerId { get; private set; }
        public string SerialNumber { get; private set; }
        public string SoftwareRevision { get; private set; }

        public void SetRecord(byte slot, byte index, byte[] value, bool writable)
        {
            lock (_lock) _records[Key(slot, index)] = new Record(value, writable);
        }

        public byte[] GetRecord(byte slot, byte index)
        {
            lock (_lock) return _records.TryGetValue(Key(slot, index), out Record record) ? (byte[])record.Value.Clone() : null;
        }

        /// <summary>Reads or writes a record; returns the service error and, for a read, the record's bytes.</summary>
        internal int Transfer(string operation, byte slot, byte index, byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            lock (_lock)
            {
                if (!_records.TryGetValue(Key(slot, index), out Record record))
                {
                    return ServiceError.TransferParameterCheck;
                }

                switch (operation)
                {
                    case "READ":
                        reply = (byte[])record.Value.Clone();
                        return ServiceError.Success;
                    case "WRITE":
                        if (!record.Writable)
                        {
                            return ServiceError.TransferDataNeverWritable;
                        }

                        if (data == null || data.Length != record.Value.Length)
                        {
                            return ServiceError.TransferInvalidSendData;
                        }

                        record.Value = (byte[])data.Clone();
                        return ServiceError.Success;
                    default:
                        return ServiceError.TransferInvalidSendData;
                }
            }
        }

        private static int Key(byte slot, byte index)
        {
            return slot << 8 | index;
        }
    }

    /// <summary>A function block (or the resource block) of an FF device: its tag, DD item, directory position and parameters.</summary>
    public sealed class FfBlock
    {
        public FfBlock(string tag, uint ddItem, ushort directoryPosition, uint startIndex)
        {
            Tag = tag;
            DdItem = ddItem;
            DirectoryPosition = directoryPosition;
            StartIndex = startIndex;
        }

        public string Tag { get; private set; }
        public uint DdItem { get; private set; }
        public ushort DirectoryPosition { get; private set; }

        /// <summary>Object dictionary index of the block; its parameters follow at StartIndex + relative index.</summary>
        public uint StartIndex { get; private set; }

        /// <summary>Parameters by relative index; each is a record of elements (a simple variable has one).</summary>
        public Dictionary<uint, FfParameter> Parameters { get; } = new Dictionary<uint, FfParameter>();

        /// <summary>Relative indices of the parameters in views 1 to 4.</summary>
        public Dictionary<uint, uint[]> Views { get; } = new Dictionary<uint, uint[]>();
    }

    /// <summary>A parameter of an FF block: its elements and whether it may be written.</summary>
    public sealed class FfParameter
    {
        public FfParameter(bool writable, params byte[][] elements)
        {
            Writable = writable;
            Elements = elements;
        }

        public bool Writable { get; private set; }
        public byte[][] Elements { get; set; }

        public byte[] Value { get { return Elements.SelectMany(e => e).ToArray(); } }
    }

    /// <summary>
    /// A FOUNDATION Fieldbus H1 device: node address, PD tag, device id, identification and blocks. A parameter is
    /// addressed by block tag and relative index, or with an empty tag by its object dictionary index; sub-index 0 is
    /// the whole parameter, n its n-th element. A view read gives the parameters of a block's view in a row.
    /// </summary>
    public sealed class FfH1Device : SimulatedDevice
    {
        private readonly object _lock = new object();

        public FfH1Device(byte address, string pdTag, string deviceId, uint manufacturerId, ushort deviceType, ushort deviceRevision)
            : base(address)
        {
            PdTag = pdTag;
            DeviceId = deviceId;
            ManufacturerId = manufacturerId;
            DeviceType = deviceType;
            DeviceRevision = deviceRevision;
        }

        public string PdTag { get; private set; }
        public string DeviceId { get; private set; }
        public uint ManufacturerId { get; private set; }
        public ushort DeviceType { get; private set; }
        public ushort DeviceRevision { get; private set; }
        public uint OrdinalNumber { get; set; }
        public bool SifConnection { get; set; }
        public ushort ItkVersion { get; set; } = 6;
        public string HardwareRevision { get; set; } = "1";
        public string SoftwareRevision { get; set; } = "1.0";
        public uint CompatibilityRevision { get; set; } = 1;
        public byte CapabilityLevel { get; set; } = 1;
        public ushort FdVersion { get; set; } = 1;

        public List<FfBlock> Blocks { get; } = new List<FfBlock>();

        /// <summary>The value of a parameter (all its elements), or null.</summary>
        public byte[] GetParameter(string blockTag, uint relativeIndex)
        {
            lock (_lock)
            {
                FfBlock block = Blocks.FirstOrDefault(b => b.Tag == blockTag);
                return block != null && block.Parameters.TryGetValue(relativeIndex, out FfParameter parameter) ? parameter.Value : null;
            }
        }

        /// <summary>Reads, writes or view-reads a parameter; returns the service error and the data read.</summary>
        internal int Transfer(string operation, string blockTag, uint index, uint subIndex, byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            lock (_lock)
            {
                FfBlock block;
                uint relative;
                if (string.IsNullOrEmpty(blockTag))
                {
                    block = Blocks.Where(b => b.StartIndex <= index).OrderByDescending(b => b.StartIndex).FirstOrDefault();
                    relative = block != null ? index - block.StartIndex : 0;
                }
                else
                {
                    List<FfBlock> tagged = Blocks.Where(b => b.Tag == blockTag).ToList();
                    if (tagged.Count > 1)
                    {
                        return ServiceError.TransferDuplicateBlockTag;
                    }

                    block = tagged.FirstOrDefault();
                    relative = index;
                }

                if (block == null)
                {
                    return ServiceError.TransferParameterCheck;
                }

                if (operation == "VIEW_READ")
                {
                    if (!block.Views.TryGetValue(relative, out uint[] members))
                    {
                        return ServiceError.TransferInvalidIndexSubIndex;
                    }

                    reply = members.SelectMany(m => block.Parameters[m].Value).ToArray();
                    return ServiceError.Success;
                }

                if (!block.Parameters.TryGetValue(relative, out FfParameter parameter) || subIndex > parameter.Elements.Length)
                {
                    return ServiceError.TransferParameterCheck;
                }

                switch (operation)
                {
                    case "READ":
                        reply = subIndex == 0 ? parameter.Value : (byte[])parameter.Elements[subIndex - 1].Clone();
                        return ServiceError.Success;
                    case "WRITE":
                        if (!parameter.Writable)
                        {
                            return ServiceError.TransferDataNeverWritable;
                        }

                        byte[] current = subIndex == 0 ? parameter.Value : parameter.Elements[subIndex - 1];
                        if (data == null || data.Length != current.Length)
                        {
                            return ServiceError.TransferInvalidSendData;
                        }

                        if (subIndex == 0)
                        {
                            int offset = 0;
                            foreach (byte[] element in parameter.Elements)
                            {
                                Array.Copy(data, offset, element, 0, element.Length);
                                offset += element.Length;
                            }
                        }
                        else
                        {
                            parameter.Elements[subIndex - 1] = (byte[])data.Clone();
                        }

                        return ServiceError.Success;
                    default:
                        return ServiceError.TransferInvalidSendData;
                }
            }
        }
    }
}

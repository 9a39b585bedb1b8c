// Stand-in for Velledex.FoundationFieldbus (the maker's managed FF library): field devices, their FBAP VFD and blocks.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Velledex.FoundationFieldbus
{
    /// <summary>A device on a segment's live list.</summary>
    public interface IPhysicalDevice
    {
        /// <summary>The device id (32 characters).</summary>
        string DeviceId { get; }

        /// <summary>The node address on the segment.</summary>
        byte Address { get; }
    }

    /// <summary>A field device.</summary>
    public class Device : Node, IPhysicalDevice
    {
        internal Device(byte address, string deviceId)
        {
            Address = address;
            DeviceId = deviceId;
        }

        public string DeviceId { get; }

        public byte Address { get; }

        /// <summary>The function block application VFD, which holds the blocks and their object dictionary.</summary>
        public Vfd FbapVfd => new Vfd(this);

        /// <summary>A live list entry as the server writes it: "address:deviceId".</summary>
        internal static Device Parse(string entry)
        {
            var parts = entry.Split(new[] { ':' }, 2);
            return new Device(byte.Parse(parts[0], CultureInfo.InvariantCulture), parts[1]);
        }
    }

    /// <summary>
    /// The function block application VFD of a device: reads and writes of its object dictionary by index, checked
    /// by the device against each entry; a refused access throws FieldbusException with the FMS error class, code
    /// and additional code ("Class n SubClass m Code k").
    /// </summary>
    public class Vfd : Node
    {
        private readonly Device _device;

        internal Vfd(Device device)
        {
            _device = device;
        }

        /// <summary>The blocks of the VFD.</summary>
        public override ReadOnlyCollection<Node> Children
        {
            get
            {
                var entries = Request("BLOCKS").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new ReadOnlyCollection<Node>(entries.Select(e => (Node)Block.Parse(e)).ToList());
            }
        }

        /// <summary>The whole object at the index.</summary>
        public byte[] ReadFromIndex(int index) => ReadFromIndex(index, 0);

        /// <summary>The object at the index, or one element of it (subIndex 1..n); 0 reads the whole object.</summary>
        public byte[] ReadFromIndex(int index, int subIndex) =>
            ServerLink.Bytes(Request(string.Format(CultureInfo.InvariantCulture, "READ {0} {1}", index, subIndex)));

        public void WriteToIndex(int index, int subIndex, byte[] data) =>
            Request(string.Format(CultureInfo.InvariantCulture, "WRITE {0} {1} {2}", index, subIndex, ServerLink.Hex(data ?? new byte[0])));

        /// <summary>
        /// Object descriptions of the object dictionary from startIndex (0: the OD description itself). With
        /// allAttributes every description from startIndex to the end, else the one at startIndex; longForm adds
        /// each object's name.
        /// </summary>
        public byte[] GetOd1(int startIndex, bool allAttributes, bool longForm) =>
            ServerLink.Bytes(Request(string.Format(CultureInfo.InvariantCulture, "GETOD {0} {1} {2}", startIndex, allAttributes ? 1 : 0, longForm ? 1 : 0)));

        private string Request(string command)
        {
            var space = command.IndexOf(' ');
            var line = space < 0 ? command + " " + _device.DeviceId : command.Substring(0, space) + " " + _device.DeviceId + command.Substring(space);
            return Fieldbus.Instance.Request(line);
        }
    }

    /// <summary>A block of a VFD, at its directory index (its first index in the object dictionary).</summary>
    public class Block : Node
    {
        private readonly char _kind;

        private Block(int directoryIndex, char kind)
        {
            DirectoryIndex = directoryIndex;
            _kind = kind;
        }

        public int DirectoryIndex { get; }

        public bool IsResourceBlock() => _kind == 'R';

        /// <summary>A block entry as the server writes it: "directoryIndex:kind" (R resource, T transducer, F function).</summary>
        internal static Block Parse(string entry) => new Block(int.Parse(entry.Substring(0, entry.Length - 2), CultureInfo.InvariantCulture), entry[entry.Length - 1]);
    }
}

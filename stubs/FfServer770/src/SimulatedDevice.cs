// Stand-in for a Foundation Fieldbus field device on the 770 server's H1 segment: its blocks and object dictionary,
// and the FMS answers computed from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FfServer770
{
    /// <summary>
    /// One simulated field device: a resource block at directory index 1000 (MANUFAC_ID, DEV_TYPE and DEV_REV at +10,
    /// +11, +12, big-endian), a transducer block at 1100 and an AI block at 1200. Each object dictionary entry has its
    /// elements' sizes and access rights; reads and writes are checked against the entry and refused with the FMS
    /// error class, code and additional code an FF device gives.
    /// </summary>
    public sealed class SimulatedDevice
    {
        /// <summary>FMS error classes and codes used by the checks.</summary>
        public const byte ClassAccess = 6, ClassOther = 8;
        public const byte ObjectAccessDenied = 3, ObjectNonExistent = 7, TypeConflict = 8, AccessToElementUnsupported = 10;
        public const byte ExceedsParameterLimits = 2;

        private const byte ModeOos = 0x80, ModeMan = 0x10, ModeAuto = 0x08;

        private readonly object _lock = new object();
        private readonly SortedDictionary<int, Entry> _od = new SortedDictionary<int, Entry>();
        private readonly List<KeyValuePair<int, char>> _blocks = new List<KeyValuePair<int, char>>();

        /// <param name="address">Node address on the segment.</param>
        /// <param name="serial">Makes the device id unique: "{manufacturer:X6}{type:X4}-SIM-{serial:D17}".</param>
        public SimulatedDevice(byte address, string tag, uint manufacturerId, ushort deviceType, byte revision, uint serial)
        {
            Address = address;
            Tag = tag;
            DeviceId = string.Format(CultureInfo.InvariantCulture, "{0:X6}{1:X4}-SIM-{2:D17}", manufacturerId, deviceType, serial);
            AddBlock(1000, 'R', "RESOURCE", ModeOos | ModeAuto);
            Add(1010, "MANUFAC_ID", false, false, BigEndian(manufacturerId, 4));
            Add(1011, "DEV_TYPE", false, false, BigEndian(deviceType, 2));
            Add(1012, "DEV_REV", false, false, new[] { revision });
            AddBlock(1100, 'T', "TRANSDUCER", ModeOos | ModeAuto);
            AddBlock(1200, 'F', "AI", ModeOos | ModeMan | ModeAuto);
            Add(1208, "OUT", false, false, new byte[] { 0x80, 0x41, 0xC8, 0x00, 0x00 }, 1, 4); // status good, 25.0
        }

        public byte Address { get; }

        public string Tag { get; }

        public string DeviceId { get; }

        /// <summary>Blocks as "directoryIndex:kind" (R resource, T transducer, F function block).</summary>
        internal string BlockList() => string.Join(" ", _blocks.Select(b => b.Key.ToString(CultureInfo.InvariantCulture) + ":" + b.Value));

        /// <summary>The object, or one element of it (subIndex 1..n); null and the FMS error when refused.</summary>
        internal byte[] Read(int index, int subIndex, out byte[] fmsError)
        {
            lock (_lock)
            {
                Entry entry;
                fmsError = null;
                if (!_od.TryGetValue(index, out entry))
                {
                    fmsError = Fms(ClassAccess, ObjectNonExistent);
                    return null;
                }
                if (subIndex == 0)
                {
                    return (byte[])entry.Value.Clone();
                }
                if (entry.Sizes.Length == 1 || subIndex < 0 || subIndex > entry.Sizes.Length)
                {
                    fmsError = Fms(ClassAccess, AccessToElementUnsupported);
                    return null;
                }
                return entry.Value.Skip(entry.Offset(subIndex)).Take(entry.Sizes[subIndex - 1]).ToArray();
            }
        }

        /// <summary>Writes the object or one element; the FMS error when refused, else null.</summary>
        internal byte[] Write(int index, int subIndex, byte[] data)
        {
            lock (_lock)
            {
                Entry entry;
                if (!_od.TryGetValue(index, out entry))
                {
                    return Fms(ClassAccess, ObjectNonExistent);
                }
                if (subIndex < 0 || subIndex > entry.Sizes.Length || (subIndex > 0 && entry.Sizes.Length == 1))
                {
                    return Fms(ClassAccess, AccessToElementUnsupported);
                }
                // of MODE_BLK only the target (element 1) is written; the actual mode follows it
                if (!entry.Writable || (entry.Name == "MODE_BLK" && subIndex > 1))
                {
                    return Fms(ClassAccess, ObjectAccessDenied);
                }
                if (data.Length != (subIndex == 0 ? entry.Value.Length : entry.Sizes[subIndex - 1]))
                {
                    return Fms(ClassAccess, TypeConflict);
                }
                if (entry.Name == "MODE_BLK")
                {
                    var target = data[0];
                    var permitted = entry.Value[2];
                    if (target == 0 || (target & (target - 1)) != 0 || (target & permitted) != target)
                    {
                        return Fms(ClassOther, 0, ExceedsParameterLimits);
                    }
                    entry.Value[0] = entry.Value[1] = target;
                    return null;
                }
                Array.Copy(data, 0, entry.Value, entry.Offset(subIndex), data.Length);
                if (entry.Static)
                {
                    // a static parameter's write counts up the block's static revision (ST_REV, the block's first parameter)
                    var stRev = _od[entry.Block + 1].Value;
                    var rev = (ushort)((stRev[0] << 8 | stRev[1]) + 1);
                    stRev[0] = (byte)(rev >> 8);
                    stRev[1] = (byte)rev;
                }
                return null;
            }
        }

        /// <summary>
        /// Object descriptions from startIndex: index 0 is the description of the object dictionary itself, every
        /// other one is index (2), object code (7 simple variable, 9 record), data type, length, access (1 read,
        /// 2 write), and with longForm the name (length, ASCII). allAttributes: every description from startIndex on.
        /// </summary>
        internal byte[] GetOd(int startIndex, bool allAttributes, bool longForm, out byte[] fmsError)
        {
            lock (_lock)
            {
                fmsError = null;
                if (startIndex != 0 && !_od.ContainsKey(startIndex))
                {
                    fmsError = Fms(ClassAccess, ObjectNonExistent);
                    return null;
                }
                var od = new List<byte>();
                if (startIndex == 0)
                {
                    var first = _od.Keys.First();
                    od.AddRange(new byte[] { 1, 0, 1 });                  // ROM/RAM flag, name length, access protection
                    od.AddRange(BigEndian(1, 2));                         // OD version
                    od.AddRange(BigEndian((uint)first, 2));               // first index of the static OD
                    od.AddRange(BigEndian((uint)(_od.Keys.Last() - first + 1), 2)); // its length
                    if (!allAttributes)
                    {
                        return od.ToArray();
                    }
                }
                foreach (var pair in _od.Where(p => p.Key >= startIndex))
                {
                    var entry = pair.Value;
                    od.AddRange(BigEndian((uint)pair.Key, 2));
                    od.Add((byte)(entry.Sizes.Length > 1 ? 9 : 7));
                    od.Add((byte)(entry.Sizes.Length > 1 ? 0 : entry.Value.Length == 1 ? 5 : entry.Value.Length == 2 ? 6 : entry.Value.Length == 4 ? 7 : 10));
                    od.Add((byte)entry.Value.Length);
                    od.Add((byte)(entry.Writable ? 3 : 1));
                    if (longForm)
                    {
                        od.Add((byte)entry.Name.Length);
                        od.AddRange(Encoding.ASCII.GetBytes(entry.Name));
                    }
                    if (!allAttributes)
                    {
                        break;
                    }
                }
                return od.ToArray();
            }
        }

        private void AddBlock(int directoryIndex, char kind, string tag, byte permittedModes)
        {
            _blocks.Add(new KeyValuePair<int, char>(directoryIndex, kind));
            Add(directoryIndex + 1, "ST_REV", false, false, BigEndian(0, 2));
            Add(directoryIndex + 2, "TAG_DESC", true, true, Encoding.ASCII.GetBytes(tag.PadRight(32)));
            Add(directoryIndex + 3, "STRATEGY", true, true, BigEndian(0, 2));
            Add(directoryIndex + 4, "ALERT_KEY", true, true, new byte[] { 0 });
            Add(directoryIndex + 5, "MODE_BLK", true, false, new[] { ModeAuto, ModeAuto, permittedModes, ModeAuto }, 1, 1, 1, 1);
        }

        private void Add(int index, string name, bool writable, bool isStatic, byte[] value, params int[] sizes)
        {
            _od[index] = new Entry { Name = name, Writable = writable, Static = isStatic, Value = value, Sizes = sizes.Length > 0 ? sizes : new[] { value.Length }, Block = _blocks.Last().Key };
        }

        private static byte[] Fms(byte errorClass, byte errorCode, byte additionalCode = 0) => new[] { errorClass, errorCode, additionalCode };

        private static byte[] BigEndian(uint value, int length)
        {
            var bytes = new byte[length];
            for (int i = length - 1; i >= 0; i--, value >>= 8)
            {
                bytes[i] = (byte)value;
            }
            return bytes;
        }

        /// <summary>One object dictionary entry: a simple variable (one element) or a record.</summary>
        private sealed class Entry
        {
            public string Name;
            public bool Writable;
            public bool Static;
            public byte[] Value;
            public int[] Sizes;
            public int Block;

            public int Offset(int subIndex) => Sizes.Take(Math.Max(subIndex - 1, 0)).Sum();
        }
    }
}

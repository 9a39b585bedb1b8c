// Stand-in for the CDB board's boot loaders (device): the Hornet main CPU boot block and the PIC
// co-processor boot loader on one serial line. Each reply is computed from the request and the
// simulated flash, address and sequence state.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace CdbBootLoader
{
    public sealed class CdbBootLoader : IDisposable
    {
        // Hornet frame: [control 0, receiver, sender, designator, body..., XOR]
        private const byte HornetControl = 0x00;
        private const byte HostAddress = 240;
        private const byte TemporaryAddress = 0;
        private const int PageSize = 128;

        // PIC frame: [0x11, 0x01, command, length lo, length hi, payload..., XOR]
        private const byte PicControl = 0x11;
        private const byte PicAddress = 0x01;
        private const int PicInstructionsPerPage = 512;
        private const int PicPageBytes = PicInstructionsPerPage * 3;
        private const uint PicFlashWords = (64u << 10) / 3 * 2;
        private const uint PicConfigStart = 0xF80000;
        private const int PicConfigWords = 8;

        private static readonly Dictionary<byte, int> HornetBodyLength = new Dictionary<byte, int>
        {
            { 1, 0 }, { 2, 1 }, { 3, 0 }, { 4, 5 }, { 6, 0 }, { 8, 9 }, { 9, 4 + PageSize }, { 10, 0 }, { 42, 0 }
        };

        private readonly SerialPort _port;
        private readonly Thread _thread;
        private readonly List<byte> _rx = new List<byte>();
        private readonly object _lock = new object();

        // Hornet state
        private readonly Dictionary<uint, byte[]> _hornetFlash = new Dictionary<uint, byte[]>();
        private bool _sequenceActive;
        private uint _sequenceStart, _sequenceEnd;

        // PIC state
        private readonly Dictionary<uint, uint> _picProgram = new Dictionary<uint, uint>();
        private readonly Dictionary<uint, uint> _picConfig = new Dictionary<uint, uint>();

        /// <summary>
        /// Flash, address and sequence state live only in this object's dictionaries and fields, so
        /// every new instance starts from the same fixed contents: the low domain's first page
        /// holds bytes 0 to 127 and is active, the rest of the Hornet flash reads as erased, and
        /// the PIC holds only its boot vector at word 0. A real board's flash instead keeps
        /// whatever was last programmed into it.
        /// </summary>
        public CdbBootLoader(string devicePath)
        {
            HornetAddress = TemporaryAddress;
            // the application in the low domain; the high domain erased
            WriteHornet(LowDomain, Enumerable.Range(0, PageSize).Select(i => (byte) i).ToArray());
            ActiveDomain = LowDomain;
            _picProgram[0] = PicBootVector;

            _port = new SerialPort(devicePath, 115200, Parity.None, 8, StopBits.One) { ReadTimeout = SerialPort.InfiniteTimeout };
            _port.Open();
            _thread = new Thread(Run) { IsBackground = true, Name = "CdbBootLoader" };
            _thread.Start();
        }

        // Hornet identity: boot block 6.9 on an ST flash part (domains 0x10020000 / 0x10220000, 1536 KiB)
        public byte HornetAddress { get; private set; }
        public byte BootRevMajor { get; set; } = 6;
        public byte BootRevMinor { get; set; } = 9;
        public byte FlashMakerId { get; set; } = 0x20;
        public byte FlashLockStatus { get; set; }
        public uint LowDomain => 0x10020000;
        public uint HighDomain => 0x10220000;
        public uint DomainSize => 1536 * 1024;
        /// <summary>Domain whose application the boot block starts (set by a good Terminate Download).</summary>
        public uint ActiveDomain { get; private set; }
        public int HornetAborts { get; private set; }

        // PIC identity: dsPIC33FJ64GP804, boot block revision 1
        public ushort PicDeviceId { get; set; } = 0x061F;
        public byte PicProcessorId { get; set; } = 3;
        public byte PicBootBlockRevision { get; set; } = 1;
        public bool PicWriteProtected { get; set; }
        public uint PicBootVector => 0x040C00;
        public int PicResets { get; private set; }

        /// <summary>Erase of a domain takes this long before Initiate Download is answered.</summary>
        public int EraseTimeMs { get; set; } = 50;

        /// <summary>Bytes of the Hornet flash from address (0xFF where erased).</summary>
        public byte[] ReadHornet(uint address, int count)
        {
            lock (_lock)
            {
                var data = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    uint a = address + (uint) i;
                    data[i] = _hornetFlash.TryGetValue(a - a % PageSize, out var page) ? page[a % PageSize] : (byte) 0xFF;
                }
                return data;
            }
        }

        /// <summary>PIC program memory instruction at a word address (0xFFFFFF where erased).</summary>
        public uint ReadPicInstruction(uint wordAddress)
        {
            lock (_lock)
            {
                return _picProgram.TryGetValue(wordAddress, out var v) ? v : 0xFFFFFF;
            }
        }

        public uint ReadPicConfig(uint address)
        {
            lock (_lock)
            {
                return _picConfig.TryGetValue(address, out var v) ? v : 0xFFFFFF;
            }
        }

        public void Dispose()
        {
            try { _port.Close(); } catch (Exception) { }
            _thread.Join(2000);
        }

        private void Run()
        {
            var buffer = new byte[4096];
            while (true)
            {
                int n;
                try
                {
                    n = _port.Read(buffer, 0, buffer.Length);
                }
                catch (Exception)
                {
                    if (!_port.IsOpen) return;
                    continue;
                }
                lock (_lock)
                {
                    _rx.AddRange(buffer.Take(n));
                    while (TryFrame()) { }
                }
            }
        }

        /// <summary>Takes one whole frame off the receive buffer and answers it; false when more bytes are needed.</summary>
        private bool TryFrame()
        {
            if (_rx.Count == 0) return false;
            int length;
            if (_rx[0] == HornetControl)
            {
                if (_rx.Count < 4) return false;
                if (!HornetBodyLength.TryGetValue(_rx[3], out var body))
                {
                    _rx.RemoveAt(0);
                    return true;
                }
                length = 4 + body + 1;
            }
            else if (_rx[0] == PicControl)
            {
                if (_rx.Count < 5) return false;
                length = 5 + (_rx[3] | _rx[4] << 8) + 1;
            }
            else
            {
                _rx.RemoveAt(0);
                return true;
            }
            if (_rx.Count < length) return false;
            var frame = _rx.Take(length).ToArray();
            _rx.RemoveRange(0, length);
            if (frame.Aggregate((byte) 0, (x, b) => (byte) (x ^ b)) != 0)
            {
                if (frame[0] == PicControl) Send(new byte[] { 0x00 });   // PIC: NACK; Hornet: no answer
                return true;
            }
            if (frame[0] == HornetControl)
                Hornet(frame);
            else
                Pic(frame);
            return true;
        }

        private void Send(byte[] data)
        {
            try { _port.Write(data, 0, data.Length); } catch (Exception) { }
        }

        private void HornetReply(byte designator, params byte[] body)
        {
            var frame = new List<byte> { HornetControl, HostAddress, HornetAddress, designator };
            frame.AddRange(body);
            frame.Add(frame.Aggregate((byte) 0, (x, b) => (byte) (x ^ b)));
            Send(frame.ToArray());
        }

        private static uint BigEndian(byte[] data, int offset)
        {
            return (uint) (data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        private void Hornet(byte[] frame)
        {
            byte receiver = frame[1], designator = frame[3];
            var body = frame.Skip(4).Take(frame.Length - 5).ToArray();
            if (designator == 1 && receiver == TemporaryAddress)
            {
                // address poll: the boot block answers at its temporary address, waiting for Set Address
                HornetAddress = TemporaryAddress;
                HornetReply(0x81);
                return;
            }
            if (receiver != HornetAddress) return;
            switch (designator)
            {
                case 2:
                    HornetReply(0x82, 0);
                    HornetAddress = body[0];
                    break;
                case 3:
                    // boot block revision, system RAM, other RAM, system ROM, programmable EPROM, clock (x 4 MHz), bus width
                    HornetReply(0x83, BootRevMajor, BootRevMinor, 1, 0, 1, 1, 4, 16);
                    break;
                case 6:
                    HornetReply(0x86, FlashMakerId, 0x88, 0x0E, 0x01, FlashLockStatus);
                    break;
                case 4:
                    HornetReply(0x84, ReadHornetUnlocked(BigEndian(body, 0), 16));
                    break;
                case 8:
                    HornetReply(0x88, InitiateDownload(BigEndian(body, 0), BigEndian(body, 4), body[8] != 0));
                    break;
                case 9:
                    HornetReply(0x89, DownloadPage(BigEndian(body, 0), body.Skip(4).ToArray()));
                    break;
                case 10:
                    byte status = TerminateDownload();
                    if (status == 0)
                        HornetReply(0x8A);
                    else
                        HornetReply(0xCA, status);
                    break;
                case 42:
                    _sequenceActive = false;
                    HornetAborts++;
                    HornetReply(0xAA);
                    break;
            }
        }

        private byte[] ReadHornetUnlocked(uint address, int count)
        {
            var data = new byte[count];
            for (int i = 0; i < count; i++)
            {
                uint a = address + (uint) i;
                data[i] = _hornetFlash.TryGetValue(a - a % PageSize, out var page) ? page[a % PageSize] : (byte) 0xFF;
            }
            return data;
        }

        private void WriteHornet(uint address, byte[] page)
        {
            _hornetFlash[address] = page;
        }

        private byte InitiateDownload(uint start, uint end, bool erase)
        {
            if (_sequenceActive) return 4;                                  // sequence already active
            if (start != LowDomain && start != HighDomain) return 2;        // invalid sector
            if (end < start || end - start + 1 > DomainSize) return 1;      // too big for ROM
            if (FlashLockStatus != 0) return 3;                             // write protected
            if (erase)
            {
                foreach (var page in _hornetFlash.Keys.Where(a => a >= start && a <= end).ToList())
                    _hornetFlash.Remove(page);
                Thread.Sleep(EraseTimeMs);
            }
            if (ActiveDomain == start) ActiveDomain = 0;
            _sequenceActive = true;
            _sequenceStart = start;
            _sequenceEnd = end;
            return 0;
        }

        private byte DownloadPage(uint address, byte[] data)
        {
            if (!_sequenceActive) return 5;                                                     // not initiated
            if (address < _sequenceStart || address + PageSize - 1 > _sequenceEnd || (address - _sequenceStart) % PageSize != 0)
                return 3;                                                                       // invalid sector
            if (_hornetFlash.ContainsKey(address)) return 2;                                    // write failed: not erased
            WriteHornet(address, data);
            return 0;
        }

        private byte TerminateDownload()
        {
            if (!_sequenceActive) return 5;                                                     // not active
            var pages = _hornetFlash.Keys.Where(a => a >= _sequenceStart && a <= _sequenceEnd).OrderBy(a => a).ToList();
            for (int i = 0; i < pages.Count; i++)
                if (pages[i] != _sequenceStart + (uint) (i * PageSize)) return 1;              // a page is missing
            if (pages.Count == 0) return 1;
            var image = pages.SelectMany(a => _hornetFlash[a]).ToArray();
            ushort check = Fletcher(image, 2);
            if (image[0] != check >> 8 || image[1] != (check & 0xFF)) return 6;                // checksum bad
            _sequenceActive = false;
            ActiveDomain = _sequenceStart;
            return 0;
        }

        /// <summary>The image's Fletcher check bytes (stored in its first two bytes) over the bytes from offset on.</summary>
        private static ushort Fletcher(byte[] data, int offset)
        {
            int sum1 = 0;
            long sum2 = 0;
            for (int i = offset; i < data.Length; i++)
            {
                sum1 += data[i];
                sum2 += sum1;
            }
            sum2 = ((sum2 + sum1) & 0xFF);
            sum2 = 0x0100 - sum2;
            sum1 = (int) ((sum1 + sum2) & 0xFF);
            sum1 = (0x0100 - sum1) & 0xFF;
            return (ushort) ((sum2 * 0x0100 + sum1) & 0xFFFF);
        }

        private void Pic(byte[] frame)
        {
            byte command = frame[2];
            var payload = frame.Skip(5).Take(frame.Length - 6).ToArray();
            uint address = payload.Length >= 3 ? (uint) (payload[0] | payload[1] << 8 | payload[2] << 16) : 0;
            switch (command)
            {
                case 9:
                    // device id lo/hi, revision, processor id in the high nibble of byte 5, boot block revision in byte 8
                    Send(new byte[] { (byte) PicDeviceId, (byte) (PicDeviceId >> 8), 0x03, 0x00, 0x00, (byte) (PicProcessorId << 4), 0x00, 0x00, PicBootBlockRevision });
                    break;
                case 2:
                    var page = new byte[PicPageBytes];
                    for (int i = 0; i < PicInstructionsPerPage; i++)
                    {
                        uint v = _picProgram.TryGetValue(address + (uint) i * 2, out var w) ? w : 0xFFFFFF;
                        page[i * 3] = (byte) (v >> 16);
                        page[i * 3 + 1] = (byte) (v >> 8);
                        page[i * 3 + 2] = (byte) v;
                    }
                    Send(page);
                    break;
                case 3:
                    Send(new[] { WriteProgramPage(address, payload.Skip(3).ToArray()) ? (byte) 0x01 : (byte) 0x00 });
                    break;
                case 7:
                    bool ok = payload.Length == 6 && address >= PicConfigStart && address < PicConfigStart + PicConfigWords * 2 && address % 2 == 0;
                    if (ok) _picConfig[address] = (uint) (payload[3] | payload[4] << 8 | payload[5] << 16);
                    Send(new[] { ok ? (byte) 0x01 : (byte) 0x00 });
                    break;
                case 8:
                    PicResets++;
                    break;
            }
        }

        private bool WriteProgramPage(uint address, byte[] data)
        {
            if (PicWriteProtected || data.Length != PicPageBytes) return false;
            if (address % (PicInstructionsPerPage * 2) != 0 || address + PicInstructionsPerPage * 2 > PicFlashWords) return false;
            var values = Enumerable.Range(0, PicInstructionsPerPage)
                .Select(i => (uint) (data[i * 3] | data[i * 3 + 1] << 8 | data[i * 3 + 2] << 16)).ToArray();
            // the boot loader keeps its reset vector: a page 0 that would replace it is refused
            if (address == 0 && values[0] != PicBootVector) return false;
            for (int i = 0; i < values.Length; i++)
            {
                uint wordAddress = address + (uint) i * 2;
                if (values[i] == 0xFFFFFF) _picProgram.Remove(wordAddress);
                else _picProgram[wordAddress] = values[i];
            }
            return true;
        }
    }
}

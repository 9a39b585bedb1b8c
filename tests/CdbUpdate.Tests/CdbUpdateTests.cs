/*
 * Runs CdbUpdateMgr's download, abort and boot-block checks against the board's boot loaders,
 * which listen on one end of a pty pair while the manager is given the other end through COM_PORT.
 * The fixture is shared by the BootLoader collection and the manager is a single instance. Every
 * test therefore restores what it changes on the board and unhooks its event handlers in finally
 * blocks. Images are built in memory: a 1000-byte Hornet image and a PIC Intel HEX stream whose
 * records HexRecord writes with their checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ModbusDevice;
using Velledex.CdbServices.CdbUpdateImplementation;
using Velledex.CdbServices.CdbUpdateInterfaces;
using Xunit;

namespace CdbUpdate.Tests
{
    /// <summary>
    /// The board's boot loaders (stubs/CdbBootLoader) on the device end of a socat pty pair; the
    /// update manager (a process-wide single instance) opens the other end. There is no GPIO chip
    /// here, so the board restart fails and the loaders are reached as they are.
    /// </summary>
    public sealed class BootLoaderFixture : IDisposable
    {
        public BootLoaderFixture()
        {
            Pty = new PtyPair();
            Board = new CdbBootLoader.CdbBootLoader(Pty.DevicePath);
            Manager = CdbUpdateMgr.InvokeSingleInstance(null, new Dictionary<string, object> { { "COM_PORT", Pty.PortPath } });
        }

        public PtyPair Pty { get; }
        public CdbBootLoader.CdbBootLoader Board { get; }
        public CdbUpdateMgr Manager { get; }

        public void Dispose()
        {
            // The board goes before the pty pair it listens on; the process-wide manager is left
            // as it is.
            Board.Dispose();
            Pty.Dispose();
        }
    }

    [CollectionDefinition("BootLoader")]
    public class BootLoaderCollection : ICollectionFixture<BootLoaderFixture> { }

    [Collection("BootLoader")]
    public class CdbUpdateTests
    {
        private readonly BootLoaderFixture _f;

        public CdbUpdateTests(BootLoaderFixture fixture)
        {
            _f = fixture;
        }

        // Hornet image: 8 pages of 128 bytes once padded
        private static byte[] HornetImage() => Enumerable.Range(0, 1000).Select(i => (byte) (i * 7 + 3)).ToArray();

        private static string HexRecord(int type, int address, params byte[] data)
        {
            // Intel HEX record layout: byte count, 16-bit address high byte first, record type,
            // then the data and a checksum.
            var bytes = new List<byte> { (byte) data.Length, (byte) (address >> 8), (byte) address, (byte) type };
            bytes.AddRange(data);
            // Two's complement of the byte sum, so all bytes of the record add to 0 mod 256; for
            // HexRecord(1, 0) the sum is 1 and the checksum 0xFF, giving :00000001FF.
            bytes.Add((byte) (-bytes.Sum(b => b) & 0xFF));
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        // PIC image: instructions (low, high, upper, phantom) at word 0.. and word 0x400 (page 1),
        // two configuration words at 0xF80000
        private static Stream PicHex()
        {
            var hex = new StringBuilder();
            // Byte addresses are twice the word address, so the second group of four bytes is word
            // 2 and reads back low byte first as 0x332211; the group at word 0 must not replace
            // the loader's own boot vector.
            hex.AppendLine(HexRecord(0, 0x0000, 0x00, 0x02, 0x04, 0x00, 0x11, 0x22, 0x33, 0x00, 0x44, 0x55, 0x66, 0x00));
            hex.AppendLine(HexRecord(0, 0x0800, 0xAA, 0xBB, 0x0C, 0x00));
            // Type 4 sets the upper address bits to 0x01F0, so the next record starts at byte
            // address 0x01F00000, which is word 0xF80000.
            hex.AppendLine(HexRecord(4, 0x0000, 0x01, 0xF0));
            hex.AppendLine(HexRecord(0, 0x0000, 0xCF, 0x00, 0x00, 0x00, 0x83, 0x00, 0x00, 0x00));
            hex.AppendLine(HexRecord(1, 0x0000));
            return new MemoryStream(Encoding.ASCII.GetBytes(hex.ToString()));
        }

        /// <summary>
        /// The high domain when given the low one, else the low domain.
        /// </summary>
        private uint OtherDomain(uint domain) => domain == _f.Board.LowDomain ? _f.Board.HighDomain : _f.Board.LowDomain;

        [Fact]
        public void Download_FlashesPicThenHornetAndReportsProgress()
        {
            var progress = new List<uint>();
            EventHandler<DownloadProgressUpdateArgs> onProgress = (s, e) => progress.Add(e.Percent);
            // A successful download switches the active domain to the other one and erases this
            // one.
            uint before = _f.Board.ActiveDomain;
            _f.Manager.evDownloadProgressUpdate += onProgress;
            EStatus status;
            try
            {
                status = _f.Manager.Download(new MemoryStream(HornetImage()), PicHex());
            }
            finally
            {
                _f.Manager.evDownloadProgressUpdate -= onProgress;
            }

            Assert.Equal(EStatus.OK, status);
            // PIC: its own reset vector kept, the image's instructions and configuration words written
            Assert.Equal(_f.Board.PicBootVector, _f.Board.ReadPicInstruction(0));
            Assert.Equal(0x332211u, _f.Board.ReadPicInstruction(2));
            Assert.Equal(0x0CBBAAu, _f.Board.ReadPicInstruction(0x400));
            Assert.Equal(0xCFu, _f.Board.ReadPicConfig(0xF80000));
            // Hornet: the image in the erased domain, accepted by the boot block's checksum; the old one erased
            Assert.Equal(OtherDomain(before), _f.Board.ActiveDomain);
            Assert.Equal(HornetImage().Skip(2), _f.Board.ReadHornet(_f.Board.ActiveDomain + 2, 998));
            // 16 bytes of 0xFF at the old domain's start show it was erased.
            Assert.All(_f.Board.ReadHornet(before, 16), b => Assert.Equal(0xFF, b));
            // progress only rises, PIC first (up to half), then Hornet
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Contains(progress, p => p <= 50);
            Assert.True(progress.Last() >= 95, string.Join(",", progress));
        }

        [Fact]
        public void Download_TakesAPicHexFileEndingInABlankLine()
        {
            // Appending a newline leaves an empty last line, which Download still accepts with OK.
            string hex = new StreamReader(PicHex()).ReadToEnd() + Environment.NewLine;
            Assert.Equal(EStatus.OK, _f.Manager.Download(new MemoryStream(HornetImage()), new MemoryStream(Encoding.ASCII.GetBytes(hex))));
        }

        [Fact]
        public void AbortDuringHornetDownload_KeepsOldApplicationAndReportsAbort()
        {
            uint before = _f.Board.ActiveDomain;
            int aborts = _f.Board.HornetAborts;
            bool abortComplete = false;
            // PIC reports cover up to half, so a report at 60 percent or more falls in the Hornet
            // part and the abort comes mid-Hornet; any later report repeats the call.
            EventHandler<DownloadProgressUpdateArgs> onProgress = (s, e) => { if (e.Percent >= 60) _f.Manager.AbortDownload(); };
            EventHandler onAbortComplete = (s, e) => abortComplete = true;
            _f.Manager.evDownloadProgressUpdate += onProgress;
            _f.Manager.evAbortDownloadComplete += onAbortComplete;
            EStatus status;
            try
            {
                status = _f.Manager.Download(new MemoryStream(HornetImage()), PicHex());
            }
            finally
            {
                _f.Manager.evDownloadProgressUpdate -= onProgress;
                _f.Manager.evAbortDownloadComplete -= onAbortComplete;
            }

            Assert.Equal(EStatus.ERROR_USER_ABORT, status);
            Assert.True(abortComplete);
            // The board counts the aborts it receives; a rise shows the abort reached the Hornet
            // loader.
            Assert.True(_f.Board.HornetAborts > aborts);
            Assert.Equal(before, _f.Board.ActiveDomain);
            // The half-written domain is erased again and the active domain is unchanged, so the
            // old application stays.
            Assert.All(_f.Board.ReadHornet(OtherDomain(before), 128), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void PicRefusingAPage_StopsBeforeHornet()
        {
            uint before = _f.Board.ActiveDomain;
            // With PIC writes refused, an unchanged active domain shows the Hornet part never
            // started; the flag is cleared in finally for the other tests.
            _f.Board.PicWriteProtected = true;
            try
            {
                Assert.Equal(EStatus.ERR_NEG_ACK, _f.Manager.Download(new MemoryStream(HornetImage()), PicHex()));
            }
            finally
            {
                _f.Board.PicWriteProtected = false;
            }
            Assert.Equal(before, _f.Board.ActiveDomain);
        }

        [Theory]
        [InlineData(1, EStatus.OK)]
        [InlineData(2, EStatus.ERR_BOOT_BLOCK_VERSION_NOT_SUPPORTED)]
        public void CheckPicBootBlkVersion_AcceptsOnlyRevisionOne(byte revision, EStatus expected)
        {
            // Revision 1 is accepted and 2 refused; the shared board is set back to 1 afterwards.
            _f.Board.PicBootBlockRevision = revision;
            try
            {
                Assert.Equal(expected, _f.Manager.CheckPicBootBlkVersion());
            }
            finally
            {
                _f.Board.PicBootBlockRevision = 1;
            }
        }
    }
}

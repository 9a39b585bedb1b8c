/*
 * Tests of FfLibImplementation on the simulated segment. Each instance subscribes to node,
 * static-data and upload events before Initialize, so none are missed. It then initializes the
 * stack as host at 0xF8 and blocks until two device uploads complete. Node and static-data events
 * collect in _events, and NextEvent takes them in arrival order. Tests read and write object
 * dictionary entries, restart or move devices, and check the results and events; Dispose shuts the
 * stack down.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.CdbServices.FfLib.Implementation;
using Velledex.CdbServices.FfLib.Interfaces;
using Xunit;

namespace FfLib.Tests
{
    // The FF stack (098) on the simulated segment of the libFfLib stand-in: the handheld as host,
    // PT-101 at 0x20 and TT-201 (link master capable) at 0x21.
    // One stack session a process, so the tests run one after another.
    [CollectionDefinition("FfStack", DisableParallelization = true)]
    public class FfStackCollection { }

    [Collection("FfStack")]
    public class FfStackTests : IDisposable
    {
        private const string Pt101 = "0011510007-SIM-00000000000001001";
        private const string Tt201 = "0003020C01-SIM-00000000000002002";
        /// <summary>
        /// Starting object dictionary indexes of PT-101's resource block and AI block; parameters
        /// are addressed as a start plus an offset.
        /// </summary>
        private const ushort ResourceBlock = 1000;
        private const ushort AiBlock = 1200;
        private const int Timeout = 10000;

        private readonly FfLibImplementation _ffLib;
        private readonly BlockingCollection<object> _events = new BlockingCollection<object>();
        /// <summary>
        /// Set when the second upload completes, once both simulated field devices are known.
        /// </summary>
        private readonly ManualResetEventSlim _uploaded = new ManualResetEventSlim();
        private int _uploads;

        public FfStackTests()
        {
            _ffLib = new FfLibImplementation(new FfLibConfigurationData { { FfLibConfig.ComPort, 1 } });
            _ffLib.EhNewNodeEvent += (s, e) => _events.Add(e);
            _ffLib.EBlockStaticDataChanged += (s, e) => _events.Add(e);
            _ffLib.EhDeviceUploadComplete += (s, e) =>
            {
                // Interlocked, so concurrent handlers cannot lose an increment; only the count
                // reaching exactly 2 sets the event.
                if (Interlocked.Increment(ref _uploads) == 2) _uploaded.Set();
            };
            _ffLib.Initialize(new InitializeSpecifier(0xF8, "HANDHELD", "HANDHELD-SIM-0000000000000000001"));
            Assert.True(_uploaded.Wait(Timeout), "devices were not uploaded");
        }

        public void Dispose()
        {
            _ffLib.Shutdown();
        }

        /// <summary>
        /// Takes buffered events in order until one of type T passes match, or Timeout elapses.
        /// Every event skipped on the way is consumed, so a later call cannot see it. Returns null
        /// on timeout.
        /// </summary>
        private T NextEvent<T>(Func<T, bool> match) where T : class
        {
            var end = DateTime.UtcNow.AddMilliseconds(Timeout);
            // The remaining time is recomputed on each pass and clamped at 0, because a negative
            // timeout other than -1 makes TryTake throw. With 0, an expired deadline only takes
            // what is already queued.
            while (_events.TryTake(out var e, Math.Max(0, (int) (end - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (e is T t && match(t)) return t;
            }
            return null;
        }

        [Fact]
        public void Initialize_LiveListAndObjectDictionaryReadWrite()
        {
            var liveList = _ffLib.GetLiveList();
            Assert.Equal(FflibErrorCodes.Success, liveList.FfLibStatus);
            Assert.Equal(new[] { "PT-101", "TT-201", "HANDHELD" }, liveList.LiveList.Select(e => e.Tag));
            // Addresses follow the same order as the tags: PT-101 at 0x20, TT-201 at 0x21, the
            // handheld at 0xF8.
            Assert.Equal(new byte[] { 0x20, 0x21, 0xF8 }, liveList.LiveList.Select(e => e.NodeAddress));
            Assert.False(liveList.IsDcsPresent);

            var info = _ffLib.GetDeviceInfo(new DeviceInfoSpecifier(Tt201));
            Assert.Equal((0x000302u, (ushort) 0x0C01, (byte) 2), (info.ManufacturerId, info.DeviceType, info.DeviceRev));

            var blocks = _ffLib.GetBlockList(new BlockListSpecifier(Pt101));
            Assert.Equal(new uint[] { 1000, 1100, 1200 }, blocks.BlockList.Select(b => b.BlockStartingOdIndex));

            // TAG_DESC of the AI block: written, then read back
            var tagDesc = Encoding.ASCII.GetBytes("FLOW LOOP 7".PadRight(32));
            var write = _ffLib.WriteParameter(new WriteSpecifier(Pt101, AiBlock + 2, 0, tagDesc, VfdEnum.Active));
            Assert.Equal(FflibErrorCodes.Success, write.FfLibStatus);
            Assert.Null(write.CnfErrorResponse);

            var read = _ffLib.ReadParameter(new ReadSpecifier(Pt101, AiBlock + 2, 0, VfdEnum.Active));
            Assert.Equal(FflibErrorCodes.Success, read.FfLibStatus);
            Assert.Equal(tagDesc, read.ResponseData);
        }

        [Fact]
        public void StaticWriteOnWatchedBlock_RaisesBlockStaticDataChanged()
        {
            Assert.Equal(FflibErrorCodes.Success, _ffLib.StartStopFunctionBlockBackgroundReadTask(
                new StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier(Pt101, 2, true, false, 100)));

            // The background read task was started for block 2 above, and this write is expected
            // to raise EventNewBlockStaticRevSpecifier for that block.
            _ffLib.WriteParameter(new WriteSpecifier(Pt101, AiBlock + 4, 0, new byte[] { 9 }, VfdEnum.Active));

            var changed = NextEvent<EventNewBlockStaticRevSpecifier>(e => true);
            Assert.NotNull(changed);
            Assert.Equal(2, changed.BlockNumber);
            Assert.Equal(Pt101, changed.StrDeviceId);
        }

        // FMS errors: class/code (or the additional code for block errors) give the text
        [Theory]
        [InlineData(AiBlock + 9, 0, new byte[] { 1 }, 6, 7, "Access: object non existant")]
        [InlineData(AiBlock + 5, 1, new byte[] { 0x40 }, 8, 0, "Other: exceeds parameter limits")]
        public void RefusedWrite_ReportsFmsError(int index, byte sub, byte[] data, byte errorClass, byte errorCode, string text)
        {
            // The index arrives as int because AiBlock + n is an int expression, so it is cast
            // back to ushort for the specifier.
            var result = _ffLib.WriteParameter(new WriteSpecifier(Pt101, (ushort) index, sub, data, VfdEnum.Active));

            Assert.Equal(FflibErrorCodes.CnfError, result.FfLibStatus);
            Assert.Equal((errorClass, errorCode), (result.CnfErrorResponse.ErrorClass, result.CnfErrorResponse.ErrorCode));
            Assert.Equal(text, result.CnfErrorResponse.ErrClassErrCodeString);
        }

        [Fact]
        public void ReadOfUnknownEntry_ReturnsNoDataAndTheError()
        {
            var result = _ffLib.ReadParameter(new ReadSpecifier(Pt101, 4711, 0, VfdEnum.Active));

            Assert.Equal(FflibErrorCodes.CnfError, result.FfLibStatus);
            // A refused read gives empty response data, not null, alongside the error.
            Assert.Empty(result.ResponseData);
            Assert.Equal("Access: object non existant", result.CnfErrorResponse.ErrClassErrCodeString);
        }

        [Fact]
        public void RequestsForUnknownDevice_AreRefused()
        {
            const string unknown = "FFFFFF0000-SIM-00000000000009999";
            // An unknown device is reported as DeviceNotFound, while a null device id throws
            // StatusException instead of returning a status.
            Assert.Equal(FflibErrorCodes.DeviceNotFound,
                _ffLib.ReadParameter(new ReadSpecifier(unknown, ResourceBlock + 10, 0, VfdEnum.Active)).FfLibStatus);
            Assert.Equal(FflibErrorCodes.DeviceNotFound,
                _ffLib.RestartDevice(new RestartDeviceSpecifier(unknown, RestartDeviceRestartTypeEnum.RestartProcessor)).FfLibStatus);
            Assert.Throws<StatusException>(() =>
                _ffLib.RestartDevice(new RestartDeviceSpecifier(null, RestartDeviceRestartTypeEnum.RestartProcessor)));
        }

        [Fact]
        public void RestartWithDefaults_DeviceLeavesAndReturns()
        {
            var result = _ffLib.RestartDevice(new RestartDeviceSpecifier(Pt101, RestartDeviceRestartTypeEnum.RestartWithDefaults));

            Assert.Equal(FflibErrorCodes.Success, result.FfLibStatus);
            // NextEvent consumes events in order, so the dead event must come before the live one.
            // A live event arriving first would be discarded while looking for the dead one.
            Assert.NotNull(NextEvent<EventNewNodeSpecifier>(e => e.NodeAddress == 0x20 && e.NodeEvent == FfNodeEvents.NodeEventDead));
            Assert.NotNull(NextEvent<EventNewNodeSpecifier>(e => e.NodeAddress == 0x20 && e.NodeEvent == FfNodeEvents.NodeEventLiveAndAwake));
        }

        [Fact]
        public void DeviceMovedToDcsAddress_IsReportedAsNewNodeAndDcsPresent()
        {
            // Moves PT-101 from 0x20 to 0x11. The test expects 0x11 to count as DCS presence,
            // which GetLiveList then reports.
            Assert.Equal(FflibErrorCodes.Success, _ffLib.SetDeviceAddress(new SetDeviceAddressSpecifier(0x11, 0x20, "PT-101", Pt101, false)));

            Assert.NotNull(NextEvent<EventNewNodeSpecifier>(e => e.NodeAddress == 0x11 && e.NodeEvent == FfNodeEvents.NodeEventLiveAndAwake));
            Assert.True(_ffLib.GetLiveList().IsDcsPresent);
        }
    }
}

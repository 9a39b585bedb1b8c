/*
 * Drives the CDB board API end to end over the serial link that BoardFixture opens: board
 * identity, request failures, terminal configuration, characterized measurements, the flash
 * history of characterization data, the PID helper, status indications and the power-line restart.
 * CdbApiManager is one process-wide instance, so every test in the Board collection shares its
 * state with the others. Tests that uninitialize it, change the module id or close the link put it
 * back in a finally block. Characterization data a test downloads stays on the board as the latest
 * data after the test ends.
 */
using System;
using System.IO;
using System.Threading;
using Velledex.CdbServices.CdbHrdwImplementation;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommImplementation;
using Velledex.CdbServices.SerialCommInterfaces;
using Xunit;
using Cde = Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization.CDataEnumeration;

namespace CdbServices.Tests
{
    /// <summary>
    /// The CDB board API (056) on the simulated board behind the libSerialComm stand-in, with the
    /// board identity from the libMxSystem stand-in.
    /// </summary>
    [Collection("Board")]
    public class BoardApiTests
    {
        /// <summary>
        /// The collection fixture, one instance shared by every test in the Board collection; its
        /// Initialize runs CdbApiManager.Initialize again with the fixture's serial client.
        /// </summary>
        private readonly BoardFixture _board;

        public BoardApiTests(BoardFixture board)
        {
            _board = board;
        }

        [Fact]
        public void Initialize_ReadsBoardIdentityAndTalksToTheBoard()
        {
            // With MXSYSTEM_CDB_MODULE_ID unset, Initialize yields these identity values and
            // IsOrthrusCdb true; the module-id test below restores that state before it ends.
            Assert.Equal(3, CdbApiManager.GetHardwareMajorVersion);
            Assert.Equal(1, CdbApiManager.GetHardwareMinorVersion);
            Assert.Equal(7, CdbApiManager.GetHardwareBuildNumber);
            Assert.True(CdbApiManager.IsOrthrusCdb);

            // A round trip to the board: Send returns the board's acknowledgement status and fills
            // m_SoftwareRevision from the reply.
            var revision = new CdbApiManager.HrdwCfg.SoftwareRevision();
            Assert.Equal(EStatus.CDB_ACK_SUCCESS, revision.Send());
            Assert.Equal("CDB-SIM 1.4.2", revision.m_SoftwareRevision);
        }

        [Theory]
        [InlineData("7", true, false)]
        [InlineData("23", true, true)]
        [InlineData("5", false, false)]
        public void Initialize_ModuleIdDecidesSecondBoardAndOrthrusFeatures(string moduleId, bool bothBoards, bool orthrus)
        {
            // Initialize reads the module id from this variable, so it is set before
            // re-initializing; the three cases show that the id alone decides the second-board
            // flag and the Orthrus flag, with 1K-ohm loop resistor support following IsOrthrusCdb.
            Environment.SetEnvironmentVariable("MXSYSTEM_CDB_MODULE_ID", moduleId);
            try
            {
                _board.Initialize();
                Assert.Equal(bothBoards, CdbApiManager.IsBothCdbBoardsPresent);
                Assert.Equal(orthrus, CdbApiManager.IsOrthrusCdb);
                Assert.Equal(orthrus, CdbApiManager.Is1KOhmLoopResistorSupported);
            }
            finally
            {
                // Clearing the variable and initializing again restores the default identity for
                // later tests; without it the shared instance would keep the last case's flags
                // (module 5: no second board, no Orthrus).
                Environment.SetEnvironmentVariable("MXSYSTEM_CDB_MODULE_ID", null);
                _board.Initialize();
            }
        }

        [Fact]
        public void Requests_FailWhenNotInitializedOrLinkClosed()
        {
            // While uninitialized, Send returns ApiManagerNotInitialized instead of reaching the
            // board; the finally block re-initializes so a failed assertion cannot leave the
            // shared instance unusable.
            CdbApiManager.InvokeSingleInstance.Uninitialize();
            try
            {
                Assert.Equal(EStatus.ApiManagerNotInitialized,
                    new CdbApiManager.Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.AnalogPos).Send());
            }
            finally
            {
                _board.Initialize();
            }

            // The handler is attached before the link is closed, so the EvLinkEstablished raised
            // by the reopen below cannot be missed.
            var linkUp = new ManualResetEventSlim(false);
            EventHandler onUp = (s, e) => linkUp.Set();
            _board.Client.EvLinkEstablished += onUp;
            // The manager stays initialized while its link is closed, so the request fails with
            // ApiCommunicationError rather than the not-initialized status.
            _board.Client.CloseSerialComm(EScClient.ScClientCdbHrdw);
            try
            {
                Assert.Equal(EStatus.ApiCommunicationError, new CdbApiManager.HrdwCfg.SoftwareRevision().Send());
            }
            finally
            {
                // Reopened with the same port, rate and channel as BoardFixture; after waiting up
                // to 10 s for the link the handler is detached, and the last request shows the
                // manager works again without being re-initialized.
                _board.Client.OpenSerialComm(EScClient.ScClientCdbHrdw, new Port(1).ePortId, EBaudRate.Br115200, EScChan.ScChanCdbHrdw);
                Assert.True(linkUp.Wait(10000));
                _board.Client.EvLinkEstablished -= onUp;
            }
            Assert.Equal(EStatus.CDB_ACK_SUCCESS, new CdbApiManager.HrdwCfg.SoftwareRevision().Send());
        }

        [Fact]
        public void HardwareCfg_NoCommsNoDiagsIsAppliedToEveryTerminalPair()
        {
            // Only the FF pair is named, yet the reply lists a status for each of four terminal
            // pairs and every one reaches COMPLETE.
            var cfg = new CdbApiManager.HrdwCfg.HardwareCfg(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_FF,
                IHrdwCfg.EHrdwSel.None, IHrdwCfg.EMode.NoCommsNoDiags);

            Assert.Equal(EStatus.CDB_ACK_SUCCESS, cfg.Send());
            Assert.Equal(4, cfg.m_listTerminalStatus.Count);
            Assert.All(cfg.m_listTerminalStatus, t => Assert.Equal(IHrdwCfg.EConfigStatus.COMPLETE, t.status));
        }

        /// <summary>
        /// 21 V lies inside 10..30, giving COMPLETE, and outside 1..5, leaving the status Unknown.
        /// </summary>
        [Theory]
        [InlineData(10f, 30f, IHrdwCfg.EConfigStatus.COMPLETE)]
        [InlineData(1f, 5f, IHrdwCfg.EConfigStatus.Unknown)]
        public void HardwareCfg_HartTerminalVoltageIsCheckedAgainstTheRange(float low, float high, IHrdwCfg.EConfigStatus expected)
        {
            // The HART terminals sit on an externally powered loop (21 V across them).
            var cfg = new CdbApiManager.HrdwCfg.HardwareCfg(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_HART,
                IHrdwCfg.EHrdwSel.None, IHrdwCfg.EMode.HART_Communication, low, high);

            // Send succeeds in both cases: the range check shows only in the HART pair's entry,
            // which is found by casting the pair identifier to an int index.
            Assert.Equal(EStatus.CDB_ACK_SUCCESS, cfg.Send());
            Assert.Equal(expected, cfg.m_listTerminalStatus[(int)IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_HART].status);
        }

        [Theory]
        [InlineData(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_FF, IHrdwCfg.EMode.FF_ControlMode, 32f, 9f)]
        [InlineData(IHrdwCfg.ETermPairIdentifier.PHYSICAL_TERMINAL_PAIR_HART, IHrdwCfg.EMode.FF_ControlMode, 9f, 32f)]
        public void HardwareCfg_RefusesAnInvalidConfigurationWithoutTouchingTheBoard(IHrdwCfg.ETermPairIdentifier pair,
            IHrdwCfg.EMode mode, float low, float high)
        {
            // The first case gives a low limit above the high one, the second an FF mode on the
            // HART pair; both return InvalidConfigPassed, and every pair staying INCOMPLETE shows
            // nothing was applied.
            var cfg = new CdbApiManager.HrdwCfg.HardwareCfg(pair, IHrdwCfg.EHrdwSel.None, mode, low, high);

            Assert.Equal(EStatus.InvalidConfigPassed, cfg.Send());
            Assert.All(cfg.m_listTerminalStatus, t => Assert.Equal(IHrdwCfg.EConfigStatus.INCOMPLETE, t.status));
        }

        [Fact]
        public void Measurements_DcVoltageAndCurrentAreCorrectedByTheCharacterizationData()
        {
            using (var folder = new TempFolder())
            {
                // The AnalogPos voltage is corrected through point Adc2Ch9 and the Hi current
                // through Current_HA_LoopSenseHi; the Pt100 measurement below finds no constant
                // for its point.
                string xml = BoardFixture.WriteCharacterizationXml(folder.Path, "measure",
                    (Cde.EPointId.Adc2Ch9, Cde.EUnits.VOLT, 1.0f, 0.8f),
                    (Cde.EPointId.Current_HA_LoopSenseHi, Cde.EUnits.MILLI_AMP, 1.02f, 0.5f));
                // After this download the file's constants are the latest data that the
                // measurements below are corrected with.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.DownloadDataFromXml(xml));

                var voltage = new CdbApiManager.Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.AnalogPos);
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, voltage.Send());
                // Volts follow the power law (1 / offset)^(1 / slope) * v^(1 / slope): 5.0 V / 0.8.
                Assert.Equal(6.25f, voltage.m_Voltage, 3);

                var current = new CdbApiManager.Diagnostics.Current(IDiagnostics.ECurrentMeasPt.Hi);
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, current.Send());
                // Milliamps are linear: (12 mA + 0.5) * 1.02.
                Assert.Equal(12.75f, current.m_Current, 3);

                // A point without characterization is reported, with the raw value kept.
                var other = new CdbApiManager.Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.Pt100);
                Assert.Equal(EStatus.CalCfgPointConstJsonSectNotFound, other.Send());
                Assert.Equal(0.1f, other.m_Voltage, 3);
            }
        }

        [Fact]
        public void Measurements_NoiseSignalAndNetworkOnThePoweredFfSegment()
        {
            using (var folder = new TempFolder())
            {
                // Both constants have offset 0, so each sample below is the board's reading times
                // the slope: a noise reading of 0.040 times 2, a GAIN_REF reading of 790 times
                // 0.5.
                string xml = BoardFixture.WriteCharacterizationXml(folder.Path, "segment",
                    (Cde.EPointId.Geninfo_Aogndref, Cde.EUnits.MILLI_VOLT, 2.0f, 0.0f),
                    (Cde.EPointId.AMRC_GAIN_REF_ADC_COUNT, Cde.EUnits.COUNT, 0.5f, 0.0f));
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.DownloadDataFromXml(xml));

                // With the FF segment powered by this mode and the 4 mA FF supply selected,
                // network detection reports FF.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, new CdbApiManager.HrdwCfg.SetMode(
                    IHrdwCfg.EHrdwSel.FF_4mA_Supply_Selected, IHrdwCfg.EMode.FF_ControlMode).Send());

                var network = new CdbApiManager.Diagnostics.DetectNetwork();
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, network.Send());
                Assert.Equal(IDiagnostics.ENetworkType.FF, network.m_Network);

                var noise = new CdbApiManager.Diagnostics.Noise();
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, noise.Send());
                Assert.Equal(16, noise.m_NoiseSamples.Length);
                Assert.Equal(2 * 0.040f, noise.m_NoiseSamples[0], 4);

                // Asks for 3 samples; each carries a node address and its signal, and the second
                // comes from node 0x11.
                var signal = new CdbApiManager.Diagnostics.Signal(IDiagnostics.ESignalMeasPt.GAIN_REF, 3);
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, signal.Send());
                Assert.Equal(3, signal.m_SignalSamples.Length);
                Assert.Equal(0x11, signal.m_SignalSamples[1].m_NodeAddr);
                Assert.Equal(0.5f * 790, signal.m_SignalSamples[1].m_Signal, 3);

                // Back in NoCommNoDiags, the same DetectNetwork object reports NONE, so each Send
                // refreshes m_Network.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, BoardFixture.SetMode(IHrdwCfg.EMode.NoCommNoDiags));
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, network.Send());
                Assert.Equal(IDiagnostics.ENetworkType.NONE, network.m_Network);
            }
        }

        [Fact]
        public void Characterization_DataSetsGoToFlashInSegmentsAndComeBackAsXml()
        {
            using (var folder = new TempFolder())
            {
                // Both sets characterize the AnalogPos point and differ in offset (0.5 against
                // 0.8), so the voltage read at the end shows which set is the latest data.
                string older = BoardFixture.WriteCharacterizationXml(folder.Path, "older",
                    (Cde.EPointId.Adc2Ch9, Cde.EUnits.VOLT, 1.0f, 0.5f));
                string newer = BoardFixture.WriteCharacterizationXml(folder.Path, "newer",
                    (Cde.EPointId.Adc2Ch9, Cde.EUnits.VOLT, 1.0f, 0.8f),
                    (Cde.EPointId.Adc2Ch8, Cde.EUnits.VOLT, 1.0f, 1.1f));
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.DownloadDataFromXml(older));
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.DownloadDataFromXml(newer));
                // The latest data, written again in 128-byte segments, becomes the newest set.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.DownloadLatestDataIntoFlash());

                // RetrieveAllData fills one writer per stored set, newest first; after the flash
                // write the two newest are both the newer data and the third is the older file.
                var writers = new TextWriter[5];
                for (int i = 0; i < writers.Length; i++) writers[i] = new StringWriter();
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.RetrieveAllData(ref writers));

                Assert.Contains("<UserName>newer ", writers[0].ToString());
                Assert.Contains("<UserName>newer ", writers[1].ToString());
                Assert.Contains("<UserName>older ", writers[2].ToString());

                // Reverting drops the newest set; the retrieved newest set becomes the latest data.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, new CdbApiManager.Characterization.CalCfgRevert().Send());
                // Two reverts are needed: the first drops the copy written by
                // DownloadLatestDataIntoFlash, the second the download of newer, leaving the older
                // set newest.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, new CdbApiManager.Characterization.CalCfgRevert().Send());
                // Fresh writers for the second retrieval, so writers[0] holds only what this call
                // writes.
                writers = new TextWriter[5];
                for (int i = 0; i < writers.Length; i++) writers[i] = new StringWriter();
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, CdbApiManager.Characterization.RetrieveAllData(ref writers));
                Assert.Contains("<UserName>older ", writers[0].ToString());

                var voltage = new CdbApiManager.Diagnostics.DcVoltage(IDiagnostics.EVoltMeasPt.AnalogPos);
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, voltage.Send());
                // The older offset is in force again: the 5.0 V read at AnalogPos gives (1 / 0.5)
                // * 5.0 = 10.0 V.
                Assert.Equal(10.0f, voltage.m_Voltage, 3);

                // A null path comes back as this status from the call rather than as an exception.
                Assert.Equal(EStatus.ERR_CHARACTERIZATION_FORMAT_FORWRONG_XML_FILE,
                    CdbApiManager.Characterization.DownloadDataFromXml(null));
            }
        }

        [Fact]
        public void Pid_DerivativeDampsChangeAndResetStartsANewRun()
        {
            var pid = new PID();
            // Reset(0) starts from a previous error of 0 and an empty integral; in the second
            // sample the integral has grown to 0.1 * 0.05 * (10 + 5) = 0.075 and P is 0.2 * 5 = 1,
            // so 10 + 1 + 0.075 - 2 = 9.075.
            pid.Reset(0);
            // Setpoint 10 plus P 0.2 * 10, I 0.1 * 0.05 * 10 and D 0.02 * (10 - 0) / 0.05.
            Assert.Equal(16.05f, pid.Sample(10f, 0f), 3);
            // The error falls to 5, so D = 0.02 * (5 - 10) / 0.05 = -2 pulls the output back.
            Assert.Equal(9.075f, pid.Sample(10f, 5f), 3);
            // Without this Reset, the next sample would give 14.125 (P 2, I 0.1 * 0.05 * 25 =
            // 0.125, D 0.02 * (10 - 5) / 0.05 = 2) instead of 16.05.
            pid.Reset(0);
            Assert.Equal(16.05f, pid.Sample(10f, 0f), 3);
        }

        [Fact]
        public void StatusIndications_ReachARegisteredListener()
        {
            // The handler may run on whichever thread raises the event; BlockingCollection lets
            // WaitFor block until an indication arrives.
            var received = new System.Collections.Concurrent.BlockingCollection<IHrdwStatus.ECdbStatus>();
            var status = new CdbApiManager.Hardwarestatus.CdbStatus();
            IHrdwStatus.StatusEventHandler handler = (s, e) => received.Add(e.m_Status);
            ((IHrdwStatus.ICdbStatus)status).evStatusIndicationReceived += handler;
            try
            {
                // The board announces its state whenever a mode is set.
                Assert.Equal(EStatus.CDB_ACK_SUCCESS, BoardFixture.SetMode(IHrdwCfg.EMode.Hart_4_20mA));
                // Hart_4_20mA makes the board announce CdbStateOperational and NoCommNoDiags
                // announce CdbStateIdle; WaitFor skips any other indication taken in between.
                Assert.True(WaitFor(received, IHrdwStatus.ECdbStatus.CdbStateOperational));

                Assert.Equal(EStatus.CDB_ACK_SUCCESS, BoardFixture.SetMode(IHrdwCfg.EMode.NoCommNoDiags));
                Assert.True(WaitFor(received, IHrdwStatus.ECdbStatus.CdbStateIdle));
            }
            finally
            {
                ((IHrdwStatus.ICdbStatus)status).evStatusIndicationReceived -= handler;
                // Detached and disposed in finally, so a failed wait leaves no listener behind on
                // the shared board.
                status.Dispose();
            }
        }

        // An announcement of an earlier request may still arrive first: skip it.
        private static bool WaitFor(System.Collections.Concurrent.BlockingCollection<IHrdwStatus.ECdbStatus> received,
            IHrdwStatus.ECdbStatus expected)
        {
            // One deadline for the whole wait: each TryTake gets only the time still left, clamped
            // at 0 because TryTake refuses negative timeouts other than -1, which would wait
            // forever.
            var end = DateTime.UtcNow.AddSeconds(10);
            while (received.TryTake(out var status, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (status == expected) return true;
            }
            // Reached when the deadline passes without the expected status; indications taken on
            // the way are dropped.
            return false;
        }

        /// <summary>
        /// The board's power line (line 18 of /dev/gpiochip0) can't be had: where the chip exists, the test holds the line
        /// itself, so the restart's request is refused as it is where the chip is missing, and the board is never cycled.
        /// </summary>
        [Fact]
        public void RestartCdbAndroid_WithoutThePowerLineReturnsFailure()
        {
            // Where the chip is missing, IntPtr.Zero comes back, line stays Zero and the assertion
            // holds without any request.
            IntPtr chip = CdbApiManager.gpiod_chip_open("/dev/gpiochip0");
            try
            {
                IntPtr line = chip == IntPtr.Zero ? IntPtr.Zero : CdbApiManager.gpiod_chip_get_line(chip, 18);
                Assert.True(line == IntPtr.Zero || CdbApiManager.gpiod_line_request_input(line, "CdbServices.Tests") == 0,
                    "the power line is taken already (CdbApiManager takes it when it is made): the restart would cycle the board");

                // 1u is the failure result the restart returns when it cannot get the power line.
                Assert.Equal(1u, CdbApiManager.InvokeSingleInstance.RestartCdbAndroid());
            }
            finally
            {
                if (chip != IntPtr.Zero)
                {
                    // Closing the chip releases the line requested above, freeing the power line
                    // again.
                    CdbApiManager.gpiod_chip_close(chip);
                }
            }
        }
    }
}

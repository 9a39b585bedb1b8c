/*
 * Sets up the one board connection shared by the Board test collection and writes characterization
 * XML files for the tests. BoardFixture creates the serial client, opens the link, waits for it
 * and then initializes the single CdbApiManager instance; tests may run Initialize again after
 * changing the manager, and Dispose undoes the steps in reverse. Test parallelization is off for
 * the whole assembly, since every test drives the same board and manager. TempFolder gives a test
 * a folder of its own that is deleted with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Velledex.CdbServices.CdbHrdwImplementation;
using Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommImplementation;
using Velledex.CdbServices.SerialCommInterfaces;
using Xunit;
using Cde = Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization.CDataEnumeration;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CdbServices.Tests
{
    /// <summary>
    /// Joins the board API to the simulated CDB board as the handheld program does (see
    /// examples/CdbHost): serial link client, link open, CdbApiManager.Initialize.
    /// </summary>
    public sealed class BoardFixture : IDisposable
    {
        public CdbHrdwScClient Client { get; }

        public BoardFixture()
        {
            Client = new CdbHrdwScClient();
            // Subscribed before OpenSerialComm so the link event cannot fire before the handler is
            // there; construction fails if the link is not up within 10 s.
            var linkUp = new ManualResetEventSlim(false);
            Client.EvLinkEstablished += (s, e) => linkUp.Set();
            Client.Create(EScClient.ScClientCdbHrdw);
            Client.OpenSerialComm(EScClient.ScClientCdbHrdw, new Port(1).ePortId, EBaudRate.Br115200, EScChan.ScChanCdbHrdw);
            Assert.True(linkUp.Wait(10000), "serial link did not come up");
            Initialize();
        }

        public void Initialize()
        {
            // Called by the constructor and again by tests that uninitialize the manager or change
            // the module id; each call passes the same client with USE_STRICT_RANGE_CHECKS on and
            // VERBOSITY NONE.
            CdbApiManager.InvokeSingleInstance.Initialize(Client, null,
                new Dictionary<string, object> { { "USE_STRICT_RANGE_CHECKS", true }, { "VERBOSITY", EVerbosity.NONE } });
        }

        public void Dispose()
        {
            // The manager is uninitialized before the link it uses is closed and the client
            // disposed.
            CdbApiManager.InvokeSingleInstance.Uninitialize();
            Client.CloseSerialComm(EScClient.ScClientCdbHrdw);
            Client.Dispose(EScClient.ScClientCdbHrdw);
        }

        public static EStatus SetMode(IHrdwCfg.EMode mode)
        {
            // A mode change with no hardware selection, sent to the board; the board's status is
            // returned.
            return new CdbApiManager.HrdwCfg.SetMode(IHrdwCfg.EHrdwSel.NONE, mode).Send();
        }

        /// <summary>
        /// A characterization data set (format 2.0) with one linear constant per point, valid for
        /// ADC counts 0..999, written as the XML that DownloadDataFromXml reads.
        /// </summary>
        public static string WriteCharacterizationXml(string directory, string user,
            params (Cde.EPointId Id, Cde.EUnits Unit, float Slope, float Offset)[] points)
        {
            // Each point gets one constant range with both ends in the point's unit, the end set
            // to ADC count and value 1000, and the given slope and offset as its constant.
            var format = new CDefaultFormat(CDefaultFormat.Cdb_2_0_DataSize);
            format.m_ReportAndData.m_Report.m_FormatVersion = CReport.EFormatVersion.CDB_2_0_FORMAT;
            format.m_ReportAndData.m_Report.m_CharTempX256 = 0xFFFF;
            format.m_ReportAndData.m_Report.m_UserName = user;
            format.m_ReportAndData.m_Report.m_Location = "Lab";
            format.m_ReportAndData.m_Report.m_Date = "13/12/2026";
            format.m_ReportAndData.m_Report.m_HardwareSerialNumber = "SN0000086023";
            var list = format.m_ReportAndData.m_Data.m_Characterization;
            foreach (var p in points)
            {
                var range = new CData.CConstantRange();
                range.m_Range.m_Start.m_Unit = p.Unit;
                range.m_Range.m_Start.m_AdcCount = 0;
                range.m_Range.m_End.m_Unit = p.Unit;
                range.m_Range.m_End.m_Value = 1000;
                range.m_Range.m_End.m_AdcCount = 1000;
                range.m_Constant.m_Slope = p.Slope;
                range.m_Constant.m_Offset = p.Offset;
                var point = new CData.CPointValue();
                point.m_Attribute.m_Id = p.Id;
                point.m_Attribute.m_Status = Cde.EStatus.STATUS_NON_CRITICAL;
                point.Add(range);
                list.m_PointValues.Add(point);
            }
            // Records how many points were written and marks the whole set PASS.
            list.m_OverallStatus.m_NumberOfPoints = (ushort)points.Length;
            list.m_OverallStatus.m_OverallStatus = Cde.EOverAllStatus.PASS;
            format.m_UserData = new CUser.CUserBuffer(user);

            // The file is named after the user, so two calls with the same user in one folder
            // overwrite each other; the user also becomes the report's UserName, which the
            // retrieval test uses to tell sets apart.
            string path = Path.Combine(directory, user + ".xml");
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(CDefaultFormat)).Serialize(writer, format);
            }
            return path;
        }
    }

    /// <summary>
    /// Binds BoardFixture to the Board collection, so xUnit makes one fixture for all of the
    /// collection's test classes and disposes it after the last test.
    /// </summary>
    [CollectionDefinition("Board")]
    public class BoardCollection : ICollectionFixture<BoardFixture>
    {
    }

    /// <summary>
    /// A temporary folder removed after the test.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// A unique folder under the system temp path; Guid format N gives 32 hex digits without
        /// hyphens.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cdbtests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            // The recursive delete also removes the XML files written into the folder.
            Directory.Delete(Path, true);
        }
    }
}

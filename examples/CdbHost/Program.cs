using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CdbServices.CdbHrdwImplementation;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommImplementation;
using Velledex.CdbServices.SerialCommInterfaces;
using Velledex.Orthrus.Logger;
using Velledex.Orthrus.Logger.LogHelpers;

namespace CdbHost
{
    /// <summary>
    /// The handheld program's part for the CDB board: it creates the serial link client, opens the
    /// link to the board, initializes the board API and runs one DC voltage measurement. The status
    /// printed with the value says whether it was corrected by characterization data (a board whose
    /// flash holds none reports ERR_CDB_DATA_NOT_PRESENT with the raw value).
    /// Usage: CdbHost [port 1..8] [measurement point, e.g. AnalogPos]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Port port;
            IDiagnostics.EVoltMeasPt measPt;
            try
            {
                port = new Port(args.Length > 0 ? int.Parse(args[0]) : 1);
                measPt = args.Length > 1
                    ? (IDiagnostics.EVoltMeasPt)Enum.Parse(typeof(IDiagnostics.EVoltMeasPt), args[1])
                    : IDiagnostics.EVoltMeasPt.AnalogPos;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e.GetType() == typeof(Exception))
            {
                // Port refuses a number outside 1..8 with a plain Exception
                Console.Error.WriteLine("CdbHost: " + string.Join(" ", args) + " refused (" + e.Message + "); usage: CdbHost [port 1..8] [measurement point, e.g. AnalogPos]");
                return 1;
            }

            IOrthrusLogger logger = new LoggerFactory().GetLogger(LoggingTarget.CONSOLE, TraceEventType.Warning);

            var client = new CdbHrdwScClient();
            var linkUp = new ManualResetEventSlim(false);
            client.EvLinkEstablished += (s, e) => linkUp.Set();
            client.Create(EScClient.ScClientCdbHrdw);
            client.OpenSerialComm(EScClient.ScClientCdbHrdw, port.ePortId, EBaudRate.Br115200, EScChan.ScChanCdbHrdw);
            if (!linkUp.Wait(5000))
            {
                Console.Error.WriteLine("CDB serial link on " + port.portName + " did not come up");
                return 1;
            }

            var config = new Dictionary<string, object>
            {
                { "USE_STRICT_RANGE_CHECKS", true },
                { "VERBOSITY", EVerbosity.TERSE }
            };
            CdbApiManager.InvokeSingleInstance.Initialize(client, logger, config);

            var voltage = new CdbApiManager.Diagnostics.DcVoltage(measPt);
            EStatus status = voltage.Send();
            Console.WriteLine("Board: HW " + CdbApiManager.GetHardwareMajorVersion + "." + CdbApiManager.GetHardwareMinorVersion +
                              "." + CdbApiManager.GetHardwareBuildNumber + (CdbApiManager.IsOrthrusCdb ? " (Orthrus)" : ""));
            Console.WriteLine("DC voltage " + measPt + ": " + voltage.m_Voltage.ToString("0.000") + " V (" + status + ")");

            CdbApiManager.InvokeSingleInstance.Uninitialize();
            client.CloseSerialComm(EScClient.ScClientCdbHrdw);
            client.Dispose(EScClient.ScClientCdbHrdw);
            return 0;
        }
    }
}

#region NoStyleCopWarning
// Class is role-based.
// A Class should only have one hierarchical level.
// A space is required after all comma's in a format expression
// A Class or Interface should contain at least one method or event.
// A switch section should contain at least one case statement.
//DO NOT REMOVE THIS!!!
#pragma warning disable 1587
//<suppress IDENTIFIER="InvalidComment" reason="Valid trailing comment disables style cop."/>
//<suppress IDENTIFIER="SA1202" reason="It is not required at least for our convinience"/>
#pragma warning restore 1587
#endregion

#region System
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
#endregion

#region External
using Velledex.Orthrus.Logger;
using Velledex.Orthrus.Logger.LogComponents;
using Velledex.CdbServices.CdbUpdateInterfaces;
using Velledex.CdbServices.CdbHrdwImplementation;

#endregion

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    /// <summary>
    /// Provides firmware download to the Cdb hardware.
    /// </summary>
    public class CdbUpdateMgr : ICdbUpdate
    {
        #region Class Variables
        /// <summary>
        /// This is the one instance shared by all callers, created under MgrLock on the first
        /// InvokeSingleInstance call.
        /// </summary>
        static CdbUpdateMgr m_Instance;

        /// <summary>
        /// Both flash loaders share this one port; Download and CheckPicBootBlkVersion open it
        /// before talking to the hardware and close it afterwards.
        /// </summary>
        readonly PhysicalSerialPort m_PhysicalPort;
        const string DEFAULT_COM_PORT = "/dev/ttymxc0";
        const int DEFAULT_BAUD_RATE = 115200;

        readonly HornetFlashLoader m_HornetFlashLoader;
        readonly PicFlashLoader m_PicFlashLoader;


        #endregion

        #region Region Fields
        /// <summary>
        /// The lock covers both instance creation and the whole Download sequence, so a second
        /// Download waits until the first returns.
        /// </summary>
        static readonly object MgrLock = new object();
        static readonly string LoggerTag = "CdbUpdate";

        /// <summary>
        /// Logger and verbosity are static so that static Log, also called from BinImageData, can
        /// reach them; until the constructor runs, m_Logger is null and nothing is logged.
        /// </summary>
        static IOrthrusLogger m_Logger;

        static EVerbosity m_VerbosityLevel;
        const EVerbosity DEFAULT_VERBOSITY_LEVEL = EVerbosity.Silent;

        #endregion

        // event used during image downloads to send progress updates
        public event EventHandler<DownloadProgressUpdateArgs> evDownloadProgressUpdate;
        public event EventHandler evAbortDownloadComplete;

        /// <summary>
        /// This holds the highest percentage already reported; it is reset at the start of each
        /// Download and only ever rises.
        /// </summary>
        uint m_DownloadProgress = 0;
        CdbApiManager m_CdbApiManager = CdbApiManager.InvokeSingleInstance;
        #region Constructors & Destructor
        /// <summary>
        /// Each config value is cast directly, so a "BAUDRATE" entry that is not a boxed int, or a
        /// "COM_PORT" entry that is not a string, throws InvalidCastException.
        /// </summary>
        private CdbUpdateMgr(IOrthrusLogger logger, Dictionary<string, object> config)
        {
          m_Logger = logger;

          // get config data or set to default value
          string sComPort;
          if (config.ContainsKey("COM_PORT"))
          {
            sComPort = (string)config["COM_PORT"];
          }
          else
          {
            sComPort = DEFAULT_COM_PORT;
          }

          int nBaudRate;
          if (config.ContainsKey("BAUDRATE"))
          {
            nBaudRate = (int)config["BAUDRATE"];
          }
          else
          {
            nBaudRate = DEFAULT_BAUD_RATE;
          }

          if (config.ContainsKey("VERBOSITY"))
          {
            m_VerbosityLevel = (EVerbosity)config["VERBOSITY"];
          }
          else
          {
            m_VerbosityLevel = DEFAULT_VERBOSITY_LEVEL;
          }

          // The port uses 8 data bits, no parity and one stop bit.
          m_PhysicalPort = new PhysicalSerialPort(sComPort,nBaudRate,RJCP.IO.Ports.Parity.None,8,RJCP.IO.Ports.StopBits.One);

          m_HornetFlashLoader = new HornetFlashLoader(m_PhysicalPort);
          // Both loaders raise the same handler, which merges their two progress values into one
          // figure.
          m_HornetFlashLoader.EvCalculateDownloadProgress += CalculateDownloadProgress;

          m_PicFlashLoader = new PicFlashLoader(m_PhysicalPort);
          m_PicFlashLoader.EvCalculateDownloadProgress += CalculateDownloadProgress;

        }
        #endregion

        #region Class Methods and Operators
        /// <summary>
        /// Logger and config are used only on the first call; later calls return the existing
        /// instance and ignore their arguments.
        /// </summary>
        public static CdbUpdateMgr InvokeSingleInstance(IOrthrusLogger logger, Dictionary<string, object> config)
        {
            lock (MgrLock)
            {
              return m_Instance ?? (m_Instance = new CdbUpdateMgr(logger, config));
            }
        }

        public EStatus Download(Stream hornetBinStream, Stream picHexStream)
        {
            Log("Starting Cdb hardware flash download",EVerbosity.Verbose);

            lock (MgrLock)
            {
              m_DownloadProgress = 0;
              // This clears abort flags left by an earlier AbortDownload so the new run is not
              // cancelled at once.
              m_HornetFlashLoader.m_AbortDownload = m_PicFlashLoader.m_AbortDownload = false;
              m_PhysicalPort.OpenPort();

              Log("Downloading PIC flash",null,TraceEventType.Start,EVerbosity.Verbose);
              EStatus status;

              // The PIC is flashed first; the Hornet is attempted only if that succeeds.
              status = RestartCdbHwAndForceIntoBootLoaders();

              status = m_PicFlashLoader.ImageDownload(picHexStream);
              if ( status != EStatus.OK )
              {
                Log("PIC flash download operation failed",new Dictionary<string,object>{{"Status :", status}},TraceEventType.Error,EVerbosity.Silent);
                //PIC load failed abort whole operation.
              }
              else
              {
                Log("Downloading Hornet flash",null,TraceEventType.Start,EVerbosity.Verbose);
                // The hardware is restarted and polled again between the PIC and Hornet stages.
                RestartCdbHwAndForceIntoBootLoaders();
                status = m_HornetFlashLoader.PrepareBootLoader();
                if ( status != EStatus.OK )
                {
                  Log(string.Format("Error while preparing hornet in boot loader mode Status :{0}",status),EVerbosity.Silent);
                  //Failed to force hornet into bootloader mode abort this op.
                }
                else
                {
                  status = m_HornetFlashLoader.ImageDownload(hornetBinStream);
                  if ( status != EStatus.OK )
                  {
                    Log("Hornet flash download operation failed",new Dictionary<string,object>{{"Status :", status}},TraceEventType.Error,EVerbosity.Silent);
                    // Hornet load failed abort whole operation.
                  }
                  else
                  {
                    // Only a fully successful sequence ends with this plain restart.
                    RestartCdbHw();
                  }
                }
              }

              m_PhysicalPort.ClosePort();

              // A user abort reported by either stage triggers a restart and then
              // evAbortDownloadComplete before the status is returned.
              if(EStatus.ERROR_USER_ABORT == status)
                  OnAbortDownloadCompleteEvent(null);

              // The result is OK, or the status of the first stage that failed.
              return status;
            }
        }


        /// <summary>
        /// It only sets the two loaders' flags and does not take MgrLock, so it can run while
        /// Download holds the lock; Download clears the flags when it next starts.
        /// </summary>
        public void AbortDownload()
        {
            Log("Download abort by user",null,TraceEventType.Suspend,EVerbosity.Moderate);
            m_HornetFlashLoader.m_AbortDownload = true;
            m_PicFlashLoader.m_AbortDownload = true;
        }

        /// <summary>
        /// Checks initial revision level of PIC Boot Block. When Logic PCA boots up inital revision of boot block is programnmed only 
        /// during Factory test in manufacturing. This initial revision is the base for I&T document (EP11).
        /// </summary>
        /// <returns></returns>
        public EStatus CheckPicBootBlkVersion()
        {
          // Same open, restart and close pattern as Download, but outside MgrLock.
          m_PhysicalPort.OpenPort();
          RestartCdbHwAndForceIntoBootLoaders();
          EStatus status = m_PicFlashLoader.CheckBootBlkVersion();
          m_PhysicalPort.ClosePort();
          return status;
        }

        /// <summary>
        /// Progress is the average of the two loaders' percentages, so PIC at 100 and Hornet at 40
        /// gives 70. An event is raised only when the value exceeds the last one reported, so
        /// subscribers never see it go down.
        /// </summary>
        private void CalculateDownloadProgress(object sender, EventArgs evArgs)
        {
            Log("Received calculate download progress event",EVerbosity.Verbose);

            uint nPercent = m_HornetFlashLoader.GetDownloadProgress();
            nPercent += m_PicFlashLoader.GetDownloadProgress();

            // Integer division truncates: 100 + 41 = 141 gives 70.
            nPercent /= 2;

            if (nPercent > m_DownloadProgress)
            {
                Log(string.Format("Download progress :{0}", nPercent), EVerbosity.Verbose);
                DownloadProgressUpdateArgs progressEvArgs = new DownloadProgressUpdateArgs();
                progressEvArgs.Percent = nPercent;
                OnDownloadProgressUpdateEvent(progressEvArgs);
                // It is stored after the event is raised, so the next comparison uses the value
                // just reported.
                m_DownloadProgress = nPercent;
            }
        }

        private void OnDownloadProgressUpdateEvent(DownloadProgressUpdateArgs evArgs)
        {
            Log("Sending download progress update event",EVerbosity.Verbose);
            // With no subscribers the null-conditional call does nothing.
            evDownloadProgressUpdate?.Invoke(this, evArgs);
        }

        private void OnAbortDownloadCompleteEvent(EventArgs evArgs)
        {
            // The restart happens before subscribers are told the abort is complete.
            RestartCdbHw();
            Log("Sending abort download complete event",EVerbosity.Verbose);
            evAbortDownloadComplete?.Invoke(this, evArgs);
        }

        uint RestartCdbHw()
        {
            Log("Restarting Cdb hardware",EVerbosity.Moderate);
            // The raw result is passed back; RestartCdbHwAndForceIntoBootLoaders treats 0 as
            // success.
            return (m_CdbApiManager.RestartCdbAndroid());
        }

        /// <summary>
        /// Steps run in order (restart, Hornet poll, PIC ReadId) and stop at the first one that
        /// fails, returning its status.
        /// </summary>
        EStatus RestartCdbHwAndForceIntoBootLoaders()
        {
            EStatus status = EStatus.OK;

            Log("Restarting Cdb hardware",EVerbosity.Moderate);
            uint result = m_CdbApiManager.RestartCdbAndroid();
            // A nonzero restart result is cast straight to EStatus, so the caller sees it as a
            // status code.
            if(result != 0)
                return (EStatus)result; // if error then abort...

            //Poll to see if hornet is alive and functioning.
            status = EStatus.OK;
            status = m_HornetFlashLoader.Poll();
            if (status != EStatus.OK)
            {
                return status;
            }

            status = m_PicFlashLoader.ReadId();
            if (status != EStatus.OK)
            {
                return status;
            }

            return status;
        }

        #endregion

        #region Private Auxiliary Methods
        /// <summary>
        /// An entry is written only when a logger exists and the configured level is at least the
        /// message's verbosity in the enum's numeric order.
        /// </summary>
        internal static void Log(string message, Dictionary<string, object> properties, System.Diagnostics.TraceEventType severity, EVerbosity verbosity)
        {
            if ((m_Logger != null) && (m_VerbosityLevel >= verbosity))
            {
                // Every entry carries the "Trex" tag and LoggerTag.
                var logEntry = new OrthrusLogEntry(message, new List<String> { "Trex", CdbUpdateMgr.LoggerTag }, properties, severity);

                m_Logger.Log(logEntry);
            }
        }

        internal static void Log(string message, EVerbosity verbosity)
        {
            var severity = System.Diagnostics.TraceEventType.Information;
            // Messages tagged Silent are used for failures here, so they are logged at Error
            // severity.
            if(verbosity == EVerbosity.Silent)
                severity = System.Diagnostics.TraceEventType.Error;

            Log(message, null, severity, verbosity);
        }
        #endregion

    }
}

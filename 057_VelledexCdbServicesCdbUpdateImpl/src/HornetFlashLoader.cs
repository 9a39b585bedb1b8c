// <summary>
// Hornet Flash Ram Loader Implementation
// </summary>

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    using Velledex.CdbServices.CdbUpdateInterfaces;

    /// <summary>
    /// Drives the boot-block flash protocol over the physical port. Each request is built, sent and
    /// then answered by a single acknowledgement frame matched on its designator byte.
    /// </summary>
    internal class HornetFlashLoader
    {
        /// <summary>
        /// Byte offsets of the frame fields. The payload starts at MESSAGE_BODY, and the checksum
        /// follows the last payload byte.
        /// </summary>
        private const byte FRAME_CONTROL = 0;
        private const byte REC_ADDRESS = 1;
        private const byte SEND_ADDRESS = 2;
        private const byte DESIGNATOR = 3;
        private const byte MESSAGE_BODY = 4;

        /// <summary>
        /// Sender address the host puts in every request.
        /// </summary>
        private const byte HOST_ADDRESS = 240;
        private const byte TEMPORARY_ADDRESS = 0;

        /// <summary>
        /// Default receive buffer size for short acknowledgements. READ_MEMORY uses a larger buffer
        /// for its 16-byte record.
        /// </summary>
        private const byte MAX_RSP_MESSAGE_SIZE = 15;

        private const byte PAYLOAD_DATA_INIT_DOWNLOAD_REQ = 9;
        private const byte PAYLOAD_DATA_DOWNLOAD_REQ = 132;
        private const byte PAYLOAD_DATA_READ_MEMORY_REQ = 5;

        private readonly IPhysicalPort m_PhysicalPort;
        private readonly HornetDeviceInfo m_HornetDeviceInfo;
        private readonly BinImageData m_BinImageData;

        private uint m_TotalBytesToDownload;
        private uint m_TotalBytesDownloaded;

        /// <summary>
        /// Public flag set from outside to stop a running erase, page download or terminate wait.
        /// It is never cleared here, so it stays set for later calls on the same instance.
        /// </summary>
        public bool m_AbortDownload;

        /// <summary>
        /// Index 0 holds the low and index 1 the high application start address. Both are filled by
        /// IdentifyDownloadDomain and reused to find the old domain.
        /// </summary>
        private uint[] m_AppDomainAddresses = new uint[2];

        public event EventHandler EvCalculateDownloadProgress;

        public HornetFlashLoader(IPhysicalPort physicalPort)
        {
            m_PhysicalPort = physicalPort;
            m_AbortDownload = false;
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
            // Every board handled by this loader gets permanent address 1. Identity and PROM id
            // fields stay unset until PrepareBootLoader reads them.
            m_HornetDeviceInfo = new HornetDeviceInfo { m_DeviceAddress = 1 };
            m_BinImageData = new BinImageData();
        }

        /// <summary>
        /// Erases one whole application domain, then sends abort so the device drops the erase
        /// sequence. Returns the first failing status.
        /// </summary>
        public EStatus EraseFlash(uint DomainAddress)
        {
            // Counters are cleared so progress reads 0 while only an erase is running.
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
            CdbUpdateMgr.Log(string.Format("Erasing domain address {0}", DomainAddress), null, TraceEventType.Start, EVerbosity.Major);
            // The end address is inclusive, so it is start + size - 1. A domain at 0x10000 with
            // size 0x8000 spans 0x10000..0x17FFF.
            EStatus status = InitiateDownload(DomainAddress, DomainAddress + ((uint)m_HornetDeviceInfo.SystemApplicationSize - 1));          // Erase Download domain
            if (status != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Erasing failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
            }
            else
            {
                status = AbortDownload();                                  // Reset PROM pointer to use Main Program again
                if (status != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Hornet abort download failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                }
            }

            return status;
        }

        /// <summary>
        /// Full update sequence: extract, choose the free domain, erase it, write the pages,
        /// terminate, then erase the old domain. PrepareBootLoader must have run first so that
        /// address and identity are set.
        /// </summary>
        public EStatus ImageDownload(Stream hornetBinStream)
        {
            // Counters restart for every image, so progress from an earlier run never carries
            // over.
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
            // Logs identity values read by PrepareBootLoader. They stay at their defaults if it
            // has not run.
            CdbUpdateMgr.Log("Hornet device identity", new Dictionary<string, object> { { "Boot block major revision", m_HornetDeviceInfo.m_SoftwareRevMajor }, { "Boot block minor revision", m_HornetDeviceInfo.m_SoftwareRevMinor }, { "ROM mfg Id", m_HornetDeviceInfo.m_SystemRomMfgId } }, TraceEventType.Information, EVerbosity.Heavy);

            // The image is cut to what the device info allows. Only afterwards is the target
            // domain chosen and erased.
            EStatus status = m_BinImageData.Extract(hornetBinStream, m_HornetDeviceInfo);                     // Extract hornet bin image into supported domain address range
            if (status != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Extracting hornet bin image failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
            }
            else
            {
                uint downloadDomain = 0;
                status = IdentifyDownloadDomain(ref downloadDomain);
                if (status != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Identify Download Directory failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                }
                else
                {
                    // Erases the whole target domain before any page is written. Download needs
                    // the sequence opened by this request, and the device reports NOT_INITIATED
                    // otherwise.
                    status = InitiateDownload(downloadDomain, downloadDomain + ((uint)m_HornetDeviceInfo.SystemApplicationSize - 1));          // Erase Download domain
                    if (status != EStatus.SUCCESS)
                    {
                        CdbUpdateMgr.Log("Initiating hornet flash download failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                    }
                    else
                    {
                        status = Download(downloadDomain);                //  Download Prom
                        if (status != EStatus.SUCCESS)
                        {
                            CdbUpdateMgr.Log("Hornet flash download failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                            CdbUpdateMgr.Log("Erase Flash of partially download domain", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                            // Cleans up the half-written domain. Its own result is ignored so that
                            // the download failure status is the one returned.
                            EraseFlash(downloadDomain);                                                                                            // Try to Erase the flash of partially download domain
                        }
                        else
                        {
                            status = TerminateDownload();      //  Terminate Download
                            if (status != EStatus.SUCCESS)
                            {
                                CdbUpdateMgr.Log("Terminate hornet flash download failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                            }
                            else
                            {
                                // The old application is whichever of the two domains was not just
                                // written. Only two domain addresses exist, so the other entry is
                                // always the one to erase.
                                uint eraseDomainIndex = m_AppDomainAddresses[0];         // find the old application address
                                if (downloadDomain == m_AppDomainAddresses[0])
                                {
                                    eraseDomainIndex = m_AppDomainAddresses[1];
                                }

                                status = EraseFlash(eraseDomainIndex);             //  Erase flash of old application domain
                                if (status != EStatus.SUCCESS)
                                {
                                    CdbUpdateMgr.Log("EraseFlash of old application domain failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                                }
                            }
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Poll, then set the address, then read identity and PROM id once. Each step runs only if
        /// the one before it succeeded.
        /// </summary>
        public EStatus PrepareBootLoader()
        {
            CdbUpdateMgr.Log("Preparing hornet in boot loader mode", null, TraceEventType.Start, EVerbosity.Major);
            EStatus status = Poll();                       // Poll the device

            if (status != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Hornet polling failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
            }
            else
            {
                // Must follow a successful poll. The board answers at the temporary address until
                // it is given the permanent one.
                status = SetAddress();                    // set address of the device
                if (status != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Hornet set address failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                }
                else
                {
                    // Identity and PROM id are read only while the device info is not yet
                    // initialized. Later preparations just poll and re-address the board.
                    if (!m_HornetDeviceInfo.IsInitialized)
                    {
                        status = Identity();                  // Read device identity
                        if (status != EStatus.SUCCESS)
                        {
                            CdbUpdateMgr.Log("Hornet identity request failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                            return status;
                        }

                        status = ReadPromId();                  // Read device Prom Id
                        if (status != EStatus.SUCCESS)
                        {
                            CdbUpdateMgr.Log("Hornet read prom Id failed", new Dictionary<string, object> { { "Status :", status } }, TraceEventType.Error, EVerbosity.Minor);
                            return status;
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Resends the poll until an acknowledgement arrives or the nominal 5000 budget is used.
        /// Replies with another designator are logged and polling goes on.
        /// </summary>
        public EStatus Poll()
        {
            // Polls at the temporary address because the board has no permanent address yet.
            byte[] txBuff = BuildTxReq(TEMPORARY_ADDRESS, HOST_ADDRESS, MessagesDesignator.ADDRESS_POLL, null);      // Build polling message

            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            int pollTime = 0;

            // Clears stale bytes first so an old reply is not taken for the poll acknowledgement.
            m_PhysicalPort.Flush();
            CdbUpdateMgr.Log("Polling hornet device", null, TraceEventType.Information, EVerbosity.Diagnostic);
            // The counter is nominal. It adds 150 per attempt, giving at most 34 polls (0, 150,
            // ..., 4950), while the real elapsed time depends on how long RcvData waits.
            while (pollTime < HornetDeviceConfig.POLLING_TIMEOUT_MS)                             // maximum allowed time to get response is 5 sec
            {
                if (!m_PhysicalPort.SendData(txBuff))                  // Send Polling message
                {
                    return EStatus.PORT_NOT_OPEN;
                }

                int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

                if (bytesRead != 0)
                {
                    if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.ADDRESS_POLL_ACK)
                    {
                        CdbUpdateMgr.Log("Found hornet device", new Dictionary<string, object> { { "Polling time :", pollTime } }, TraceEventType.Information, EVerbosity.Diagnostic);
                        return EStatus.SUCCESS;      // Hornet device found
                    }
                    else
                    {
                        CdbUpdateMgr.Log("Invalid response received to polling request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                    }
                }

                pollTime += 150;                  // Every 150 millisecond should get back response - as per Spec
            }

            return EStatus.DEVICE_POLLING_FAILED;
        }

        private EStatus SetAddress()
        {
            // Single-byte body carrying the permanent address to assign, 1 as set in the
            // constructor.
            byte[] msgBody = { m_HornetDeviceInfo.m_DeviceAddress };        // payload has temp to permanent address mapping

            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Setting hornet device to permanent address", null, TraceEventType.Information, EVerbosity.Diagnostic);
            byte[] txBuff = BuildTxReq(TEMPORARY_ADDRESS, HOST_ADDRESS, MessagesDesignator.SET_ADDRESS, msgBody);    // Build request message

            if (!m_PhysicalPort.SendData(txBuff))
            {
                return EStatus.PORT_NOT_OPEN;
            }

            int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 250);

            if (bytesRead != 0)
            {
                // Success needs both the SET_ADDRESS acknowledgement and a zero status byte in the
                // body.
                if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.SET_ADDRESS_ACK
                 && hornetRxBuff[MESSAGE_BODY] == 0)
                {
                    // Address set
                    return EStatus.SUCCESS;
                }
                else
                {
                    CdbUpdateMgr.Log("Invalid response received to set address request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                }
            }

            return EStatus.DIDNT_RECEIVED_SET_ADDRESS_RSP;
        }

        private EStatus Identity()
        {
            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Reading hornet device information", null, TraceEventType.Information, EVerbosity.Diagnostic);

            // From here on the board is addressed by its permanent address.
            byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.IDENTIFY, null);     // Build hornet identification request message

            if (!m_PhysicalPort.SendData(txBuff))
            {
                return EStatus.PORT_NOT_OPEN;
            }

            int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

            if (bytesRead != 0)
            {
                if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.IDENTIFY_ACK)
                {
                    m_HornetDeviceInfo.m_SoftwareRevMajor = hornetRxBuff[MESSAGE_BODY];           //  Hornet Boot block major revision
                    m_HornetDeviceInfo.m_SoftwareRevMinor = hornetRxBuff[MESSAGE_BODY + 1];        //  Hornet Boot block minor revision    
                    m_HornetDeviceInfo.m_SystemRam = hornetRxBuff[MESSAGE_BODY + 2];              //  CPU sees system ram
                    m_HornetDeviceInfo.m_OtherRam = hornetRxBuff[MESSAGE_BODY + 3];               //  CPU sees eith ram page... (1 == ?)
                    m_HornetDeviceInfo.m_SytemRom = hornetRxBuff[MESSAGE_BODY + 4];               //  CPU sees system rom
                    m_HornetDeviceInfo.m_SystemEProm = hornetRxBuff[MESSAGE_BODY + 5];            //  CPU can program system eprom
                    m_HornetDeviceInfo.m_SystemClock = hornetRxBuff[MESSAGE_BODY + 6];            //  CPU system clock (multiple of 4MHz)
                    m_HornetDeviceInfo.m_SystemBusWidth = hornetRxBuff[MESSAGE_BODY + 7];         //  CPU system data bus width (8, 16, 32)

                    return EStatus.SUCCESS;                       // Identity request success
                }
                else
                {
                    CdbUpdateMgr.Log("Invalid response received to hornet identity request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                }
            }

            return EStatus.DIDNT_RECEIVED_SET_ADDRESS_RSP;
        }

        private EStatus ReadPromId()
        {
            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Reading hornet device flash part information", null, TraceEventType.Information, EVerbosity.Diagnostic);

            byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.READ_PEROM_ID, null);      // Build request message

            if (!m_PhysicalPort.SendData(txBuff))
            {
                return EStatus.PORT_NOT_OPEN;
            }

            int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

            if (bytesRead != 0)
            {
                if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.READ_PEROM_ID_ACK)
                {
                    m_HornetDeviceInfo.m_SystemRomMfgId = hornetRxBuff[MESSAGE_BODY];         // Mfg ID
                    m_HornetDeviceInfo.m_SystemRomPartId1 = hornetRxBuff[MESSAGE_BODY + 1];       // Device part ID #1
                    m_HornetDeviceInfo.m_SystemRomPartId2 = hornetRxBuff[MESSAGE_BODY + 2];       // Device part ID #2
                    m_HornetDeviceInfo.m_SystemRoomPartId3 = hornetRxBuff[MESSAGE_BODY + 3];      // Device part ID #3
                    m_HornetDeviceInfo.m_SystemRomLockStatus = hornetRxBuff[MESSAGE_BODY + 4];    // Lock status byte 

                    return EStatus.SUCCESS;                                 // read prom id request success
                }
                else
                {
                    CdbUpdateMgr.Log("Invalid response received to hornet read prom id request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                }
            }

            return EStatus.DIDNT_RECEIVED_READ_PEROM_ID_RSP;
        }

        /// <summary>
        /// Starts an erase of start..end inclusive and waits for the device's verdict. Device
        /// status codes are mapped to matching EStatus values.
        /// </summary>
        private EStatus InitiateDownload(uint startAddress, uint endAddress)
        {
            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];
            // The body is 9 bytes: 4-byte start address, 4-byte end address and a 1-byte erase
            // flag.
            byte[] msgBody = new byte[PAYLOAD_DATA_INIT_DOWNLOAD_REQ];
            uint erraseProgressWaitTime = 0;

            ConvUInt32toByteArr(ref msgBody, 0, startAddress);
            ConvUInt32toByteArr(ref msgBody, 4, endAddress);
            msgBody[8] = (byte)1;                                                           // Erase_Flash = TRUE, used for ROM devices only

            CdbUpdateMgr.Log("Erasing old application from flash (This step may require up to 2 minutes)", null, TraceEventType.Information, EVerbosity.Major);
            byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.INITIATE_DOWNLOAD, msgBody);          // Build init. download message

            if (!m_PhysicalPort.SendData(txBuff))                                  // Send Init. download message
            {
                return EStatus.PORT_NOT_OPEN;
            }

            // Wait for erasing flash progress
            while (erraseProgressWaitTime < HornetDeviceConfig.INIT_DOWNLOAD_TIMEOUT_MS)           // 150 * 10 * 60 - 90 sec timeout waiting 
            {
                int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

                if (bytesRead != 0)
                {
                    if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.INITIATE_DOWNLOAD_ACK)
                    {
                        switch ((InitiateDownloadStatus)hornetRxBuff[MESSAGE_BODY])
                        {
                            case InitiateDownloadStatus.READY:                // successfully completed
                                CdbUpdateMgr.Log("Hornet erase successfully completed", new Dictionary<string, object> { { "Time :", erraseProgressWaitTime } }, TraceEventType.Information, EVerbosity.Heavy);
                                return EStatus.SUCCESS;

                            case InitiateDownloadStatus.TOO_BIG_FOR_ROM:         // Uploaded PROM image does not fit in hornet ROM
                                return EStatus.TOO_BIG_FOR_ROM;

                            case InitiateDownloadStatus.INVALID_SECTOR:         // One or both sector ends are incorrect
                                return EStatus.INVALID_SECTOR;

                            case InitiateDownloadStatus.IS_WRITE_PROTECTED:         // One or more sectors are write protected, ** ROM Req
                                return EStatus.ROM_WRITE_PROTECTED;

                            case InitiateDownloadStatus.SEQUENCE_ALREADY_ACTIVE:         // A programming or erase sequence is already in progress
                                return EStatus.SEQUENCE_ALREADY_ACTIVE;

                            case InitiateDownloadStatus.BAD_DOMAIN_NUMBER:               // Argument is out of legal range of 0xEE
                                return EStatus.BAD_DOMAIN_NUMBER;

                            case InitiateDownloadStatus.TOO_MANY_DOMAINS:                // No more legal Application Program Headers remain on the table
                                return EStatus.TOO_MANY_DOMAINS;

                            case InitiateDownloadStatus.BOOT_BLOCK_MISMATCH:              // Erase Flash Option Escs was TRUE and Boot Rev for table and ~ PROM do not match
                                return EStatus.BOOT_BLOCK_MISMATCH;

                            default:                                                              // unknown error
                                return EStatus.UNKNOWN_ERROR_FROM_DEVICE;
                        }
                    }
                    else
                    {
                        CdbUpdateMgr.Log("Invalid response received to hornet init download request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                    }
                }

                // Erase can run a long time, so the abort flag is polled between reads. Abort is
                // also sent to the device so it leaves the erase sequence.
                if (m_AbortDownload)            // Not required to check for Spec compliance, better to check since may take more than 10 Sec when called from Image download sequence
                {
                    AbortDownload();
                    return EStatus.ABORT_DOWNLOAD;
                }

                erraseProgressWaitTime += 150;                  // Every 150 millisecond should get back response - as per Spec
            }

            return EStatus.DIDNT_RECIEVED_INIT_DOWNLOAD_RSP;
        }

        /// <summary>
        /// Sends abort and expects one acknowledgement. Callers on error paths ignore its result.
        /// </summary>
        private EStatus AbortDownload()
        {
            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Aborting hornet flash download", null, TraceEventType.Information, EVerbosity.Diagnostic);

            byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.ABORT_DOWNLOAD, null);           // Build request message

            if (!m_PhysicalPort.SendData(txBuff))
            {
                return EStatus.PORT_NOT_OPEN;
            }

            int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

            if (bytesRead != 0)
            {
                if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.ABORT_DOWNLOAD_ACK)
                {
                    return EStatus.SUCCESS;      // Abort download success
                }
                else
                {
                    CdbUpdateMgr.Log("Invalid response received to hornet abort download request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                }
            }

            return EStatus.DIDNT_RECEIVE_ABORT_DOWNLOAD_RSP;
        }

        /// <summary>
        /// Writes the image page by page from the given domain address. Every device error sends
        /// abort before returning.
        /// </summary>
        private EStatus Download(uint DownloadDomainAddress)
        {
            CdbUpdateMgr.Log("Starting hornet flash download", null, TraceEventType.Start, EVerbosity.Major);

            byte[] hornetRxBuff = new byte[6];

            // The body is 132 bytes: a 4-byte big-endian target address followed by one 128-byte
            // page.
            byte[] msgBody = new byte[PAYLOAD_DATA_DOWNLOAD_REQ];

            m_TotalBytesToDownload = (uint)m_BinImageData.GetData.Length;           // Total binary file size
            m_TotalBytesDownloaded = 0;                                             // Inital download size, counter increments every 128 bytes downloaded
            // Integer division counts whole 128-byte pages only, so a 1000-byte image gives 7
            // pages.
            uint wholeNoOfPagesCount = m_TotalBytesToDownload / BinImageData.HORNET_PAGE_SIZE;                // Total number of pages each hornet can suppert max 128 bytes, So no. of pages = Total bytes / 128 
            uint pageDownloadTotalTimeCount = 0;                                    // Overall time taken to download all the pages at hornet flash

            CdbUpdateMgr.Log("Hornet flash download", new Dictionary<string, object> { { "Page Count :", wholeNoOfPagesCount } }, TraceEventType.Information, EVerbosity.Diagnostic);
            for (uint pageId = 0; pageId < wholeNoOfPagesCount; pageId++)
            {
                ConvUInt32toByteArr(ref msgBody, 0, DownloadDomainAddress);         //  Update Download address to which page to be downloaded
                // Each page is the next 128 bytes of the image, taken at the running byte count.
                // It goes into the body after the 4-byte target address.
                Array.Copy(m_BinImageData.GetData, m_TotalBytesDownloaded, msgBody, 4, BinImageData.HORNET_PAGE_SIZE);    //  Fill page to download in to msg body

                byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.DOWNLOAD, msgBody);     // Build request message

                CdbUpdateMgr.Log(string.Format("Downloading hornet page : {0}", pageId), new Dictionary<string, object> { { "Address :", DownloadDomainAddress } }, TraceEventType.Information, EVerbosity.Diagnostic);

                if (!m_PhysicalPort.SendData(txBuff))                               // send current page to be downloaded
                {
                    return EStatus.PORT_NOT_OPEN;
                }

                uint pageWaitTimeCount = 0;
                bool isPageDownloadCompleted = false;

                //  Start downloading the pages
                while (!isPageDownloadCompleted)
                {
                    int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

                    if (bytesRead != 0)
                    {
                        if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.DOWNLOAD_ACK)
                        {
                            switch ((DownloadStatus)hornetRxBuff[MESSAGE_BODY])
                            {
                                case DownloadStatus.SUCCESS:
                                    isPageDownloadCompleted = true;
                                    break;

                                case DownloadStatus.WRITE_FAILED:
                                    AbortDownload();
                                    return EStatus.WRITE_FAILED;

                                case DownloadStatus.INVALID_SECTOR:                 // Target address is in invalid Sector range
                                    AbortDownload();
                                    return EStatus.PAGE_INVALID_SECTOR;

                                case DownloadStatus.NOT_INITIATED:                  // Sequence has not been Initiated
                                    AbortDownload();
                                    return EStatus.NOT_INITIATED;

                                case DownloadStatus.INVALID_DOWNLOAD_MSG:           // Other than Address or Block/Address and/or Block content in error
                                    AbortDownload();
                                    return EStatus.INVALID_DOWNLOAD_MSG;

                                default:
                                    AbortDownload();
                                    return EStatus.PAGE_DOWNLOAD_UNKNOWN_ERROR;      // error unknown
                            }
                        }
                        else
                        {
                            CdbUpdateMgr.Log("Invalid response received to hornet page download request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                        }
                    }
                    else
                    {
                        // Only empty reads advance this counter. The check comes before the add,
                        // so the page is abandoned on the 35th consecutive empty read, once the
                        // count exceeds 5000.
                        if (pageWaitTimeCount > 5000)
                        {
                            AbortDownload();
                            return EStatus.DIDNT_RECEIVE_PAGE_DOWNLOAD_RSP;
                        }

                        // A reply with the wrong designator does not advance the counter, so it is
                        // only logged and the loop reads again.
                        pageWaitTimeCount += 150;
                    }

                    CdbUpdateMgr.Log(string.Format("Hornet Page {0} successfully downloaded", pageId), new Dictionary<string, object> { { "Download time :", pageWaitTimeCount } }, TraceEventType.Information, EVerbosity.Heavy);
                    // Adds a nominal 150 for every receive attempt on every page. It is a rough
                    // total, not measured time.
                    pageDownloadTotalTimeCount = pageDownloadTotalTimeCount + 150;              // Total time taken to download pages so far

                    // Checked on every receive pass, so a user abort lands between reads rather
                    // than only at page boundaries.
                    if (m_AbortDownload)            // Not required to check for Spec compliance, better to check since may take more than 10 Sec when called from Image download sequence
                    {
                        AbortDownload();
                        return EStatus.ABORT_DOWNLOAD;
                    }
                }

                // Finished downloading of one page 128 bytes
                m_TotalBytesDownloaded += BinImageData.HORNET_PAGE_SIZE;
                DownloadDomainAddress += BinImageData.HORNET_PAGE_SIZE;  // increment address to get next page
                // Raised once per finished page. A handler can call GetDownloadProgress to turn
                // the byte counts into a percentage.
                OnPageDownloadEvent(null);
            }

            CdbUpdateMgr.Log("Overall hornet pages download time", new Dictionary<string, object> { { "Download time :", pageDownloadTotalTimeCount } }, TraceEventType.Information, EVerbosity.Heavy);
            return EStatus.SUCCESS;     // Finish downloading all pages
        }

        /// <summary>
        /// Asks the device to finalize the written image and waits up to the nominal 65000 for the
        /// result.
        /// </summary>
        private EStatus TerminateDownload()
        {
            byte[] hornetRxBuff = new byte[MAX_RSP_MESSAGE_SIZE];

            byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.TERMINATE_DOWNLOAD, null);       // Build request message

            uint writeProgressWaitTimeCount = 0;
            CdbUpdateMgr.Log("Terminating hornet flash download", null, TraceEventType.Information, EVerbosity.Diagnostic);

            if (!m_PhysicalPort.SendData(txBuff))
            {
                return EStatus.PORT_NOT_OPEN;
            }

            // Document ALD6674 say 60 sec as max time required to write to flash, For some reason it seams to be fixed time of 20 sec always
            // even if we use Hornet Flash Ram downloader, change to max time as 60 sec => 150 * 10 * 65
            while (writeProgressWaitTimeCount < HornetDeviceConfig.TERMINATE_DOWNLOAD_TIMEOUT_MS)
            {
                int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

                if (bytesRead != 0)
                {
                    if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.TERMINATE_DOWNLOAD_ACK_OK)
                    {
                        CdbUpdateMgr.Log("Hornet flash download successfully terminated", new Dictionary<string, object> { { "Time :", writeProgressWaitTimeCount } }, TraceEventType.Information, EVerbosity.Heavy);
                        return EStatus.SUCCESS;      // Termination success
                    }
                    else
                    {
                        // Abort is sent before the error is decoded. Any non-OK reply thus leaves
                        // the device in the boot block, ready for a new attempt.
                        AbortDownload();                           // Terminate download failed, hence abort download so the hornet stays in boot block
                        if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.TERMINATE_DOWNLOAD_ACK_ERROR)
                        {
                            switch ((TerminateDownloadStatus)hornetRxBuff[MESSAGE_BODY])
                            {
                                case TerminateDownloadStatus.NOT_RECEIVED:                    // Download Image Missing, an Download Page msg was missing
                                    return EStatus.NOT_RECEIVED;

                                case TerminateDownloadStatus.WRITE_FAILED:                    // Flash Download Failed, Flash PROM was write protected or not initialized
                                    return EStatus.TERMINATE_WRITE_FAILED;

                                case TerminateDownloadStatus.NOT_ACTIVE:                     // Flash Download Not Active, Initiate Download was not received 
                                    return EStatus.NOT_ACTIVE;

                                case TerminateDownloadStatus.CHECKSUM_BAD:                    // Flash Checksum bad, Checksum of PROM not possible or bad checksum (ROM defective)
                                    return EStatus.CHECKSUM_BAD;

                                case TerminateDownloadStatus.CANNOT_WRITE_PEROMDIR:           // Cannot write PerommDir, Device was not initialized correctkly
                                    return EStatus.CANNOT_WRITE_PEROMDIR;

                                default:
                                    return EStatus.TERMINATE_DOWNLOAD_UNKNOWN_ERROR;
                            }
                        }
                        else
                        {
                            CdbUpdateMgr.Log("Invalid response received to hornet terminate download request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                        }

                        // Reached when the reply is neither the OK nor the error designator. Abort
                        // has already been sent above.
                        return EStatus.INVALID_TERMINATE_DOWNLOAD_RSP;
                    }
                }

                writeProgressWaitTimeCount += 150;                            // Every 150 millisecond should get back response - as per Spec
            }

            AbortDownload();                                                  // Terminate download failed, hence abort download so the hornet stays in boot block, so that we can try again
            // The loop itself never reads the flag. It only chooses which status to report after
            // the timeout.
            if (m_AbortDownload)                                              // check for the reason of termination, Not required to check for Spec compliance, better to check since may take more than 60 Sec, should come here only if Aborted manually
            {
                return EStatus.ABORT_DOWNLOAD;
            }

            return EStatus.DIDNT_RECIEVED_TERMINATE_DOWNLOAD_RSP;
        }

        /// <summary>
        /// Reads the first 16 bytes of both application domains to pick the download target.
        /// Returns failure if either read gets no reply.
        /// </summary>
        private EStatus IdentifyDownloadDomain(ref uint downloadDomainIndex)
        {
            byte[] hornetRxBuff = new byte[31];                                      //  READ_MEMORY_ACK len is 31

            byte[] appromStartRecord = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };  // Start record   

            // The body is 5 bytes: a 4-byte start address followed by a 1-byte record count.
            byte[] msgBody = new byte[PAYLOAD_DATA_READ_MEMORY_REQ];  // 4byte-Address 1byte-RecCount

            m_AppDomainAddresses[0] = m_HornetDeviceInfo.LowApplicationStartAddress;
            m_AppDomainAddresses[1] = m_HornetDeviceInfo.HighApplicationStartAddress;

            // Defaults to the high domain. The loop below replaces it with every domain whose
            // first 16 bytes read as all 0xFF. If both match, the later (high) one wins, and if
            // neither matches, the high one is kept.
            downloadDomainIndex = m_AppDomainAddresses[1];

            CdbUpdateMgr.Log("Identifying Download ROM directory", null, TraceEventType.Information, EVerbosity.Diagnostic);

            foreach (var appaddress in m_AppDomainAddresses)
            {
                ConvUInt32toByteArr(ref msgBody, 0, appaddress);
                // Record count 16 at 16 bytes each asks for 256 bytes. Only the first 16 returned
                // bytes are compared.
                msgBody[4] = 16;                                //  16 * 16 = 256 byte record to be read 

                byte[] txBuff = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.READ_MEMORY, msgBody);     // Build request message

                if (!m_PhysicalPort.SendData(txBuff))
                {
                    return EStatus.PORT_NOT_OPEN;
                }

                int bytesRead = m_PhysicalPort.RcvData(ref hornetRxBuff, 0);

                if (bytesRead != 0)
                {
                    if (hornetRxBuff[DESIGNATOR] == (byte)MessagesDesignator.READ_MEMORY_ACK)
                    {
                        byte[] dataRead = new byte[16];
                        // The response body starts at MESSAGE_BODY (index 4), so bytes 4..19 are
                        // the first 16 bytes stored at the domain start.
                        Array.Copy(hornetRxBuff, 4, dataRead, 0, 16);
                        bool isApplicationDomain = Enumerable.SequenceEqual(dataRead, appromStartRecord);

                        if (isApplicationDomain)
                        {
                            downloadDomainIndex = appaddress;
                        }
                    }
                }
                else
                {
                    CdbUpdateMgr.Log("Invalid response received to hornet read memory request", new Dictionary<string, object> { { "Response :", BitConverter.ToString(hornetRxBuff) } }, TraceEventType.Error, EVerbosity.Heavy);
                    return EStatus.DIDNT_RECEIVE_READ_MEMORY_RSP;
                }
            }

            return EStatus.SUCCESS;
        }

        private void OnPageDownloadEvent(EventArgs evArgs)
        {
            CdbUpdateMgr.Log("Sending hornet page download event", null, TraceEventType.Information, EVerbosity.Diagnostic);
            EvCalculateDownloadProgress?.Invoke(this, evArgs);
        }

        /// <summary>
        /// Frame layout: control, receiver, sender, designator, optional payload, XOR checksum.
        /// </summary>
        private byte[] BuildTxReq(byte rcvAddr, byte sendAddr, MessagesDesignator designator, byte[] data)
        {
            // Five bytes hold the four header fields plus the checksum. With no payload, index
            // ends at 4, which is the checksum slot.
            byte[] reqMsg = new byte[MESSAGE_BODY + 1];                 // Hornet req msg has at least 4 byte frame structure + 1byte checksum

            int index = 0;

            reqMsg[index++] = FRAME_CONTROL;                            // control not supported
            reqMsg[index++] = rcvAddr;
            reqMsg[index++] = sendAddr;
            reqMsg[index++] = (byte)designator;

            if (data != null)
            {
                // Growing the array by the payload length moves the zeroed checksum slot to the
                // end. Header, payload and checksum then sit at 0..3, 4..4+n-1 and 4+n.
                Array.Resize(ref reqMsg, reqMsg.Length + data.Length);
                Array.Copy(data, 0, reqMsg, index, data.Length);        // Append data
                index += data.Length;
            }

            // XOR of every frame byte gives the checksum. The last slot is still zero here, so it
            // does not change the result. For a poll frame {0, 0, 240, 1} the checksum is 0 ^ 0 ^
            // 240 ^ 1 = 241.
            byte csum = reqMsg.Aggregate((byte)0, (current, dataByte) => (byte)(current ^ dataByte));       // Do checksum hornet style

            reqMsg[index] = csum;                                      // Append checksum

            return reqMsg;
        }

        private void ConvUInt32toByteArr(ref byte[] data, uint index, uint value)
        {
            // Writes the value most significant byte first, so 0x00012345 becomes 00 01 23 45 at
            // data[index..index+3]. The caller's array must have four bytes free from index.
            data[index++] = (byte)((value & 0xFF000000) >> 24);
            data[index++] = (byte)((value & 0x00FF0000) >> 16);
            data[index++] = (byte)((value & 0x0000FF00) >> 8);
            data[index] = (byte)(value & 0x000000FF);
        }

        public uint GetDownloadProgress()
        {
            // Integer percentage, e.g. 256 of 1024 bytes gives 25. The zero check covers the time
            // before Download sets the total, and any erase-only run.
            uint progress = m_TotalBytesToDownload == 0 ? 0 : (m_TotalBytesDownloaded * 100) / m_TotalBytesToDownload;
            CdbUpdateMgr.Log(string.Format("Hornet flash download progress: {0}%", progress), null, TraceEventType.Information, EVerbosity.Diagnostic);
            return progress;            // Percentage
        }

        /// <summary>
        /// Status byte carried in the body of a DOWNLOAD_ACK reply.
        /// </summary>
        private enum DownloadStatus : byte
        {
            SUCCESS = 0,
            WRITE_FAILED = 2,
            INVALID_SECTOR = 3,
            NOT_INITIATED = 5,
            INVALID_DOWNLOAD_MSG = 8
        }

        /// <summary>
        /// Status byte carried in the body of an INITIATE_DOWNLOAD_ACK reply.
        /// </summary>
        private enum InitiateDownloadStatus : byte
        {
            READY = 0,
            TOO_BIG_FOR_ROM = 1,
            INVALID_SECTOR = 2,
            IS_WRITE_PROTECTED = 3,
            SEQUENCE_ALREADY_ACTIVE = 4,
            BAD_DOMAIN_NUMBER = 5,
            TOO_MANY_DOMAINS = 6,
            BOOT_BLOCK_MISMATCH = 7
        }

        // Message Constants
        // At the moment used only Host, Device(Hornet) common messages 
        // and some of those devices specific messages, which are required and
        // which are used in boot block based on ALD-6646-F and ALD-6648-F documents.
        // Not used :- for User block and Device specific messages.
        private enum MessagesDesignator : byte
        {
            RESET_MICRO = 0,                // (Not used) reset microprocessor
            ADDRESS_POLL = 1,               // address poll
            SET_ADDRESS = 2,                // designate permanent network address
            IDENTIFY = 3,                   // request device identification and system configuration status
            READ_MEMORY = 4,                // examine contents of memory region(s)
            WRITE_MEMORY = 5,               // (Not required) modify contents of memory region(s)
            READ_PEROM_ID = 6,              // examine main eprom component identification and write protect flags
            PEROM_DIRECTORY = 7,            // (Not used) retrieve main prom directory for main and/or user applicatoins
            INITIATE_DOWNLOAD = 8,          // erase specified sectors of the PROM in preparation for flash download
            DOWNLOAD = 9,                   // receive flash download page and target write address
            TERMINATE_DOWNLOAD = 10,        // build PROM directory entry to point to newly loaded image and write PROM directory in flash
            DOWNLOAD_BURST = 25,            // Not used :- Single designator used for burst download feature
            ABORT_DOWNLOAD = 42,            // All erased and downloaded application terminate and device ready to accept new download image
            INIT_MFG_DOWNLOAD = 11,         // Not used :- initiate manufacturing programming of ram and system eprom  
            EXECUTE_DIAG_TEST = 14,         // Not Used :- perform test and return status
            EXECUTE_DIAG_TEST_NOACK = 46,   // Not Used :- No ACK
            READ_DIAG_TEST_RESULTS = 15,    // Not Used :- request details of previously executed test
            SERIAL_EE_ERASE = 16,           // Not Used :- issue serial EE erase
            SERIAL_EE_READ = 17,            // Not Used :- issue serial EE read
            SERIAL_EE_WRITE = 18,           // Not Used :- issue serial EE write

            ADDRESS_POLL_ACK = 0x81,        // address poll ack 0x80 | ADDRESS_POLL
            SET_ADDRESS_ACK = 0x82,         // ack designate permanent network address
            IDENTIFY_ACK = 0x83,            // ack request device identification and system configuration status
            READ_MEMORY_ACK = 0x84,         // ack examine contents of.. 
            WRITE_MEMORY_ACK = 0x85,        // (Not required) ack modify contents of memory region(s)
            READ_PEROM_ID_ACK = 0x86,       // ack examine main eprom component identification and write protect flags
            PEROM_DIRECTORY_ACK = 0x87,     // ack (Not used) retrieve main prom directory for main and/or user applicatoins
            INITIATE_DOWNLOAD_ACK = 0x88,   // ack erase specified sectors of the PROM in preparation for flash download
            DOWNLOAD_ACK = 0x89,            // ack receive flash download page and target write address
            TERMINATE_DOWNLOAD_ACK_OK = 0x8A,    // ack- ok -build PROM directory entry to point to newly loaded image and write PROM directory in flash
            TERMINATE_DOWNLOAD_ACK_ERROR = 0xCA, // ack- error 
            ABORT_DOWNLOAD_ACK = 0xAA,      // ack- All erased and downloaded application terminate and device ready to accept new download image
            INIT_MFG_DOWNLOAD_ACK = 0x8B,   // Not used :- ack initiate manufacturing programming of ram and system eprom
            EXECUTE_DIAG_TEST_ACK = 0x8E,   // Not Used :- ack perform test and return status
            READ_DIAG_TEST_RESULTS_ACK = 0x8F,  // Not Used :- ack request details of previously executed test
            SERIAL_EE_ERASE_ACK = 0x90,     // Not Used :- ack - issue serial EE erase
            SERIAL_EE_READ_ACK = 0x91,      // Not Used :- ack - issue serial EE read
            SERIAL_EE_WRITE_ACK = 0x92,     // Not Used :- ack - issue serial EE write
            GENERIC_NEGATIVE_ACK = 0xFF
        }

        /// <summary>
        /// Status byte carried in a TERMINATE_DOWNLOAD_ACK_ERROR reply.
        /// </summary>
        private enum TerminateDownloadStatus : int
        {
            NOT_RECEIVED = 0x01,                 // Download Image Missing, an Download Page msg was missing
            WRITE_FAILED = 0x02,                 // Flash Download Failed, Flash PROM was write protected or not initialized
            NOT_ACTIVE = 0x05,                   // Flash Download Not Active, Initiate Download was not received 
            CHECKSUM_BAD = 0x06,                 // Flash Checksum bad, Checksum of PROM not possible or bad checksum (ROM defective)
            CANNOT_WRITE_PEROMDIR = 0x07         // Cannot write PerommDir, Device was not initialized correctkly
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.CdbServices.CdbUpdateInterfaces;
using EStatus = Velledex.CdbServices.CdbUpdateInterfaces.EStatus;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
	/// <summary>
	/// Holds the data and invokes the functionality of the boot block. 
	/// Creates an object for the image that is to be downloaded to the PIC Device, which stores the intermediate data
	/// and sends it to the Boot Block when requested.     
	/// </summary>
	internal class PicFlashLoader
	{
		#region Enums

		/// <summary>
		/// Command bytes sent in the third byte of a request; ACK and NACK are also matched against
		/// the first byte of a write response.
		/// </summary>
		private enum Command : byte
		{
			NACK = 0x00,
			ACK = 0x01,
			READ_PM = 0x02,
			WRITE_PM = 0x03,
			WRITE_CM = 0x07,
			RESET = 0x08,
			READ_ID = 0x09
		} ;

		/// <summary>
		/// Values follow the Intel hex record type codes, so the declaration order must not change;
		/// only DATA, END_OF_FILE and EXT_LINER_ADDRESS are handled and any other type fails
		/// parsing.
		/// </summary>
		private enum RecordType : byte
		{
			DATA,
			END_OF_FILE,
			EXT_SEGMENT_ADDRESS,
			START_SEGMENT_ADDRESS,
			EXT_LINER_ADDRESS,
			START_LINER_ADDRESS
		} ;

		#endregion

		#region Private Members

		private readonly IPhysicalPort m_PhysicalPort;
		private readonly PicDeviceInfo m_PicDeviceInfo;
		private PicPageMem[] m_ProgramMemPages;
		private PicPageMem[] m_ConfigWords;
		private uint m_TotalBytesToDownload;
		private uint m_TotalBytesDownloaded;
        /// <summary>
        /// Polled between records and while waiting for replies; once set, the chip is sent a reset
        /// and the running operation returns ERR_DOWNLOAD_ABORTED.
        /// </summary>
        public bool m_AbortDownload;

		#endregion

		#region Constants

		private const uint MAX_RSP_MESSAGE_SIZE = 15;
		/// <summary>
		/// Frame control, address, command, two command data bytes and the XOR checksum.
		/// </summary>
		private const ushort PIC_BBLK_REQ_SIZE = 6;
		private const ushort WRITEPM_RSP_MSG_SIZE = 1;
		/// <summary>
		/// Only the low three bytes of the little-endian address are sent, so addresses must stay
		/// below 0x1000000.
		/// </summary>
		private const ushort PIC_ADDRESS_SIZE = 3; //in bytes
		private const byte FRAME_CONTROL = 0x11;
		private const byte ADDRESS = 0x01;

		// index of device ID as received from PIC
		private const byte PIC_DEVICE_ID_LOW_BYTE = 0;
		private const byte PIC_DEVICE_ID_HIGH_BYTE = 1;

		// index of processor Id as received from PIC
		private const byte PIC_PROCESSOR_ID_BYTE = 5;

		//index of bootblock software revision as received from PIC
		private const byte PIC_BBLK_REV_BYTE = 8;

		//expected boot block version
		private const byte PIC_BBLK_SW_REV_SUPPORTED = 1;

		//HEX file constants

		private const byte NUM_BYTES_FIELD_OFFSET = 1;
		/// <summary>
		/// Offsets are character positions in the hex line; position 0 holds the ':' start code.
		/// </summary>
		private const byte ADDRESS_FIELD_OFFSET = 3;
		private const byte RECORD_TYPE_FIELD_OFFSET = 7;
		private const byte DATA_FIELD_OFFSET = 9;
		private const byte BASE_OF_DATA_FIELD = 16;
		private const byte EXT_ADDRESS_SHIFT = 16;

        #endregion
        /// <summary>
        /// Raised after each page or configuration word is written; handlers can call
        /// GetDownloadProgress for the percentage.
        /// </summary>
        public event EventHandler EvCalculateDownloadProgress;
        #region Constructor

        public PicFlashLoader(IPhysicalPort physicalPort)
		{
			m_PhysicalPort = physicalPort;
			m_TotalBytesDownloaded = 0;
			m_TotalBytesToDownload = 0;
			m_AbortDownload = false;
			m_PicDeviceInfo = new PicDeviceInfo();
		}

		#endregion

		#region Public Methods

        /// <summary>
        /// Reads the PIC device id, extracts the hex image and downloads it onto the PIC device, then restarts the processor.
        /// It returns EStatus.SUCCESS if fw download is successful, else returns appropriate error codes.
        /// </summary>
        /// <param name="picHexStream">stream to the PIC Hex image file</param>
        /// <returns></returns>
        public EStatus ImageDownload(Stream picHexStream)
		{
			CdbUpdateMgr.Log("Starting PIC flash download", null, System.Diagnostics.TraceEventType.Start, EVerbosity.VERBOSE_DETAIL_MESSAGE);
            
			// Reset here so a repeated download restarts progress at zero; the total to download
			// is counted afresh from the new image.
			m_TotalBytesDownloaded = 0;
			m_TotalBytesToDownload = 0;

			EStatus returnStatus = ReadId();
			if (returnStatus != EStatus.SUCCESS)
			{
				CdbUpdateMgr.Log("Error while reading PIC part ID", new Dictionary<string, object>{{"Status :", returnStatus}},
					System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
				return returnStatus;
			}

			CdbUpdateMgr.Log("PIC device info", new Dictionary<string, object>
												{{"Device Id :", m_PicDeviceInfo.m_DeviceId},
												 {"Num PM pages:", m_PicDeviceInfo.NumProgramMemPages},
												 {"Num CM words:", m_PicDeviceInfo.NumConfigWords}},
				System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);

			// Must run after ReadId, because page layout and the family check depend on the device
			// info it fills in.
			returnStatus = ExtractHexFile(picHexStream);

			if (returnStatus != EStatus.SUCCESS) 
			{
				CdbUpdateMgr.Log("Error while reading PIC hex image file", new Dictionary<string, object>{{"Status :", returnStatus}},
					System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
				return returnStatus;
			}

			returnStatus = Download();
            if (returnStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Error while downloading PIC flash", new Dictionary<string, object> { { "Status :", returnStatus } },
                    System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
            }
            else 
			{
				// The restart is only sent after a complete download, so a failed write leaves the
				// chip in its boot block.
				returnStatus = RestartProcessor();
			    
				if (returnStatus != EStatus.SUCCESS)
				{
					CdbUpdateMgr.Log("Error while restarting PIC", new Dictionary<string, object> { { "Status :", returnStatus } },
						System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
				}
			}

			return returnStatus;
		}

		/// <summary>
		/// Gets the PIC flash download progress
		/// </summary>
		/// <returns>Return value indicates the % of Image downloaded</returns>
		public uint GetDownloadProgress()
		{
			// For example 3072 of 12288 bytes gives 307200 / 12288 = 25; the zero check avoids
			// dividing before any hex data has been parsed.
			uint downLoadStatus = (m_TotalBytesToDownload == 0) ? 0 : (m_TotalBytesDownloaded * 100) / m_TotalBytesToDownload;
			CdbUpdateMgr.Log(string.Format("PIC flash download progress: {0}%", downLoadStatus), null, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);
			return downLoadStatus;
		}

        /// <summary>
        /// Checks the PIC boot block firmware version
        /// </summary>
        /// <returns></returns>
		public EStatus CheckBootBlkVersion() 
		{			
			return ReadId();
		}

        /// <summary>
        /// Reads the PIC Device ID information from the PIC Device.
        /// </summary>
        /// <returns> '0' if successful; else an appropriate error code will be returned.  
        /// Error Code 303, if PIC device does not support boot block version</returns>
        public EStatus ReadId()
        {
            EStatus returnStatus = EStatus.ERR_RESPONSE_DATA_INVALID; 

            byte[] response = new byte[100];

            byte[] request = new byte[PIC_BBLK_REQ_SIZE];

            int count = 0;

            //frame control
            request[count++] = FRAME_CONTROL;

            //address
            request[count++] = ADDRESS;

            //message
            request[count++] = (byte)Command.READ_ID;

            //command data
            request[count++] = 0;
            request[count++] = 0;

            // XOR of every byte before the checksum; the same rule is used by every request
            // builder in this class.
            byte checksum = request.Take(count).Aggregate<byte, byte>(0, (current, dataByte) => (byte)(current ^ dataByte));

            //checksum
            request[count] = checksum;

            int responseWaitTime = 0;

            m_PhysicalPort.Flush();

            CdbUpdateMgr.Log("Reading PIC device Id", null, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

            // The counter is not a byte count: it grows by 150 per attempt, so the request is
            // resent up to about 34 times.
            while (responseWaitTime < PicDeviceConfig.READ_ID_TIMEOUT_MS)
            {
                if (!m_PhysicalPort.SendData(request))
                {
                    return EStatus.ERRCOMM_DEV_DATA_WRITE;
                }

                int readTimeOut = 25; 

                // Any non-empty reply is taken as the identity frame and its length is not
                // checked.
                int bytesRead = m_PhysicalPort.RcvData(ref response, readTimeOut);

                if (bytesRead != 0)
                {
                    // extract device id, processor id and boot blk software id from raw data
                    m_PicDeviceInfo.m_DeviceId = (ushort)(((response[PIC_DEVICE_ID_HIGH_BYTE] << 8) & 0xFF00) | (response[PIC_DEVICE_ID_LOW_BYTE] & 0x00FF));

                    // The processor id is the upper nibble of byte 5.
                    m_PicDeviceInfo.m_ProcessorId = (byte)((response[PIC_PROCESSOR_ID_BYTE] >> 4) & 0xF);

                    m_PicDeviceInfo.m_BblkSWRev = response[PIC_BBLK_REV_BYTE];

                    CdbUpdateMgr.Log("PIC device Id successfully read", new Dictionary<string,object>{{"Time :", responseWaitTime},{"Response :", BitConverter.ToString(response)}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);

                    if (m_PicDeviceInfo.m_BblkSWRev != PIC_BBLK_SW_REV_SUPPORTED)
                    {
                        CdbUpdateMgr.Log(String.Format("Received Unexpected BBlkSwRev: {0}", m_PicDeviceInfo.m_BblkSWRev), EVerbosity.VERBOSE_DATA_MESSAGE);
                        // A wrong boot block revision does not end the loop; the request is
                        // retried and this error is returned only if no later reply matches.
                        returnStatus = EStatus.ERR_BOOT_BLOCK_VERSION_NOT_SUPPORTED;
                    }
                    else
                    {
                        CdbUpdateMgr.Log(String.Format("Received Expected BBlkSwRev: {0}", m_PicDeviceInfo.m_BblkSWRev), EVerbosity.VERBOSE_DATA_MESSAGE);
                        returnStatus = EStatus.SUCCESS;
                        break;
                    }
                }

                responseWaitTime += 150;
                CdbUpdateMgr.Log(String.Format("Serial Read Timeout: {0} ", responseWaitTime), EVerbosity.VERBOSE_DATA_MESSAGE);
            }
            
            return returnStatus;
        }
		#endregion

		#region Private Methods

		/// <summary>
		/// Extracts the individual records from the PIC hex file.
		/// Segregates the pic program memory and configuration words in proper address alignment.
		/// </summary>
		/// <param name="fileStream">PIC hex image file stream</param>
		/// <returns>Returns EStatus.SUCCESS if the file is processed successfully else an appropriate error code</returns>
		private EStatus ExtractHexFile(Stream fileStream)
		{
			CdbUpdateMgr.Log("Extracting PIC hex image file", new Dictionary<string, object>{{"File :", "PIC Hex image"}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

			if (m_PicDeviceInfo.Family == PicFamily.DS_PIC30_F) 
			{
				return EStatus.ERR_DS_PIC30F_NOT_SUPPORTED;
			}

			ushort numProgramMemPages = (ushort)m_PicDeviceInfo.NumProgramMemPages;
			ushort numConfigWords = (ushort)m_PicDeviceInfo.NumConfigWords;

			// Page buffers are created afresh for each image, so no data from an earlier image
			// remains in them.
			m_ProgramMemPages = null;
			m_ConfigWords = null;
			if (m_ProgramMemPages == null)
			{
				m_ProgramMemPages = new PicPageMem[numProgramMemPages];
			}

			if (m_ConfigWords == null)
			{
				m_ConfigWords = new PicPageMem[numConfigWords];
			}

			for (ushort countPm = 0; countPm < numProgramMemPages; countPm++)
			{
				if (m_ProgramMemPages[countPm] == null)
				{
					// Page start addresses are in instruction address units: page n starts at the
					// program memory start plus n times instructions per page times words per
					// instruction.
					m_ProgramMemPages[countPm] = new PicPageMem(m_PicDeviceInfo.ProgramMemStartAddress + (m_PicDeviceInfo.NumInstProgramMemPage * countPm * m_PicDeviceInfo.PicInstSizeWords), 
																PageMemoryType.PROGRAM, m_PicDeviceInfo.ProgramMemPageSize);
				}
			}

			for (ushort countCm = 0; countCm < numConfigWords; countCm++)
			{
				if (m_ConfigWords[countCm] == null)
				{
					m_ConfigWords[countCm] = new PicPageMem(m_PicDeviceInfo.ConfigMemStartAddress + (countCm * m_PicDeviceInfo.PicInstSizeWords), 
															PageMemoryType.CONFIGURATION, m_PicDeviceInfo.ConfigWordSize);
				}
			}

			var streamReader = new StreamReader(fileStream);

			uint extendedAddress = 0;

			var returnStatus = EStatus.ERR_CDB_REGION_EXTRACT_FAILURE;

			while (!streamReader.EndOfStream)
			{
				string record = streamReader.ReadLine();

				// ReadLine returns null only at end of stream; a blank line is an empty string and
				// is handled by the else branch.
				if (!string.IsNullOrEmpty(record)) //hex data is available
				{
					byte numBytes = Convert.ToByte(record.Substring(NUM_BYTES_FIELD_OFFSET, 2), BASE_OF_DATA_FIELD);
					uint lower16bitOffset = Convert.ToUInt32(record.Substring(ADDRESS_FIELD_OFFSET, 4), BASE_OF_DATA_FIELD);
					byte recordType = Convert.ToByte(record.Substring(RECORD_TYPE_FIELD_OFFSET, 2), BASE_OF_DATA_FIELD);

				    returnStatus = EStatus.SUCCESS;
					switch (recordType)
					{
						case (byte)RecordType.DATA:
							//calculate the pic address based on the hex records
							lower16bitOffset = (lower16bitOffset + extendedAddress) / m_PicDeviceInfo.PicInstSizeWords; 
							returnStatus = ExtractPageData(lower16bitOffset, numBytes, record.Substring(DATA_FIELD_OFFSET));
							break;
						case (byte)RecordType.END_OF_FILE:
							break;
						case (byte)RecordType.EXT_LINER_ADDRESS:
							extendedAddress = Convert.ToUInt32(record.Substring(DATA_FIELD_OFFSET, 4), BASE_OF_DATA_FIELD);
							// The data field of this record holds the upper 16 bits of the
							// address; for example 0x0001 gives 0x10000.
							extendedAddress = extendedAddress << EXT_ADDRESS_SHIFT;
							break;
						default:
							returnStatus = EStatus.ERR_HEX_RECORD_NOT_SUPPORTED;
							break;
					}
				}
				else
				{
					CdbUpdateMgr.Log("Blank line in hex image", null, System.Diagnostics.TraceEventType.Information,
						EVerbosity.VERBOSE_DATA_MESSAGE);
				}
                if (m_AbortDownload)
                {
                    RestartProcessor();
                    returnStatus = EStatus.ERR_DOWNLOAD_ABORTED;
                }
				if (returnStatus != EStatus.SUCCESS)
				{
					CdbUpdateMgr.Log("Parsing hex image data failed", new Dictionary<string, object>{{"Status :", returnStatus}, {"hex image data :", record}},
						System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
					break;
				}
			}

			// Reaching the end of the stream overrides an error from the last record, including an
			// abort or unsupported record raised on the final line.
			if (streamReader.EndOfStream) 
			{
				returnStatus = EStatus.SUCCESS;
			}

			return returnStatus;
		}

		/// <summary>
		/// Downloads the page memory and configuration words to the PIC device
		/// </summary>
		/// <returns>Returns EStatus.SUCCESS if the page memory and configuration words are downloaded successfully else an appropriate error code</returns>
		private EStatus Download()
		{
			CdbUpdateMgr.Log("Starting PIC PM and CM pages download", null, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

			byte[] firstPageData = new byte[m_PicDeviceInfo.ProgramMemPageSize + 1];
			// The first program memory page is read back from the device so its first instruction
			// can be preserved.
			var returnStatus = ReadPm(m_ProgramMemPages[0].StartAddress, ref firstPageData);

			if (returnStatus != EStatus.SUCCESS)
			{
				CdbUpdateMgr.Log("Reading first PM page failed", new Dictionary<string, object>{{"Status :", returnStatus}}, 
					System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
				return returnStatus;
			}

			var firstInst = new byte[m_PicDeviceInfo.PicInstSizeByte];
			// The device sends the instruction upper byte first, so it is reversed into the low,
			// high, upper order used in the page buffers.
			firstInst[0] = firstPageData[2];// 3rd byte received is low byte in PIC
			firstInst[1] = firstPageData[1];// 2nd byte received is high byte in PIC
			firstInst[2] = firstPageData[0];// 1st byte received is upper byte in PIC

			// Writing the device's own first instruction into page 0 also marks page 0 as not
			// empty, so page 0 is always written.
			returnStatus = m_ProgramMemPages[0].InsertData(m_PicDeviceInfo, m_PicDeviceInfo.ProgramMemStartAddress, firstInst);
			if (returnStatus != EStatus.SUCCESS)
			{
				return returnStatus;
			}

			uint countPm;

			for (countPm = 0; countPm < m_PicDeviceInfo.NumProgramMemPages; countPm++) 
			{
				// Pages the hex image never touched are skipped, leaving that flash on the device
				// as it is.
				if (!m_ProgramMemPages[countPm].IsEmpty) 
				{
                    CdbUpdateMgr.Log(String.Format("Downloading PIC PM page {0}", countPm), new Dictionary<string, object> { { "Address :", m_ProgramMemPages[countPm].StartAddress } }, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);
                    returnStatus = WritePm(m_ProgramMemPages[countPm].StartAddress, m_ProgramMemPages[countPm].PageData);
					if (returnStatus != EStatus.SUCCESS) 
					{
						break;
					}

					m_TotalBytesDownloaded += m_PicDeviceInfo.ProgramMemPageSize;
					OnPageDownloadEvent(null);
				}
			}

			if (returnStatus != EStatus.SUCCESS) 
			{
				return returnStatus;
			}

			uint countCm;
			// Every configuration word is written, including ones the image left at the erased
			// value.
			for (countCm = 0; countCm < m_PicDeviceInfo.NumConfigWords; countCm++) 
			{
				CdbUpdateMgr.Log(String.Format("Downloading PIC CM word {0}", countCm), new Dictionary<string, object>{{"Address :", m_ConfigWords[countCm].StartAddress}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);
				returnStatus = WriteCm(m_ConfigWords[countCm].StartAddress, m_ConfigWords[countCm].PageData);
				if (returnStatus != EStatus.SUCCESS) 
				{
					break;
				}

				m_TotalBytesDownloaded += m_PicDeviceInfo.ConfigWordSize;
				OnPageDownloadEvent(null);
			}

			return returnStatus;
		}

		/// <summary>
		/// Converts the hex record into byte array and repacks it for updating the page in the PIC device.
		/// </summary>
		/// <param name="address">The pic instruction address.</param>
		/// <param name="numBytes">Number of bytes in the specified hex record</param>
		/// <param name="hexData">Pic instruction data as hex text</param>
		/// <returns>Returns EStatus.SUCCESS if the page data are extracted successfully else an appropriate error code</returns>
		private EStatus ExtractPageData(uint address, byte numBytes, string hexData)
		{
			var data = new byte[m_PicDeviceInfo.PicInstSizeByte];

			var returnStatus = EStatus.ERR_CDB_REGION_EXTRACT_FAILURE;

			// Each instruction takes four bytes in the hex data: three data bytes and one padding
			// byte that is skipped.
			for (byte count = 0; count < numBytes; count += 4)
			{
				data[0] = Convert.ToByte(hexData.Substring(count * 2, 2), BASE_OF_DATA_FIELD);
				data[1] = Convert.ToByte(hexData.Substring((count + 1) * 2, 2), BASE_OF_DATA_FIELD);
				data[2] = Convert.ToByte(hexData.Substring((count + 2) * 2, 2), BASE_OF_DATA_FIELD);

				if (address < m_PicDeviceInfo.ConfigMemStartAddress)
				{
					//pic program memory
					uint pageNumber = (address - m_PicDeviceInfo.ProgramMemStartAddress)/(m_PicDeviceInfo.NumInstProgramMemPage * m_PicDeviceInfo.PicInstSizeWords);

                    if (pageNumber >= m_PicDeviceInfo.NumProgramMemPages)
					{
						returnStatus = EStatus.ERR_PM_PAGE_NUM_OUT_OF_RANGE;
					}
					else 
					{
						// Each page is counted toward the total only once, when its first
						// instruction arrives.
						if (m_ProgramMemPages[pageNumber].IsEmpty) 
						{
							m_TotalBytesToDownload += m_PicDeviceInfo.ProgramMemPageSize;
						}

						returnStatus = m_ProgramMemPages[pageNumber].InsertData(m_PicDeviceInfo, address, data);
					}
				}
				else
				{
					//pic configuration memory
					uint configWordOffset = (address - m_PicDeviceInfo.ConfigMemStartAddress)/(m_PicDeviceInfo.NumInstConfigPage * m_PicDeviceInfo.PicInstSizeWords);

					if (configWordOffset >= (m_PicDeviceInfo.NumConfigWords))
					{
						returnStatus = EStatus.ERR_PM_PAGE_NUM_OUT_OF_RANGE;
					}
					else 
					{
						// Counted for every instruction, so a configuration word written by
						// several records counts more than once.
						m_TotalBytesToDownload += m_PicDeviceInfo.PicInstSizeByte;
						returnStatus = m_ConfigWords[configWordOffset].InsertData(m_PicDeviceInfo, address, data);
					}
				}

				if (returnStatus != EStatus.SUCCESS)
				{
					CdbUpdateMgr.Log("Error while extracting page data", new Dictionary<string, object>{{"Status :", returnStatus}, {"Count :", count}, {"Address :", address}, {"data :", BitConverter.ToString(data)}}, 
						System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);
					break;
				}

				// Consecutive instructions are PicInstSizeWords address units apart.
				address += m_PicDeviceInfo.PicInstSizeWords;
			}

			return returnStatus;
		}

		/// <summary>
		///  Sends the request to read the PIC page memory from the specified address in PIC device and copies the page data. 
		/// </summary>
		/// <param name="address">PIC Program memory address. </param>
		/// <param name="pageData"> Page data received from PIC device</param>
		/// <returns>Returns EStatus.SUCCESS if page memory is read successfully else an appropriate error code</returns>
		private EStatus ReadPm(uint address, ref byte[] pageData)
		{
			byte[] pAddress = BitConverter.GetBytes(address);
			// Only the two low bytes of the length are sent, in little-endian order.
			byte[] length = BitConverter.GetBytes(PIC_ADDRESS_SIZE); 

			//the read request data block has 3 bytes: frame control, address, fragment length + 3 byte for address, command and cksum
			var request = new byte[3 + PIC_ADDRESS_SIZE + 3];

			int count = 0;

			//frame control
			request[count++] = FRAME_CONTROL;

			//address
			request[count++] = ADDRESS;

			//message
			request[count++] = (byte)Command.READ_PM;

			//length
			request[count++] = length[0];
			request[count++] = length[1];

			//message
			Array.Copy(pAddress, 0, request, count, PIC_ADDRESS_SIZE);
			count += PIC_ADDRESS_SIZE;

			byte checksum = request.Take(count).Aggregate<byte, byte>(0, (current, dataByte) => (byte)(current ^ dataByte));

			//CRC
			request[count] = checksum;

			// variable to keep track of total time spent waiting for all bytes in a message
			int responseWaitTime = 0;

			CdbUpdateMgr.Log("Reading PM page", new Dictionary<string, object>{{"Address :", address}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

			if (!m_PhysicalPort.SendData(request))
			{
				return EStatus.ERRCOMM_DEV_DATA_WRITE;
			}

			while (responseWaitTime < PicDeviceConfig.READ_PAGE_MEM_TIMEOUT_MS)
			{
				int readTimeOut = 500; 

				// Any non-empty reply counts as success; its length is not checked against the
				// page size.
				int bytesRead = m_PhysicalPort.RcvData(ref pageData, readTimeOut);

				if (bytesRead != 0)
				{
					CdbUpdateMgr.Log("PM Page successfully read", new Dictionary<string, object>{{"Read time :", responseWaitTime}}, 
						System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);
					return EStatus.SUCCESS;
				}
                if (m_AbortDownload)
                {
                    RestartProcessor();
                    return EStatus.ERR_DOWNLOAD_ABORTED;
                }
				// The counter adds up timeout values, giving at most six reads of 500 ms before
				// failing.
				responseWaitTime += readTimeOut;
            }

			return EStatus.ERR_READ_PM_TIMEOUT;
		}

		/// <summary>
		/// Sends the request to write the PIC (Program Memory) page to the specified address in PIC device.
		/// It validates the response and reports any discrepancies to the calling function. 
		/// </summary>
		/// <param name="address">PIC Program memory address. </param>
		/// <param name="pageData"> Page data to be written to the PIC device</param>
        /// <returns>Returns EStatus.SUCCESS if page memory is written successfully else an appropriate error code</returns>
        private EStatus WritePm(uint address, byte[] pageData)
		{
			byte[] pAddress = BitConverter.GetBytes(address);

			//the response data block has coming for SOF, address,fragment length, status, writePmStatus and checksum
			var response = new byte[MAX_RSP_MESSAGE_SIZE];

			//the write request data block has 3 bytes: frame control, address, fragment length + pageDataSize + 3 byte for address, command and cksum
			var request = new byte[3 + PIC_ADDRESS_SIZE + pageData.Length + 3];

		    // The length field covers the three address bytes plus the page data; for example a
		    // 192-byte page gives 195, sent as 0xC3 0x00.
		    byte[] length = BitConverter.GetBytes(PIC_ADDRESS_SIZE + pageData.Length); 

			int count = 0;

			//frame control
			request[count++] = FRAME_CONTROL;

			//address
			request[count++] = ADDRESS;

			//message
			request[count++] = (byte)Command.WRITE_PM;

			//length
			request[count++] = length[0];
			request[count++] = length[1];

			//address in message
			Array.Copy(pAddress, 0, request, count, PIC_ADDRESS_SIZE);
			count += PIC_ADDRESS_SIZE;

			//pageData
			Array.Copy(pageData, 0, request, count, pageData.Length);
			count += pageData.Length;

			byte checksum = request.Take(count).Aggregate<byte, byte>(0, (current, dataByte) => (byte)(current ^ dataByte));

			//checksum
			request[count] = checksum;

			// variable to keep track of total time spent waiting for all bytes in a message
			int responseWaitTime = 0;

			CdbUpdateMgr.Log("Writing PM page", new Dictionary<string, object>{{"Address :", address}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);
			// The request is sent only once; later rounds only wait for a reply, up to 20 reads of
			// 150 ms.
			if (!m_PhysicalPort.SendData(request))
			{
				return EStatus.ERRCOMM_DEV_DATA_WRITE;
			}
			var stopWatch = new System.Diagnostics.Stopwatch();
			stopWatch.Start();
			while (responseWaitTime < PicDeviceConfig.WRITE_PAGE_MEM_TIMEOUT_MS)
			{
			    var elapsedTimeMessage = $"ElapsedTime: {stopWatch.ElapsedMilliseconds} msec";
				CdbUpdateMgr.Log(elapsedTimeMessage, new Dictionary<string, object>{{"Write time :", stopWatch.ElapsedMilliseconds}	}, System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
				int readTimeOut = 150; // timeout after 150 milli seconds

				int bytesRead = m_PhysicalPort.RcvData(ref response, readTimeOut);

				if (bytesRead != 0)
				{
					// Only the first byte of the reply is checked; a reply that is neither ACK nor
					// NACK is logged and the wait continues.
					if (response[0] == (byte)Command.ACK)
					{
						CdbUpdateMgr.Log("PM Page successfully written", new Dictionary<string, object>{{"Write time :", responseWaitTime}}, 
							System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);
						return EStatus.SUCCESS;
					}
					else if (response[0] == (byte)Command.NACK)
					{
						CdbUpdateMgr.Log("PM Page Neg Ack", new Dictionary<string, object>{{"Write time :", responseWaitTime}}, 
							System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);
						return EStatus.ERR_NEG_ACK;
					}
					else 
					{
						CdbUpdateMgr.Log("Invalid response to write PM request", new Dictionary<string, object>{{"Response :", BitConverter.ToString(response)}},
							System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_ERROR);
					}
				}
                if (m_AbortDownload)
                {
                    RestartProcessor();
                    return EStatus.ERR_DOWNLOAD_ABORTED;
                }

				responseWaitTime += readTimeOut;
            }
            return EStatus.ERR_WRITE_PM_TIMEOUT;
        }

		/// <summary>
		/// Sends the request to write the PIC (Configuration Memory) free format fields to the specified address in PIC device.
		/// It validates the response and reports any discrepancies to the calling function. 
		/// </summary>
		/// <param name="address">PIC Configuration memory address. </param>
		/// <param name="configData"> Configuration data to be written to the PIC device</param>
        /// <returns>Returns EStatus.SUCCESS if the configuration word is written successfully else an appropriate error code</returns>
        private EStatus WriteCm(uint address, byte[] configData)
		{
			byte[] pAddress = BitConverter.GetBytes(address);
			//the response data block has coming for SOF, address,fragment length, status, writConfigStatus and checksum
			var response = new byte[MAX_RSP_MESSAGE_SIZE];

			//the write request data block has 3 bytes: frame control, address, fragment length + configDataSize + 3 byte for address, command and cksum
			var request = new byte[3 + PIC_ADDRESS_SIZE + configData.Length + 3];

			byte[] length = BitConverter.GetBytes(PIC_ADDRESS_SIZE + configData.Length);

			int count = 0;

			//frame control
			request[count++] = FRAME_CONTROL;

			//address
			request[count++] = ADDRESS;

			//message
			request[count++] = (byte)Command.WRITE_CM;

			//length
			request[count++] = length[0];
			request[count++] = length[1];

			//address in message
			Array.Copy(pAddress, 0, request, count, PIC_ADDRESS_SIZE);
			count += PIC_ADDRESS_SIZE;

			//configData
			Array.Copy(configData, 0, request, count, configData.Length);
			count += configData.Length;

			byte checksum = request.Take(count).Aggregate<byte, byte>(0, (current, dataByte) => (byte)(current ^ dataByte));

			//checksum
			request[count] = checksum;

			// variable to keep track of total time spent waiting for all bytes in a message
			int responseWaitTime = 0;

			CdbUpdateMgr.Log("Writing CM word", new Dictionary<string, object>{{"Address :", address}}, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

			while (responseWaitTime < PicDeviceConfig.WRITE_CONFIG_MEM_TIMEOUT_MS)
			{
				// Unlike WritePm, the request is resent on every round until an ACK arrives, up to
				// 12 rounds of 250 ms.
				if (!m_PhysicalPort.SendData(request))
				{
					return EStatus.ERRCOMM_DEV_DATA_WRITE;
				}

				int readTimeOut = 250; // timeout after 250 milli seconds

				int bytesRead = m_PhysicalPort.RcvData(ref response, readTimeOut);

				if (bytesRead != 0)
				{
					if (response[0] == (byte)Command.ACK)
					{
						CdbUpdateMgr.Log("CM word successfully written", new Dictionary<string, object>{{"Write time :", responseWaitTime}}, 
							System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_DATA_MESSAGE);
						return EStatus.SUCCESS;
					}
					else
					{
						CdbUpdateMgr.Log("Invalid response to write CM request", new Dictionary<string, object>{{"Response :", BitConverter.ToString(response)}}, 
							System.Diagnostics.TraceEventType.Error, EVerbosity.VERBOSE_DATA_MESSAGE);
					}
				}
                if (m_AbortDownload)
                {
                    RestartProcessor();
                    return EStatus.ERR_DOWNLOAD_ABORTED;
                }
				responseWaitTime += readTimeOut;
            }

			return EStatus.ERR_WRITE_CM_TIMEOUT;
		}

        /// <summary>
        /// Sends the reset request to restart the PIC processor.
        /// </summary>
        /// <returns>Returns EStatus.SUCCESS if the reset request is sent successfully else an appropriate error code</returns>
        private EStatus RestartProcessor()
		{
			var request = new byte[PIC_BBLK_REQ_SIZE];

			int count = 0;

			//frame control
			request[count++] = FRAME_CONTROL;

			//address
			request[count++] = ADDRESS;

			//message
			request[count++] = (byte)Command.RESET;

			//command data
			request[count++] = 0;
			request[count++] = 0;

			byte checksum = request.Take(count).Aggregate<byte, byte>(0, (current, dataByte) => (byte)(current ^ dataByte));

			//checksum
			request[count] = checksum;

			CdbUpdateMgr.Log("Restarting PIC processor", null, System.Diagnostics.TraceEventType.Information, EVerbosity.VERBOSE_EVENT_NOTIFY);

			if (!m_PhysicalPort.SendData(request))
			{
				return EStatus.ERRCOMM_DEV_DATA_WRITE;
			}

			// Success only means the reset request was sent; no reply is awaited.
			return EStatus.SUCCESS;
		}

        /// <summary>
        /// A Progress Update Event triggered to update the GUI with the Downloaded PIC Memory Status
        /// </summary>
        /// <param name="evArgs">Event Arguments passed to the Event Notifier</param>
        private void OnPageDownloadEvent(EventArgs evArgs) 
		{
			CdbUpdateMgr.Log("Sending PIC page download event", null, System.Diagnostics.TraceEventType.Information,	EVerbosity.VERBOSE_EVENT_NOTIFY);
			EvCalculateDownloadProgress?.Invoke(this,evArgs);
		}

		#endregion

	}

}

/*
 * Reads the device's characterization memory through a fixed sequence of calibration requests,
 * joins the segmented upload into one byte buffer, and deserializes it as report, data block and
 * user buffer, in that order. The parsed parts replace the shared latest-characterization object
 * as one unit under MApiManagerLock. After that, the firmware revision string fetched at the start
 * adjusts the pot defaults and the _mHartPsCurrentMeasProhibited flag. The TextWriter overload
 * runs the same retrieval, then copies the stored parts into a CDefaultFormat and writes it out as
 * XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

using Velledex.CdbServices.CdbHrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization;
using Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData;
using static Velledex.CdbServices.CdbHrdwImplementation.CharacterizationData.CUser;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    // **************************************************************************
    public sealed partial class CdbApiManager
    {

        #region sub-Class
        /* *************************************************************************** */
        // To update/reset the object
        public sealed partial class Characterization
        {

            #region Method & Functions

            /* *************************************************************************** */
            // With all objects
            public static void 
            ResetLatestData()
            {
                CdbApiManager.Log("Resetting latest characterization completely", null, TraceEventType.Warning, EVerbosity.Verbose);

                // The lock is reentrant for the owning thread, so this can be called from
                // UpdateCharacterizationData while that method already holds MApiManagerLock.
                lock (MApiManagerLock)
                {
                    // The shared reference is replaced rather than having its fields cleared, so a
                    // reader still holding the old reference keeps the old report, data and user
                    // buffer.
                    _mLatestCharacterizationData = new CRetrievedCharacterizedData();
                }
            }

            /* *************************************************************************** */
            //outer function
            public static void
            HornetFirmwareRevisionUpdate(string firmwareRevision)
            {
                // Only strings containing DRAGON.CODE are parsed; any other string leaves all
                // three numbers at zero, and the version checks below then run on those zeros.
                CdbApiManager.Log("Hornet Firmware revision Update", null, TraceEventType.Warning, EVerbosity.Verbose);

                lock (MApiManagerLock)
                {
                    // Zero is the fallback on every path that does not reach the conversions:
                    // unmatched text, a part count other than five, or an exception.
                    byte majorVer = 0;
                    byte minorVer = 0;
                    byte buildNum = 0;

                    try
                    {
                        string tempFirmwareRevision = firmwareRevision;
                        // A null firmwareRevision throws here and is caught below, so all numbers
                        // stay zero.
                        if (tempFirmwareRevision.Contains("DRAGON.CODE"))
                        {
                            //tempFirmwareRevision : DRAGON.CODE: 03.22.13.0009, M1: PVT Rev , PIC BL: 2.07.0009
                            string[] splitStrings = tempFirmwareRevision.Split(',');
                            //tempFirmwareRevision : DRAGON.CODE: 03.22.13.0009
                            tempFirmwareRevision = splitStrings[0];
                            //tempFirmwareRevision : .: 03.22.13.0009
                            tempFirmwareRevision = System.Text.RegularExpressions.Regex.Replace(tempFirmwareRevision, "[A-Za-z]", "");
                            // Stripping letters leaves the dot from the prefix, which is why a
                            // well-formed string yields five parts and the version numbers start
                            // at index 2.
                            splitStrings = tempFirmwareRevision.Split('.');
                            //splitStrings = {"",": 03","22","13","0009"}
                            if (splitStrings.Length == 5)
                            {
                                // Traced on the sample string, index 1 holds ": 03" and is
                                // skipped, so majorVer = 22, minorVer = 13 and buildNum = 9
                                // ("0009" parses as 9). A part that is not numeric or is above 255
                                // makes Convert.ToByte throw, and the catch turns that into all
                                // zeros.
                                majorVer = Convert.ToByte(splitStrings[2]);
                                minorVer = Convert.ToByte(splitStrings[3]);
                                buildNum = Convert.ToByte(splitStrings[4]);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Also clears numbers that were already assigned before the failure, for
                        // example majorVer set when minorVer then throws, so a partly parsed
                        // version never reaches the checks.
                        majorVer = 0;
                        minorVer = 0;
                        buildNum = 0;
                    }

                    // For example, 1.6 and 2.0 pass and 1.5 does not; with the sample's 22.13,
                    // both this block and the next one run. A lower version leaves the values from
                    // any earlier call untouched.
                    if (majorVer >= 2 || (majorVer >= 1 && minorVer >= 6))//version >= 2.0 or version >= 1.6
                    {
                        DefaultAmmeterPotValue = 0x0F;          //15
                        // The current pot values are overwritten together with the defaults, so
                        // any value set before this call is lost.
                        _mCurrentAmmeterPotValue = DefaultAmmeterPotValue;

                        DefaultDacPotValue = 0x80;              //128
                        _mCurrentDacPotValue = DefaultDacPotValue;
                    }

                    // The third case matches the zero fallback, so an unparsed or unrecognized
                    // revision also sets the flag. Version 1.6 passes the block above but not this
                    // one. The flag is only ever set to true here and is never cleared.
                    if ( (majorVer   >= 2)    ||
                         (majorVer   >= 1 && minorVer >= 7) ||
                         (majorVer   == 0 && minorVer == 0) )
                    {
                        _mHartPsCurrentMeasProhibited = true;
                    }
                }
            }

            /* *************************************************************************** */
            // With all objects
            private static void
            UpdateReport(CReport report)
            {
                // A null report is ignored, and the object keeps the report it already holds,
                // which is the fresh object's report right after ResetLatestData.
                if (report != null)
                {
                    CdbApiManager.Log("Resetting latest report", null, TraceEventType.Warning, EVerbosity.Verbose);
                    lock (MApiManagerLock)
                    {
                        _mLatestCharacterizationData.m_Report = report;
                    }
                }
            }
            /* *************************************************************************** */
            private static void
            UpdateData(object dataObject, CReport.EFormatVersion formatVersion)
            {
                CdbApiManager.Log("Resetting latest characterization data", null, TraceEventType.Warning, EVerbosity.Verbose);

                lock (MApiManagerLock)
                {
                    // Data is kept only when the format lies strictly between INVALID and
                    // MAX_SUPPORTED_FORMAT and the object is a CData. Otherwise the slot is set to
                    // null rather than keeping the earlier value.
                    if (formatVersion > CReport.EFormatVersion.INVALID &&
                        formatVersion < CReport.EFormatVersion.MAX_SUPPORTED_FORMAT &&
                        dataObject != null && dataObject is CData)
                    {
                        _mLatestCharacterizationData.m_DataObject = dataObject;
                    }
                    else
                    {
                        _mLatestCharacterizationData.m_DataObject = null;
                    }
                }
            }

            /* *************************************************************************** */
            private static void
            UpdateUserBuffer(string userString)
            {
                CdbApiManager.Log("Resetting latest user data", null, TraceEventType.Warning, EVerbosity.Verbose);

                lock (MApiManagerLock)
                {
                    // A new buffer is built from the string instead of storing the caller's
                    // CUserBuffer instance.
                    _mLatestCharacterizationData.m_User = new CUserBuffer(userString);
                }
            }

            /* *************************************************************************** */
            private static void
            UpdatedLatestCharacterizationData()
            {
                // Only sets the flag; no recalculation happens here.
                _mUpdateRequiredForNoiseCorrectionFactor = true;
            }

            /* *************************************************************************** */
            public static void
            UpdateCharacterizationData(CRetrievedCharacterizedData characterizationData)
            {
                CdbApiManager.Log("Updating latest characterization data", null, TraceEventType.Warning, EVerbosity.Verbose);

                lock (MApiManagerLock)
                {
                    // Resetting first means a null report or rejected data leaves fresh values
                    // instead of leftovers from the previous retrieval. The outer lock makes the
                    // reset and all four updates one step for other threads, and the helpers
                    // re-enter the lock on the same thread.
                    ResetLatestData();

                    UpdateReport(characterizationData.m_Report);
                    // Precondition: m_Report and m_User must be non-null, because their members
                    // are read directly here and on the next line, even though UpdateReport itself
                    // accepts a null report.
                    UpdateData(characterizationData.m_DataObject, characterizationData.m_Report.m_FormatVersion);
                    UpdateUserBuffer(characterizationData.m_User.UserString);
                    UpdatedLatestCharacterizationData();
                }
            }

            /* *************************************************************************** */
            // Most important to initiate checking of existence of Hornet
            public static EStatus
            RetrieveLatestData()
            {
                // ParsingFailed is only a starting value; every path assigns status before it
                // returns.
                EStatus status = EStatus.ParsingFailed;
                CdbApiManager.Log("Retrieving latest characterization Data", null, TraceEventType.Information, EVerbosity.Minor);

                // A failed revision request ends retrieval at once. The revision string stays in
                // hrdwFirmware and is applied only at the end, after the characterization data is
                // stored.
                IHrdwCfg.ISoftwareRevision hrdwFirmware = new HrdwCfg.SoftwareRevision();
                status = hrdwFirmware.Send(null);
                if (status != EStatus.Success)
                {
                    CdbApiManager.Log("Unable to retrieve Hornet firmware revision", null, TraceEventType.Error, EVerbosity.Critical);
                    return status; //maybe hornet not connected
                }
                // IMPORTANT: Must be sent before requesting for characterization data.
                // As series of request is taken place for characterization data.
                // If also sent in-between, then it would conflict between both locks and pass/fail estimation
                // otherwise requires adding complex checks within.

                // On restart we must request with auto-start to work. Since this call requests
                // for memory upload as well, this function takes care of characterization data as well.
                ICalRestart calRestart = new Characterization.CalRestart();
                // This request and the two after it are sent synchronously with no callback, and
                // any non-success status is returned unchanged to the caller.
                status = calRestart.Send(null);
                if (status != EStatus.Success)
                {
                    CdbApiManager.Log("Characterization restart request failed", null, TraceEventType.Error, EVerbosity.Critical);
                    return status;
                }


                // stop firmware query using cfg_init_upld 
                ICalCfgInitUpld cfgInitUpld = new Characterization.CalCfgInitUpld();
                status = cfgInitUpld.Send(null);
                if (status != EStatus.Success)
                {
                    CdbApiManager.Log("Initialize Characterization Upload request failed", null, TraceEventType.Error, EVerbosity.Critical);
                    return status;
                }
                

                long dataByteLength = 0;
                int totalBytesAccumulated = 0;
                ICalCfgUpldSeg singleUploadSegment = new Characterization.CalCfgUpldSeg();
                // The first segment is fetched on its own because it carries the header, and the
                // header's length is needed to plan the remaining requests.
                status = singleUploadSegment.Send(null);
                if (status != EStatus.Success)
                {
                    CdbApiManager.Log("Characterization Upload request failed", null, TraceEventType.Error, EVerbosity.Critical);
                    return status;
                }

                // m_Length tells how many bytes of m_UploadedData are valid; it is a byte, so one
                // segment reports at most 255.
                byte[] uploadedData = singleUploadSegment.m_UploadedData;
                byte uploadedDataLength = singleUploadSegment.m_Length;
                MemoryStream headerStream = new MemoryStream(uploadedData);
                BinaryReader headerReader = new BinaryReader(headerStream);

                CCharacterizationHeader characterizationHeader = new CCharacterizationHeader();
                if (characterizationHeader.Deserialize(ref headerReader) == false)
                {
                    CdbApiManager.Log("Characterization Upload data error", null, TraceEventType.Error, EVerbosity.Critical);
                    return EStatus.ParsingFailed;
                }
                // A header that parses but has the wrong signature is reported as ParsingFailed,
                // not as a transport failure.
                if (characterizationHeader.m_DataSectionSignature != CCharacterizationHeader.CharacterizationSignature)
                {
                    CdbApiManager.Log("Characterization Signature mismatch", null, TraceEventType.Error, EVerbosity.Critical);
                    return EStatus.ParsingFailed;
                }

                dataByteLength = characterizationHeader.m_Length;

                CdbApiManager.Log("Latest Characterization data length" + dataByteLength.ToString(), null, TraceEventType.Information, EVerbosity.Verbose);

                // The buffer is sized to the declared payload length, header excluded. Example
                // with a 16-byte header, a 128-byte first segment and a declared length of 300:
                // 112 bytes are copied below, leaving 188.
                byte[] dataBytes = new byte[dataByteLength];
                ushort hdrSize = characterizationHeader.SizeOf();
                // If the first segment is shorter than the header, or carries more payload than
                // the declared length, Buffer.BlockCopy throws instead of returning a status.
                int segmentByteLength = (uploadedDataLength - hdrSize);
                Buffer.BlockCopy(uploadedData, hdrSize, dataBytes, totalBytesAccumulated, segmentByteLength);

                dataByteLength -= segmentByteLength;
                totalBytesAccumulated += segmentByteLength;

                // -------------------------------------------------------
                // One upload is done. But remaining data to be uploaded
                // Calculate total number of upload segments. 128 each
                if (dataByteLength >= 0)
                {
                    // Request reading 128 bytes of data memory till all are read.
                    // With true/false exact count of upload
                    // request segments can be created in single shot.
                    List<ICalCfgUpldSeg> listOfSegments = new List<ICalCfgUpldSeg>();
                    // When exactly zero bytes remain, the loop sends nothing and the wait is
                    // skipped. Status is still the success of the first segment, so termination
                    // and deserialization still run.
                    long _dataByteLength = dataByteLength;
                    BlockingCount blockingCount = new BlockingCount();
                    // One request is issued per 128 bytes still owed, rounding up. With 188
                    // remaining, requests go out at 188 and at 60, and the loop stops at -68,
                    // giving two segments.
                    while (_dataByteLength > 0)
                    {
                        ICalCfgUpldSeg calCfgUpldSingleSeg = new CalCfgUpldSeg();
                        listOfSegments.Add(calCfgUpldSingleSeg);
                        blockingCount.Increment();
                        // Requests are sent without waiting for each other, and each confirmation
                        // reports to blockingCount through ConfirmationReceived. The list keeps
                        // the requests in sending order, which is the order their data is placed
                        // into the buffer.
                        calCfgUpldSingleSeg.Send(blockingCount.ConfirmationReceived);
                        if (status != EStatus.Success)
                        {
                            CdbApiManager.Log("Characterization Upload request failed", null, TraceEventType.Error, EVerbosity.Critical);
                            break;
                        }

                        _dataByteLength -= 128;
                    }

                    // Now wait for blocking count to reach zero.
                    if (listOfSegments.Count > 0)
                    {
                        // Waits for all outstanding confirmations up to UploadReqsBolckingTimeout,
                        // and its result replaces the status from the first segment.
                        status = blockingCount.BlockExecutionAndGetStatus(UploadReqsBolckingTimeout);
                    }
                    if (status != EStatus.Success)
                    {
                        CdbApiManager.Log("Characterization Upload procedure failed", null, TraceEventType.Error, EVerbosity.Critical);
                        return status;
                    }

                    // Now retrieve all requests
                    // Now unpack data from all local objects to the buffer.
                    _dataByteLength = dataByteLength;
                    // Segments are copied back to back, starting where the first segment's payload
                    // ended (offset 112 in the example).
                    foreach (ICalCfgUpldSeg segment in listOfSegments)
                    {
                        byte mem_more_follows = segment.m_moreFollows;
                        byte mem_data_length = segment.m_Length;
                        byte[] mem_uploaded_data = segment.m_UploadedData;

                        // read length is greater than remaining length then
                        // No need to check for more follows

                        if (mem_more_follows != Convert.ToByte(false) &&
                            mem_data_length != 128)
                        {
                            // A segment flagged as having more data after it must be a full 128
                            // bytes; only the last segment, flagged otherwise, may be shorter.
                            CdbApiManager.Log("Characterization Upload Packet length is not 128", null, TraceEventType.Error, EVerbosity.Critical);
                            status = EStatus.CharUploadIncorrectSegmentLength;
                            break;
                        }
                        if (_dataByteLength < mem_data_length)
                        {
                            // Clamps the final copy to what is still owed. In the example, the
                            // second segment copies only 60 bytes at offset 240, which fills the
                            // 300-byte buffer.
                            mem_data_length = (byte)_dataByteLength;
                        }

                        Buffer.BlockCopy(mem_uploaded_data, 0, dataBytes, totalBytesAccumulated, mem_data_length);
                        _dataByteLength -= mem_data_length;
                        // The offset grows by a full 128 even after a clamped copy; the segment
                        // count is the rounded-up quotient, so only the last segment can be
                        // clamped.
                        totalBytesAccumulated += 128;
                    }
                    if (status != EStatus.Success)
                    {
                        return status;
                    }

                    //It is important to sent terminate. Once it is received then complete stack is released,
                    // only then calCommand can be sent again.
                    ICalCfgTermUpld cfgTermUpld = new Characterization.CalCfgTermUpld();
                    // Sent only after every segment has been collected and checked; any error
                    // above returns before termination is sent.
                    status = cfgTermUpld.Send(null);
                    if (status != EStatus.Success)
                    {
                        CdbApiManager.Log("Terminate Upload request failed", null, TraceEventType.Error, EVerbosity.Critical);
                        return status;
                    }

                    // --------------------
                    // Now deserilization starts
                    CdbApiManager.Log("Retrieved all data in binary format. now Deserialize it", null, TraceEventType.Information, EVerbosity.Verbose);

                    // One reader walks the whole payload in sequence, so the report, data and user
                    // buffer must be read in exactly this order.
                    MemoryStream dataStream = new MemoryStream(dataBytes);
                    BinaryReader dataReader = new BinaryReader(dataStream);

                    // ------------------------------------------------------------------------
                    //  START DESERIALIZATION
                    // ------------------------------------------------------------------------
                    // deserialize report first
                    CReport report = new CReport();
                    if (report.Deserialize(ref dataReader) == false)
                    {
                        CdbApiManager.Log("Unable to deserialize Report", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.ParsingFailed;
                    }

                    // Legacy/Unknown format cannot be read
                    if (report.m_FormatVersion == CReport.EFormatVersion.INVALID ||
                        report.m_FormatVersion >= CReport.EFormatVersion.MAX_SUPPORTED_FORMAT)
                    {
                        // This check runs after the report parses but before any data is read, so
                        // an unsupported payload never reaches the data block.
                        CdbApiManager.Log("Wrong Characterization Data Format: " + report.m_FormatVersion.ToString(), null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.CharacterizationUnSupportedVersion;
                    }

                    // deserialize data 2nd
                    Object dataObject = new Object();

                    // DEFAULT_FORMAT uses the 1.0 data size, and every other accepted version uses
                    // the 2.0 size.
                    if (report.m_FormatVersion == CReport.EFormatVersion.DEFAULT_FORMAT)
                    {
                        CData data = new CData(CDefaultFormat.Cdb_1_0_DataSize);
                        CdbApiManager.Log("Default Data format", null, TraceEventType.Information, EVerbosity.Verbose);

                        if (data.Deserialize(ref dataReader) == false)
                        {
                            CdbApiManager.Log("Unable to deserialize Data", null, TraceEventType.Error, EVerbosity.Critical);
                            return EStatus.ParsingFailed;
                        }

                        dataObject = data;
                    }
                    else
                    {
                        CData data = new CData(CDefaultFormat.Cdb_2_0_DataSize);
                        CdbApiManager.Log("CDB2.0 Data format", null, TraceEventType.Information, EVerbosity.Verbose);

                        if (data.Deserialize(ref dataReader) == false)
                        {
                            CdbApiManager.Log("Unable to deserialize Data", null, TraceEventType.Error, EVerbosity.Critical);
                            return EStatus.ParsingFailed;
                        }

                        dataObject = data;
                    }

                    // deserialize user buffer 3rd
                    CUserBuffer user = new CUserBuffer();
                    // The user buffer is read from wherever the data block left the reader.
                    if (user.Deserialize(ref dataReader) == false)
                    {
                        CdbApiManager.Log("Unable to deserialize User Data", null, TraceEventType.Error, EVerbosity.Critical);
                        return EStatus.ParsingFailed;
                    }

                    CdbApiManager.Log("Success in latest data retrieval completely", null, TraceEventType.Information, EVerbosity.Verbose);

                    // Update all entities together.
                    CRetrievedCharacterizedData characterizationData = new CRetrievedCharacterizedData();
                    // Shared state changes only after all three parts have parsed; any earlier
                    // failure leaves the previous latest data in place.
                    characterizationData.m_Report = report;
                    characterizationData.m_DataObject = dataObject;
                    characterizationData.m_User = user;

                    // This runs after the segment requests have finished and termination has been
                    // sent.
                    UpdateCharacterizationData(characterizationData);

                    // Retrieve Hornet firmware and update it in the Hornet Core
                    HornetFirmwareRevisionUpdate(hrdwFirmware.m_SoftwareRevision);


                    // ------------------------------------------------------------------------
                    // END of deserialization
                    // ------------------------------------------------------------------------
                }

                // If sucess return quiet. Don't cross call ReportError
                return status;
            }

            /* *************************************************************************** */
            // If file-type name is not .xml
            public static EStatus
            RetrieveLatestData(ref TextWriter xmlWriter)
            {
                EStatus status;

                // In-case it is cross called
                if (xmlWriter == null)
                {
                    // A null writer is rejected before any device traffic takes place.
                    CdbApiManager.Log("Unable to parse XML file", null, TraceEventType.Error, EVerbosity.Critical);
                    return EStatus.XmlParsingFailed;
                }

                status = RetrieveLatestData();

                if (status != EStatus.Success)
                {
                    // Every retrieval failure becomes CharUploadFailed, so the specific status
                    // from RetrieveLatestData is not passed on.
                    return EStatus.CharUploadFailed;
                }

                CDefaultFormat defFormat ;
                // The target size follows the stored report's version the same way retrieval did:
                // the 1.0 size for DEFAULT_FORMAT, the 2.0 size otherwise.
                if(CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CReport.EFormatVersion.DEFAULT_FORMAT)
                {
                    defFormat = new CDefaultFormat(CDefaultFormat.Cdb_1_0_DataSize);
                }
                else
                {
                    defFormat = new CDefaultFormat(CDefaultFormat.Cdb_2_0_DataSize);
                }

                defFormat.m_ReportAndData.m_Report = CdbApiManager._mLatestCharacterizationData.m_Report;
                // The data slot is null when UpdateData rejected it, and the cast then yields null
                // rather than throwing.
                defFormat.m_ReportAndData.m_Data = (CData)CdbApiManager._mLatestCharacterizationData.m_DataObject;
                defFormat.m_UserData = CdbApiManager._mLatestCharacterizationData.m_User;

                // start serialization
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CDefaultFormat));
                // The serializer writes into the caller's writer and does not close it. xmlWriter
                // is never reassigned, so passing it by ref does not change the caller's variable.
                xmlSerializer.Serialize(xmlWriter, defFormat);

                return status;
            }

            #endregion

        }


        #endregion

    }

}

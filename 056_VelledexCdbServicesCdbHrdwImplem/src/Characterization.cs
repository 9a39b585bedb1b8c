/*
 * Moves characterization data sets between device flash and the host, and keeps one set in the
 * shared field CdbApiManager._mLatestCharacterizationData, which the other methods read. Each
 * transfer sends, in order, a restart request, an init request, repeated segment requests and a
 * terminate request. RetrieveAllData uploads the flash contents, parses up to five
 * header/report/data/user records and writes each one as XML. DownloadDataFromXml loads one XML
 * record into the shared field, and DownloadLatestDataIntoFlash writes that field back in 128-byte
 * segments. The remaining methods validate the shared field, read point values from it or run a
 * temperature adjustment with its constants.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Velledex.CdbServices.CdbHrdwInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Characterization
        {
            //------------------------------------------------
            // RetrieveAllData:
            // Uploads all characterization data stored in flash and serializes each data set 
            // into the matching xmlTextWriter.
            //
            // - Up to 5 data sets are read; reading stops at the first one that cannot be deserialized.
            // - The most current one (index 0) becomes the latest characterization data.
            public static EStatus RetrieveAllData(ref TextWriter[] xmlTextWriter)
            {
                // Starts as a failure but is overwritten by every Send below. At the end it holds
                // ERR_OK from the terminate request unless a deserialization step has set an
                // error.
                EStatus status = EStatus.ERR_NOT_OK;

                Log("Retrieving all data from flash", null, TraceEventType.Information, EVerbosity.Logic);

                // To restart the state
                ICharacterization.ICalRestart objCalRestart = new CalRestart();

                // If the restart fails, nothing else is sent and no writer is touched.
                status = objCalRestart.Send(null);

                if (status != EStatus.ERR_OK)
                {
                    Log("Characterization Restart request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                    return status;
                }

                // No data size specified for download
                ICharacterization.ICalCfgInitUpld objCalCfgInitUpld = new CalCfgInitUpld();
                // No length is given, so the amount of data is set by the device and marked per
                // segment through m_moreFollows.
                status = objCalCfgInitUpld.Send(null);

                if (status != EStatus.ERR_OK)
                {
                    Log("Characterization Init upload request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                    return status;
                }

                // Enough to store data for all 5 sets in flash
                byte[] blobData = new byte[1048576];
                // Write offset into blobData, and after the loop the count of bytes received. For
                // example, segments of 128, 128 and 40 bytes leave it at 296. Bytes past it stay
                // zero.
                int downloadIndex = 0;

                // Continue Upload.
                ICharacterization.ICalCfgUpldSeg objCalCfgUpldSeg = new CalCfgUpldSeg();

                while (true)
                {
                    // One request object is reused on every pass. Its m_ fields are overwritten by
                    // each reply and are read right after Send.
                    status = objCalCfgUpldSeg.Send(null);

                    if (status != EStatus.ERR_OK)
                    {
                        Log("Characterization Upload request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                        // Breaking instead of returning still sends the terminate request below.
                        // The upload error is returned once the terminate request succeeds.
                        break;
                    }

                    byte[] data = objCalCfgUpldSeg.m_UploadedData;
                    byte moreData = objCalCfgUpldSeg.m_moreFollows;
                    // m_Length is a byte, so one segment adds at most 255 bytes, and only the
                    // first m_Length bytes of m_UploadedData are copied.
                    byte length = objCalCfgUpldSeg.m_Length;

                    Buffer.BlockCopy(data, 0, blobData, downloadIndex, length);
                    downloadIndex += length;

                    // Any nonzero m_moreFollows keeps the loop going. Zero ends it after that
                    // segment's bytes are stored.
                    if (Convert.ToBoolean(moreData) == false)
                    {
                        break;
                    }
                }

                // status is reused for the terminate reply, so the upload result is kept here. A
                // failing terminate request takes precedence over it.
                EStatus uploadStatus = status;
                ICharacterization.ICalCfgTermUpld objCalCfgTermDwnld = new CalCfgTermUpld();

                status = objCalCfgTermDwnld.Send(null);

                if (status != EStatus.ERR_OK)
                {
                    Log("Characterization Terminate Upload request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                    return status;
                }

                if (uploadStatus != EStatus.ERR_OK)
                {
                    return uploadStatus;
                }


                Log("Deserializing data now", null, TraceEventType.Information, EVerbosity.Algorithm);

                var retrievedData = new List<CRetrievedCharacterizedData>();
                // Records are read back to back from the start of the buffer. The stream spans the
                // whole 1 MiB array, not only the downloadIndex bytes received, so the header
                // checks below find the end of the stored sets, not the stream length.
                MemoryStream memoryStream = new MemoryStream(blobData);
                BinaryReader binaryReader = new BinaryReader(memoryStream);

                // Each pass consumes one record in the order header, report, data block, user
                // buffer. A header that fails to read or has the wrong signature ends the loop
                // with status still ERR_OK. A failure after a valid header sets an error status.
                // In both cases the sets already added stay in the list and are still written out
                // below.
                for (int index = 0; index < 5; index++)
                {
                    string debugMsg = "Deserializing Characterization data: " + index.ToString() + "";
                    Log(debugMsg, null, TraceEventType.Information, EVerbosity.Algorithm);

                    // Check for any error now
                    var charHeader = new CharacterizationData.CCharacterizationHeader();

                    if (charHeader.Deserialize(ref binaryReader) == false)
                    {
                        // Most likely no more data available
                        break;
                    }

                    if (charHeader.m_DataSectionSignature != CharacterizationData.CCharacterizationHeader.CharacterizationSignature)
                    {
                        // Most likely no more data available
                        break;
                    }

                    var report = new CharacterizationData.CReport();

                    // Nothing stored on this index
                    if (report.Deserialize(ref binaryReader) == false)
                    {
                        Log("Unable to deserialize Report", null, TraceEventType.Error, EVerbosity.Asserts);
                        status = EStatus.ERR_NOT_OK;
                        break;
                    }

                    CharacterizationData.CReport.EFormatVersion formatVersion = report.m_FormatVersion;

                    // Check if the data is in the expected format
                    if ((formatVersion == CharacterizationData.CReport.EFormatVersion.INVALID) || (formatVersion >= CharacterizationData.CReport.EFormatVersion.MAX_SUPPORTED_FORMAT))
                    {
                        Log("Format not supported", null, TraceEventType.Error, EVerbosity.Asserts);
                        status = EStatus.ERR_CHARACTERIZATION_FORMAT_NOT_SUPPORTED;
                        break;
                    }

                    // Only a placeholder. Both branches below either assign the parsed block or
                    // leave the loop.
                    object data = new object();

                    // DEFAULT_FORMAT reads a block of Cdb_1_0_DataSize bytes, and every other
                    // accepted format reads Cdb_2_0_DataSize. The size chosen here decides where
                    // this record's user buffer starts and where the next record begins.
                    if (formatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT)
                    {
                        var defaultData = new CharacterizationData.CData(CharacterizationData.CDefaultFormat.Cdb_1_0_DataSize);

                        if (defaultData.Deserialize(ref binaryReader) == false)
                        {
                            Log("Unable to deserialize Data", null, TraceEventType.Error, EVerbosity.Asserts);
                            status = EStatus.ERR_NOT_OK;
                            break;
                        }
                        else
                        {
                            data = defaultData;
                        }
                    }
                    else
                    {
                        var defaultData = new CharacterizationData.CData(CharacterizationData.CDefaultFormat.Cdb_2_0_DataSize);

                        if (defaultData.Deserialize(ref binaryReader) == false)
                        {
                            Log("Unable to deserialize Data", null, TraceEventType.Error, EVerbosity.Asserts);
                            status = EStatus.ERR_NOT_OK;
                            break;
                        }
                        else
                        {
                            data = defaultData;
                        }
                    }

                    var userBuffer = new CharacterizationData.CUser.CUserBuffer();

                    if (userBuffer.Deserialize(ref binaryReader) == false)
                    {
                        Log("Unable to deserialize User Data", null, TraceEventType.Error, EVerbosity.Asserts);
                        status = EStatus.ERR_NOT_OK;
                        break;
                    }

                    // The report, data block and user buffer stay together as one set, so the XML
                    // output and the shared latest data keep them matched.
                    var receivedData = new CRetrievedCharacterizedData();

                    receivedData.m_Report = report;
                    receivedData.m_DataObject = data;
                    receivedData.m_User = userBuffer;

                    retrievedData.Add(receivedData);
                }

                // The shared latest data is replaced only when at least one set was parsed. With
                // none, the previous latest data stays as it was.
                if (retrievedData.Count != 0)
                {
                    Log("Updating latest Characterization Data", null, TraceEventType.Information, EVerbosity.Algorithm);
                    UpdateCharacterizationData(retrievedData[0]); // First in list
                }

                Log("Serializing data into XML format", null, TraceEventType.Information, EVerbosity.Algorithm);

                // Set i is written to xmlTextWriter[i]. The loop stops at the first null writer,
                // so later sets are skipped without an error status. The array is only read, never
                // reassigned.
                int setCount = retrievedData.Count;
                for (int setIndex = 0; setIndex < setCount; setIndex++)
                {
                    var retrievedSet = retrievedData[setIndex];
                    var textWriter = xmlTextWriter[setIndex];

                    if ((textWriter == null) || (retrievedSet == null))
                    {
                        break;
                    }

                    // Both branches build the same CDefaultFormat wrapper and differ only in the
                    // data size passed to its constructor, which matches the size used when the
                    // set was read above.
                    if (retrievedSet.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT)
                    {
                        CharacterizationData.CDefaultFormat defaultFormat = new CharacterizationData.CDefaultFormat(CharacterizationData.CDefaultFormat.Cdb_1_0_DataSize);
                        defaultFormat.m_ReportAndData.m_Report = retrievedSet.m_Report;
                        defaultFormat.m_ReportAndData.m_Data = (CharacterizationData.CData)retrievedSet.m_DataObject;
                        defaultFormat.m_UserData = retrievedSet.m_User;

                        XmlSerializer serializer = new XmlSerializer(typeof(CharacterizationData.CDefaultFormat));
                        serializer.Serialize(textWriter, defaultFormat);
                    }
                    else
                    {
                        CharacterizationData.CDefaultFormat defaultFormat = new CharacterizationData.CDefaultFormat(CharacterizationData.CDefaultFormat.Cdb_2_0_DataSize);
                        defaultFormat.m_ReportAndData.m_Report = retrievedSet.m_Report;
                        defaultFormat.m_ReportAndData.m_Data = (CharacterizationData.CData)retrievedSet.m_DataObject;
                        defaultFormat.m_UserData = retrievedSet.m_User;

                        XmlSerializer serializer = new XmlSerializer(typeof(CharacterizationData.CDefaultFormat));
                        serializer.Serialize(textWriter, defaultFormat);
                    }
                }

                // This is ERR_OK, even when no set was found, or the deserialization error. With
                // an error, the sets parsed before it have already been written to their writers.
                return status;
            }

            //------------------------------------------------
            // DownloadLatestDataIntoFlash:
            // In the application, the download interface manipulates with characterization data -- to 
            // set Report, Data Type specific data, and even user buffer. 
            // For the purpose of calculations, modifications would have been done on these data.

            // To download the data into flash:
            // - Construct a blob which includes Report, Data Type specific data, and user buffer.
            // - Initial download
            // - Download segments of 128 bytes
            // - Terminate download
            public static EStatus DownloadLatestDataIntoFlash()
            {
                EStatus status;

                // The report is checked for null before its format is read through m_Report.
                if (CdbApiManager._mLatestCharacterizationData.m_Report == null)
                {
                    Log("Report not updated", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_CHARACTERIZATION_REPORT_NOT_UPDATED;
                }

                // These format checks run before any request reaches the device. INVALID gives
                // ERR_INCOMPATIBLE_DATA, and any value at or above MAX_SUPPORTED_FORMAT is
                // refused.
                CharacterizationData.CReport.EFormatVersion formatVersion = CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion;

                if (formatVersion == CharacterizationData.CReport.EFormatVersion.INVALID)
                {
                    Log("No Latest Characterization data to download", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_INCOMPATIBLE_DATA;
                }

                if ((formatVersion >= CharacterizationData.CReport.EFormatVersion.MAX_SUPPORTED_FORMAT))
                {
                    Log("Characterization data format not supported", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_CHARACTERIZATION_FORMAT_NOT_SUPPORTED;
                }

                byte[] blobData;

                if (CdbApiManager._mLatestCharacterizationData.m_DataObject == null)
                {
                    Log("Data not updated", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_CHARACTERIZATION_DATA_NOT_UPDATED;
                }

                // Sums the SizeOf of the report, of the data block for DEFAULT and CDB_2_0, and of
                // the user buffer. This one number sizes both the init request and the blob, so it
                // must equal the bytes serialized below.
                uint dataLength = CdbApiManager._mLatestCharacterizationData.m_Report.SizeOf();

                // For an accepted format other than these two, no data block is counted or
                // written. m_DataObject then only has to be non-null.
                if (formatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT || formatVersion == CharacterizationData.CReport.EFormatVersion.CDB_2_0_FORMAT)
                {
                    var defaultData = CdbApiManager._mLatestCharacterizationData.m_DataObject as CharacterizationData.CData;

                    if (defaultData != null)
                    {
                        dataLength += defaultData.SizeOf();
                    }
                    else
                    {
                        Log("Data not updated", null, TraceEventType.Error, EVerbosity.Asserts);
                        return EStatus.ERR_CHARACTERIZATION_DATA_NOT_UPDATED;
                    }
                }

                dataLength += CdbApiManager._mLatestCharacterizationData.m_User.SizeOf();

                // Make it an even number
                if ((dataLength & (1u)) != 0)
                {
                    dataLength += 1;
                }

                // To restart the state
                ICharacterization.ICalRestart objCalRestart = new CalRestart();

                // Restart comes before init. If it fails, the device has received nothing for this
                // download.
                status = objCalRestart.Send(null);

                if (status != EStatus.ERR_OK)
                {
                    Log("Restart request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                    return status;
                }


                ICharacterization.ICalCfgInitDwnld objCalCfgInitDwnld = new CalCfgInitDwnld();

                // Expected download length
                objCalCfgInitDwnld.m_Downloadlength = dataLength;

                status = objCalCfgInitDwnld.Send(null);

                if (status != EStatus.ERR_OK)
                {
                    Log("Initialize Download request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                    return status;
                }

                // The blob is built only after init is accepted. A MemoryStream over a fixed array
                // cannot grow, so if any SizeOf under-reports, the writes below throw
                // NotSupportedException.
                blobData = new byte[dataLength];
                MemoryStream memoryStream = new MemoryStream(blobData);
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);

                // Report, data block and user buffer are written in the same order in which
                // RetrieveAllData reads them after each header.
                CdbApiManager._mLatestCharacterizationData.m_Report.Serialize(ref binaryWriter);

                if (formatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT || formatVersion == CharacterizationData.CReport.EFormatVersion.CDB_2_0_FORMAT)
                {
                    var defaultData = CdbApiManager._mLatestCharacterizationData.m_DataObject as CharacterizationData.CData;

                    if (defaultData != null)
                        defaultData.Serialize(ref binaryWriter);
                }

                CdbApiManager._mLatestCharacterizationData.m_User.Serialize(ref binaryWriter);

                Log("Serialization Successful", null, TraceEventType.Information, EVerbosity.DataAccess);

                // For example, dataLength 300 gives segmentCount 2 and remainingLength 44. The
                // loop sends offsets 0 and 128, and the tail starts at 256.
                uint segmentCount = dataLength / 128;
                uint remainingLength = dataLength % 128;

                ICharacterization.ICalCfgDwnldSeg objCalCfgDwnldSeg = new CalCfgDwnldSeg();

                // Download in segments of configured data
                for (uint index = 0; index < segmentCount; index++)
                {
                    uint tmpIndex = 128 * index;
                    // Skip/Take copies the 128 bytes at tmpIndex into a new array for each
                    // request. Full segments are sent with m_moreFollows set to 1.
                    var segment = blobData.Skip((int)tmpIndex).Take(128).ToArray();

                    objCalCfgDwnldSeg.m_moreFollows = Convert.ToByte(true);
                    objCalCfgDwnldSeg.m_Length = 128;
                    objCalCfgDwnldSeg.m_DownloadData = segment;

                    if ((remainingLength == 0) && (index == dataLength - 1))
                    {
                        objCalCfgDwnldSeg.m_moreFollows = Convert.ToByte(false);
                    }

                    status = objCalCfgDwnldSeg.Send(null);

                    if (status != EStatus.ERR_OK)
                    {
                        Log("Download request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                        return status;
                    }
                }

                // The offset just past the last full segment: 300 - 44 = 256 in the example above.
                uint tempIndex = dataLength - remainingLength;

                if (tempIndex != 0)
                {
                    var position = blobData.Skip((int)tempIndex).Take((int)remainingLength).ToArray();
                    // The tail is sent with m_moreFollows 0. Casting its length to byte keeps the
                    // value because remainingLength is below 128.
                    objCalCfgDwnldSeg.m_moreFollows = Convert.ToByte(false);
                    objCalCfgDwnldSeg.m_Length = (byte)remainingLength;
                    objCalCfgDwnldSeg.m_DownloadData = position;

                    status = objCalCfgDwnldSeg.Send(null);

                    if (status != EStatus.ERR_OK)
                    {
                        Log("Download request failed", null, TraceEventType.Error, EVerbosity.Asserts);
                        return status;
                    }
                }

                ICharacterization.ICalCfgTermDwnld objCalCfgTermDwnld = new CalCfgTermDwnld();

                // The terminate status is the method's result. The blob and streams are not kept
                // afterwards.
                status = objCalCfgTermDwnld.Send(null);
                return status;
            }


            //------------------------------------------------
            // DownloadDataFromXml:
            // In the application, the download interface manipulates with characterization data -- to 
            // set Report, Data Type specific data, and even user buffer. 
            // For the purpose of calculations, modifications would have been done on these data.

            // To download the data into flash:
            // - Read XML
            // - Construct a data set object which includes Report, Data Type specific data, and user buffer.
            // - Update latest CD data, then download the dataset into flash
            // - Reset latest CD data if the download fails
            public static EStatus DownloadDataFromXml(string xmlFilePath)
            {
                EStatus status = EStatus.ERR_NOT_OK;

                Log("Downloading data from XML", null, TraceEventType.Information, EVerbosity.Logic);

                // Only null is rejected here. An empty or missing path surfaces as an exception
                // from StreamReader, and this method does not catch it.
                if (xmlFilePath == null)
                {
                    Log("Wrong XML file to download", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_CHARACTERIZATION_FORMAT_FORWRONG_XML_FILE;
                }


                TextReader textReader = new StreamReader(@xmlFilePath);
                // With DtdProcessing.Prohibit, a DTD in the file makes the reader throw instead of
                // processing it. With a null resolver, no external resource is fetched.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XmlReader xmlReader = XmlReader.Create(textReader, readerSettings);

                XmlSerializer deserializer = new XmlSerializer(typeof(CharacterizationData.CDefaultFormat));
                // Malformed XML, or XML that does not match CDefaultFormat, comes out of
                // Deserialize as an InvalidOperationException, which is not caught here.
                object msg = deserializer.Deserialize(xmlReader);

                CharacterizationData.CDefaultFormat retrievedData = msg as CharacterizationData.CDefaultFormat;

                if (retrievedData == null)
                {
                    Log("XML file parse error", null, TraceEventType.Error, EVerbosity.Asserts);
                    return EStatus.ERR_CHARACTERIZATION_FORMAT_NOT_RECOGNIZED;
                }

                Log("Updating Latest Characterization Data", null, TraceEventType.Information, EVerbosity.DataAccess);

                // The report is set first, and the data is passed the report's format version so
                // both refer to the same format. The user string follows, and the combined latest
                // data is updated last.
                UpdateReport(retrievedData.m_ReportAndData.m_Report);
                UpdateData(retrievedData.m_ReportAndData.m_Data, retrievedData.m_ReportAndData.m_Report.m_FormatVersion);
                UpdateUserBuffer(retrievedData.m_UserData.UserString);
                UpdatedLatestCharacterizationData();

                // The XML content reaches flash only through the shared latest data filled just
                // above.
                status = DownloadLatestDataIntoFlash();

                if (status != EStatus.ERR_OK)
                {
                    Log("Download data in flash failed, resetting latest data to null", null, TraceEventType.Error, EVerbosity.Asserts);
                    // On failure the shared field is replaced by a new instance, so the XML
                    // content does not stay behind as latest data.
                    CdbApiManager._mLatestCharacterizationData = new CRetrievedCharacterizedData();
                }

                return status;
            }

            //------------------------------------------------
            // AdjustmentSanityCheck:
            // Checks that the latest characterization data is present, has a supported format
            // and that the overall characterization did not fail.
            private static EStatus AdjustmentSanityCheck()
            {
                // Checks run in order: presence, format range, then, for DEFAULT and CDB_2_0, the
                // data type and overall status. The first failing check decides the status. An
                // accepted format outside those two passes with ERR_OK without its data being
                // inspected.
                EStatus status = EStatus.ERR_OK;

                if ((CdbApiManager._mLatestCharacterizationData == null) ||
                    (CdbApiManager._mLatestCharacterizationData.m_Report == null) ||
                    (CdbApiManager._mLatestCharacterizationData.m_DataObject == null))
                {
                    status = EStatus.ERR_CDB_DATA_NOT_PRESENT;
                    Log("Characterization Adjustment Sanity Check: Not Characterized", null, TraceEventType.Critical, EVerbosity.Algorithm);
                }
                else if ((CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.INVALID) ||
                    (CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion >= CharacterizationData.CReport.EFormatVersion.MAX_SUPPORTED_FORMAT))
                {
                    status = EStatus.ERR_CHARACTERIZATION_FORMAT_NOT_SUPPORTED;
                    Log("Characterization Adjustment Sanity Check: Format Not Supported", null, TraceEventType.Critical, EVerbosity.Algorithm);
                }
                else
                {
                    if (CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT || CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.CDB_2_0_FORMAT)
                    {
                        var defaultData = CdbApiManager._mLatestCharacterizationData.m_DataObject as CharacterizationData.CData;

                        if (defaultData == null)
                        {
                            status = EStatus.ERR_NOT_OK;
                            Log("Characterization Adjustment Sanity Check: Data Error", null, TraceEventType.Critical, EVerbosity.Algorithm);
                            return status;
                        }

                        // Relies on the order of EOverAllStatus: any value below PASS counts as a
                        // failed characterization.
                        if (defaultData.m_Characterization.m_OverallStatus.m_OverallStatus < ICharacterization.CDataEnumeration.EOverAllStatus.PASS)
                        {
                            status = EStatus.ERR_CHARACTERIZATION_OVERALL_STATUS_FAILED;
                            Log("Characterization Adjustment Sanity Check: Overall Characterization Failed", null, TraceEventType.Critical, EVerbosity.Algorithm);
                            return status;
                        }
                    }
                }

                return status;
            }

            /// <summary>
            /// Finds the value whose temperature model at cdbTemp reproduces cdbMeas, then
            /// evaluates the same model at the characterization temperature and writes that result
            /// into cdbMeas. Each of the four coefficients is linear in the value (slope times
            /// value plus offset), and the model is c3·T³ + c2·T² + c1·T + b. cdbMeas changes only
            /// on success. Non-convergence and any exception return ERR_CDB_TEMP_ADJUST_FAIL and
            /// leave it as passed in.
            /// </summary>
            private static EStatus TemperatureAdjustment(ref float cdbMeas, float cdbTemp, CharacterizationData.CData.CTemperatureConstants temperatureConstants, float TempCompAdj_DesiredAccuracyInMeasUnit = 0.5f)
            {
                // The search starts from the measured value itself.
                float calculatedMeas = cdbMeas;

                try
                {
                    string debugMsg = "Temperature Adjustment: ";
                    debugMsg += "\nm_C3Polynomial.m_Slope: " + temperatureConstants.m_C3Polynomial.m_Slope.ToString();
                    debugMsg += "\nm_C3Polynomial.m_Offset: " + temperatureConstants.m_C3Polynomial.m_Offset.ToString();
                    debugMsg += "\nm_C2Polynomial.m_Slope: " + temperatureConstants.m_C2Polynomial.m_Slope.ToString();
                    debugMsg += "\nm_C2Polynomial.m_Offset: " + temperatureConstants.m_C2Polynomial.m_Offset.ToString();
                    debugMsg += "\nm_C1Polynomial.m_Slope: " + temperatureConstants.m_C1Polynomial.m_Slope.ToString();
                    debugMsg += "\nm_C1Polynomial.m_Offset: " + temperatureConstants.m_C1Polynomial.m_Offset.ToString();
                    debugMsg += "\nm_bPolynomial.m_Slope: " + temperatureConstants.m_BPolynomial.m_Slope.ToString();
                    debugMsg += "\nm_bPolynomial.m_Offset: " + temperatureConstants.m_BPolynomial.m_Offset.ToString();

                    Log(debugMsg, null, TraceEventType.Information, EVerbosity.Database);

                    float c3Coefficient;
                    float c2Coefficient;
                    float c1Coefficient;
                    float bCoefficient;

                    // Break out when |adjustedMeas - cdbMeas| <= TempCompAdj_DesiredAccuracyInMeasUnit
                    float adjustedMeas;
                    float diff;
                    // Starting at MaxValue means the first pass can fail only if its error is
                    // infinite.
                    float previousDiff = float.MaxValue;

                    // Each pass moves calculatedMeas by the remaining error. The loop repeats
                    // until the model output is within the tolerance of cdbMeas, and it fails
                    // once the error stops shrinking. Example: if only B has slope 1 and every other slope and
                    // offset is 0, then adjustedMeas equals cdbMeas on the first pass, and the
                    // loop exits.
                    do
                    {
                        c3Coefficient = calculatedMeas * temperatureConstants.m_C3Polynomial.m_Slope + temperatureConstants.m_C3Polynomial.m_Offset;

                        c2Coefficient = calculatedMeas * temperatureConstants.m_C2Polynomial.m_Slope + temperatureConstants.m_C2Polynomial.m_Offset;

                        c1Coefficient = calculatedMeas * temperatureConstants.m_C1Polynomial.m_Slope + temperatureConstants.m_C1Polynomial.m_Offset;

                        bCoefficient = calculatedMeas * temperatureConstants.m_BPolynomial.m_Slope + temperatureConstants.m_BPolynomial.m_Offset;

                        adjustedMeas = c3Coefficient * (float)Math.Pow(cdbTemp, 3) + c2Coefficient * (float)Math.Pow(cdbTemp, 2) + c1Coefficient * cdbTemp + bCoefficient;

                        // Shifts the candidate value by the remaining error. diff below has the
                        // opposite sign, but only its magnitude is tested.
                        calculatedMeas += cdbMeas - adjustedMeas;

                        diff = adjustedMeas - cdbMeas;

                        // Example: only B has slope 2 and everything else is 0, with cdbMeas 10.
                        // Pass 1 gives adjusted 20, diff 10 and candidate 0. Pass 2 gives adjusted
                        // 0 and |diff| 10, which is not below the previous 10, so the method
                        // fails.
                        if ((Math.Abs(diff) > TempCompAdj_DesiredAccuracyInMeasUnit) && (Math.Abs(diff) >= previousDiff))
                        {
                            Log("Temperature adjustment calculation does not converge", null, TraceEventType.Critical, EVerbosity.Database);
                            return EStatus.ERR_CDB_TEMP_ADJUST_FAIL;
                        }

                        previousDiff = Math.Abs(diff);
                    } while (Math.Abs(diff) > TempCompAdj_DesiredAccuracyInMeasUnit);


                    // The coefficients used below come from the last pass, computed before its
                    // final shift of calculatedMeas.
                    float charTemp;

                    // A stored value of 0xFFFF falls back to 25. Otherwise the stored value is
                    // divided by 256, so 6400 gives 25.0.
                    if (_mLatestCharacterizationData.m_Report.m_CharTempX256 == 0xFFFF)
                    {
                        charTemp = 25f;
                    }
                    else
                    {
                        charTemp = (float)_mLatestCharacterizationData.m_Report.m_CharTempX256 / 256;
                    }

                    // Evaluates the same cubic with the final coefficients at charTemp instead of
                    // cdbTemp. The result replaces the caller's measurement.
                    cdbMeas = c3Coefficient * (float)Math.Pow(charTemp, 3) + c2Coefficient * (float)Math.Pow(charTemp, 2) + c1Coefficient * charTemp + bCoefficient;

                    return EStatus.ERR_OK;
                }
                catch (Exception)
                {
                    // This also covers a missing latest report, since reading m_CharTempX256 would
                    // then throw.
                    Log("Temperature adjustment calculation adjustment error", null, TraceEventType.Critical, EVerbosity.Database);
                    return EStatus.ERR_CDB_TEMP_ADJUST_FAIL;
                }
            }

            /// <summary>
            /// Runs the same presence and format checks as AdjustmentSanityCheck but skips the
            /// overall-status check. It returns true only for DEFAULT or CDB_2_0 data whose
            /// characterization marks pointId as characterized. Every other path, including other
            /// accepted formats, returns false, with at most a log entry.
            /// </summary>
            internal static bool IsMeasurementPointCharacterized(ICharacterization.CDataEnumeration.EPointId pointId)
            {
                bool characterized = false;

                if ((CdbApiManager._mLatestCharacterizationData == null) ||
                    (CdbApiManager._mLatestCharacterizationData.m_Report == null) ||
                    (CdbApiManager._mLatestCharacterizationData.m_DataObject == null))
                {
                    Log("Sanity Check: Not Characterized", null, TraceEventType.Critical, EVerbosity.Algorithm);
                }
                else if ((CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.INVALID) ||
                    (CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion >= CharacterizationData.CReport.EFormatVersion.MAX_SUPPORTED_FORMAT))
                {
                    Log("Sanity Check: Format Not Supported", null, TraceEventType.Critical, EVerbosity.Algorithm);
                }
                else
                {
                    if (CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT || CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.CDB_2_0_FORMAT)
                    {
                        var defaultData = CdbApiManager._mLatestCharacterizationData.m_DataObject as CharacterizationData.CData;

                        if (defaultData == null)
                        {
                            Log("Sanity Check: Data Error", null, TraceEventType.Critical, EVerbosity.Algorithm);
                            return characterized;
                        }

                        if (defaultData.m_Characterization.IsPointCharacterized(pointId))
                        {
                            characterized = true;
                            return characterized;
                        }
                    }
                }

                return characterized;
            }

            /// <summary>
            /// When either IsCharacterizedMode or IsCalibrationMode is set, it returns ERR_OK
            /// without touching pointValue. Otherwise a failing sanity check's status is returned.
            /// After a passing check, pointValue is overwritten only when a stored value for
            /// pointId exists, so for a missing point the caller's value survives and the status is
            /// still ERR_OK.
            /// </summary>
            internal static EStatus GetMeasurementPointValue(ICharacterization.CDataEnumeration.EPointId pointId, ref CharacterizationData.CData.CPointValue pointValue)
            {
                EStatus status = EStatus.ERR_OK;

                if ((!CdbApiManager.IsCharacterizedMode) && (!CdbApiManager.IsCalibrationMode))
                {
                    // Sanity check
                    status = AdjustmentSanityCheck();

                    if (status != EStatus.ERR_OK)
                    {
                        return status;
                    }

                    if (CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.DEFAULT_FORMAT || CdbApiManager._mLatestCharacterizationData.m_Report.m_FormatVersion == CharacterizationData.CReport.EFormatVersion.CDB_2_0_FORMAT)
                    {
                        // For these two formats, the passing sanity check guarantees that this
                        // cast yields a non-null CData.
                        var defaultData = CdbApiManager._mLatestCharacterizationData.m_DataObject as CharacterizationData.CData;
                        var storedPointValue = defaultData.m_Characterization.GetPointValue(pointId);

                        if (storedPointValue != null)
                        {
                            pointValue = storedPointValue;
                        }
                    }
                }

                return status;
            }
        }
    }
}

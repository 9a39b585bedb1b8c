/*
 * Bridges FF H1 fieldbus requests to an FDI server over OPC UA. Device XML is turned into a
 * hierarchy of identified devices, and parameter reads and writes become calls to server methods
 * whose display names are Connect, Disconnect and Transfer. Each method's node and its MethodSet
 * parent are found by name in a reference list handed in at construction. BeginTransfer connects
 * the device on first use, records its host path in a shared set and starts a Transfer call; the
 * response comes back through TransferCompleted, which either completes the pending send request
 * or starts another Transfer for the next view or for a retry. The connected set and the reference
 * list each have their own lock, and Shutdown empties both.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.FF_H1
{
    /// <summary>
    /// One instance serves every device it is asked about, so the connected host paths and the
    /// reference list are shared by all calls on it; new transfers and completions for different
    /// devices meet at the same locks.
    /// </summary>
    public class FF_H1FdiCommServer : IProtocolHandler, IDisposable
    {
        #region Private attributes
        /// <summary>
        /// Limit on reissues after a NoExistingComRelation service error. The count is checked
        /// before each reissue, so counts 0, 1 and 2 lead to a new transfer and a count of 3
        /// completes the request with the error.
        /// </summary>
        private const int transferCallMaxRetry = 3;
        /// <summary>
        /// Host paths of devices already connected; BeginTransfer skips Connect for a listed path.
        /// It is cleared on every NoExistingComRelation retry and on Shutdown, which forces every
        /// device, not only the failing one, to connect again on its next transfer.
        /// </summary>
        private readonly List<string> connectOperationDeviceID = new List<string>();
        static private bool responseParameterValid = false;

        /// <summary>
        /// Guards lookups in, and the clearing of, the reference description list.
        /// </summary>
        private readonly object _syncObjForRefDescList = new object();
        /// <summary>
        /// Guards connectOperationDeviceID and also serializes the Connect call made from
        /// BeginTransfer, so two transfers to the same host path cannot both connect.
        /// </summary>
        private readonly object _syncObjForConnect = new object();

        private readonly ILogger logger;
        /// <summary>
        /// Flat list of browsed server nodes searched by display name; its order matters, because a
        /// method's MethodSet parent is found by walking backwards from the method's position.
        /// </summary>
        private readonly List<ReferenceDescription> ff_H1ServerNodeRefDescList;
        private readonly IOpcuaClientWrapper opcuaClientWrapper;
        private readonly Dictionary<SystemId, List<BlockInfoManager.BlockInfo>> blockInfoLists = new Dictionary<SystemId, List<BlockInfoManager.BlockInfo>>();
        /// <summary>
        /// Source of the per-system comm settings, from which the block info list is read under the
        /// key "FfBlockInfoList".
        /// </summary>
        private readonly IDevicesCommSettings settings;
        #endregion

        #region Constructors
        /// <summary>
        /// Keeps the given reference list itself, not a copy, so Shutdown empties the caller's list
        /// as well. A null logger only silences logging, since every log call is null-conditional;
        /// a null wrapper is rejected at the start of Connect, Disconnect and BeginTransfer.
        /// </summary>
        public FF_H1FdiCommServer(ILogger logger, List<ReferenceDescription> ff_H1ServerNodeRefDescList, IOpcuaClientWrapper opcuaClientWrapper, IDevicesCommSettings settings)
        {
            this.logger = logger;
            this.ff_H1ServerNodeRefDescList = ff_H1ServerNodeRefDescList;
            this.opcuaClientWrapper = opcuaClientWrapper;
            this.settings = settings;
        }
        #endregion
        #region IProtocolHandler implementation

        /// <summary>
        /// Turns each ConnectionPoint element under xmlElement into an
        /// IdentifiedDeviceHierarchyItem below a new root whose HostPath is the channel. The
        /// Address, OrdinalNumber, SIFConnection, PDTag and DeviceId attributes must exist and
        /// parse, or the exception ends the loop; it is logged, and the root is returned with the
        /// devices added before the failure.
        /// </summary>
        public HierarchyItem GetDeviceHierarchyItems(System.Xml.XmlElement xmlElement, string channel)
        {
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::GetDeviceHierarchyItems(): (+)", "FDI Method", TraceEventType.Information));

            HierarchyItem deviceHierarchyRoot = null;

            try
            {
                // Checked before the root exists, so a null element yields null, while an element
                // without ConnectionPoint children yields an empty root.
                if (xmlElement == null)
                    return null;

                deviceHierarchyRoot = new HierarchyItem();
                deviceHierarchyRoot.HostPath = channel;

                foreach (System.Xml.XmlNode xmlNcpDeviceBlock in xmlElement.GetElementsByTagName("ConnectionPoint"))
                {
                    // An element with no attribute collection is skipped and adds no child.
                    if (xmlNcpDeviceBlock.Attributes == null)
                        continue;

                    var deviceAddress = xmlNcpDeviceBlock.Attributes["Address"].Value;
                    var ordinalNumber = uint.Parse(xmlNcpDeviceBlock.Attributes["OrdinalNumber"].Value);
                    var sifConnection = bool.Parse(xmlNcpDeviceBlock.Attributes["SIFConnection"].Value);

                    // This is crtical for FDI server to identify the device for build the comm path.
                    // Do not change it if there is no changes in Client Application.
                    var PdTag = xmlNcpDeviceBlock.Attributes["PDTag"].Value;
                    var deviceId = xmlNcpDeviceBlock.Attributes["DeviceId"].Value;

                    // The address text is parsed as a byte, so a value outside 0 to 255 or
                    // non-numeric text throws and stops the loop. The SIF flag, ordinal number, PD
                    // tag and device id come from the XML; the other arguments are constants here.
                    var deviceInfo = new FFH1DeviceInformation(0, 0, byte.Parse(deviceAddress), sifConnection, ordinalNumber, 0, PdTag, deviceId);

                    // device identification
                    System.Xml.XmlElement xmlNcpDeviceBlockIdentification = xmlNcpDeviceBlock["Identification"];

                    // With an Identification child, each numeric field falls back to 0 when its
                    // text does not parse. A missing MANUFAC_ID, DEV_TYPE, DEV_REV, ITK_VER,
                    // COMPATIBILITY_REV, CAPABILITY_LEV, SIF_ITK_VER or FD_VER attribute throws
                    // instead, because Value is read from it; only the two revision strings
                    // tolerate a missing attribute.
                    if (xmlNcpDeviceBlockIdentification != null)
                    {
                        // A fresh identification record is created before the TryParse calls write
                        // into its fields through out arguments.
                        deviceInfo.Identification = new FFH1DeviceInformation.FoundationIdentificationT();

                        if (!uint.TryParse(xmlNcpDeviceBlockIdentification.Attributes["MANUFAC_ID"].Value, out deviceInfo.Identification.ManufactId))
                            deviceInfo.Identification.ManufactId = 0;

                        if (!ushort.TryParse(xmlNcpDeviceBlockIdentification.Attributes["DEV_TYPE"].Value, out deviceInfo.Identification.DevType))
                            deviceInfo.Identification.DevType = 0;

                        if (!ushort.TryParse(xmlNcpDeviceBlockIdentification.Attributes["DEV_REV"].Value, out deviceInfo.Identification.DevRev))
                            deviceInfo.Identification.DevRev = 0;

                        // The device revision mirrors DEV_REV, so it is 0 when that text does not
                        // parse.
                        deviceInfo.DeviceRevision = deviceInfo.Identification.DevRev;

                        if (!ushort.TryParse(xmlNcpDeviceBlockIdentification.Attributes["ITK_VER"].Value, out deviceInfo.Identification.ItkVer))
                            deviceInfo.Identification.ItkVer = 0;

                        // A missing HARDWARE_REV or SOFTWARE_REV attribute gives an empty string
                        // here, unlike the UNKNOWN used when the whole Identification element is
                        // absent.
                        deviceInfo.Identification.HardwareRev = xmlNcpDeviceBlockIdentification.Attributes["HARDWARE_REV"] != null ? xmlNcpDeviceBlockIdentification.Attributes["HARDWARE_REV"].Value : "";

                        deviceInfo.Identification.SoftwareRev = xmlNcpDeviceBlockIdentification.Attributes["SOFTWARE_REV"] != null ? xmlNcpDeviceBlockIdentification.Attributes["SOFTWARE_REV"].Value : "";

                        if (!uint.TryParse(xmlNcpDeviceBlockIdentification.Attributes["COMPATIBILITY_REV"].Value, out deviceInfo.Identification.CompatibilityRev))
                            deviceInfo.Identification.CompatibilityRev = 0;

                        if (!byte.TryParse(xmlNcpDeviceBlockIdentification.Attributes["CAPABILITY_LEV"].Value, out deviceInfo.Identification.CapabilityLev))
                            deviceInfo.Identification.CapabilityLev = 0;

                        if (!ushort.TryParse(xmlNcpDeviceBlockIdentification.Attributes["SIF_ITK_VER"].Value, out deviceInfo.Identification.SifItkVer))
                            deviceInfo.Identification.SifItkVer = 0;

                        if (!ushort.TryParse(xmlNcpDeviceBlockIdentification.Attributes["FD_VER"].Value, out deviceInfo.Identification.FdVer))
                            deviceInfo.Identification.FdVer = 0;

                        // The manufacturer and device type codes are assigned only in this branch;
                        // they feed the item Name built below.
                        deviceInfo.ManufacturerCode = deviceInfo.Identification.ManufactId;
                        deviceInfo.DeviceTypeCode = deviceInfo.Identification.DevType;
                    }
                    else
                    {
                        // Use default values
                        deviceInfo.Identification.ManufactId = 0;
                        deviceInfo.Identification.DevType = 0;
                        deviceInfo.Identification.DevRev = 0;
                        deviceInfo.Identification.ItkVer = 0;
                        // Without an Identification element the revision strings become UNKNOWN
                        // and the numeric fields 0, while ManufacturerCode and DeviceTypeCode are
                        // not assigned here.
                        deviceInfo.Identification.HardwareRev = "UNKNOWN";
                        deviceInfo.Identification.SoftwareRev = "UNKNOWN";
                        deviceInfo.Identification.CompatibilityRev = 0;
                        deviceInfo.Identification.CapabilityLev = 0;
                        deviceInfo.Identification.SifItkVer = 0;
                        deviceInfo.Identification.FdVer = 0;
                    }

                    // The relative XPath matches only direct BlockScanInstance children; with
                    // none, BlockScanInstanceList is not assigned here.
                    var xmlBlockScanInstanceList = xmlNcpDeviceBlock.SelectNodes("BlockScanInstance");

                    if (xmlBlockScanInstanceList.Count > 0)
                    {
                        deviceInfo.BlockScanInstanceList = new List<FFH1DeviceInformation.FoundationBlockIdentificationT>();

                        foreach (System.Xml.XmlNode xmlBlockScanInstance in xmlBlockScanInstanceList)
                        {
                            var blockScanInstance = new FFH1DeviceInformation.FoundationBlockIdentificationT();

                            // When attributes are present, BlockTag, DDItem and DirectoryPosition
                            // must all exist and parse, or the loop stops; an element with no
                            // attribute collection still adds an entry with tag UNKNOWN and zeros.
                            if (xmlBlockScanInstance.Attributes != null)
                            {
                                blockScanInstance.BlockTag = xmlBlockScanInstance.Attributes["BlockTag"].Value;
                                blockScanInstance.DdItem = uint.Parse(xmlBlockScanInstance.Attributes["DDItem"].Value);
                                blockScanInstance.DirectoryPosition = ushort.Parse(xmlBlockScanInstance.Attributes["DirectoryPosition"].Value);
                            }
                            else
                            {
                                blockScanInstance.BlockTag = "UNKNOWN";
                                blockScanInstance.DdItem = 0;
                                blockScanInstance.DirectoryPosition = 0;
                            }

                            deviceInfo.BlockScanInstanceList.Add(blockScanInstance);
                        }
                    }

                    // The host path starts as "address,sif,ordinal", with SIF written as True or
                    // False by bool.ToString. The Name is manufacturer_type_address, for example
                    // "26_4_20" for codes 26 and 4 at address 20. BeginTransfer reads the first
                    // three comma-separated fields of a host path in this same order.
                    var identifiedDeviceHierarchyItem = new IdentifiedDeviceHierarchyItem
                    {
                        HostPath = deviceAddress.ToString() + "," + sifConnection.ToString() + "," + ordinalNumber.ToString(),
                        Name = deviceInfo.ManufacturerCode.ToString() + "_" + deviceInfo.DeviceTypeCode.ToString() + "_" + deviceAddress.ToString(),
                        DeviceInformation = deviceInfo
                    };

                    // The channel is joined with ", ", so after a split on commas the channel
                    // field keeps a leading space. For example, address 20, SIF false, ordinal 1
                    // and channel "CH1" give "20,False,1, CH1".
                    identifiedDeviceHierarchyItem.HostPath = identifiedDeviceHierarchyItem.HostPath + ", " + channel;

                    deviceHierarchyRoot.AddItem(identifiedDeviceHierarchyItem);

                    var sbldr = new System.Text.StringBuilder();
                    sbldr.Append("FDI method Scan() found a device under channel " + channel);
                    sbldr.AppendLine("");
                    sbldr.AppendLine($"    manufacturer: {deviceInfo.ManufacturerCode}");
                    sbldr.AppendLine($"    device type: {deviceInfo.DeviceTypeCode}");
                    sbldr.AppendLine($"    device Address: {deviceInfo.Address}");
                    sbldr.AppendLine($"    Item name: {identifiedDeviceHierarchyItem.Name}");
                    sbldr.AppendLine($"    Host Path: {identifiedDeviceHierarchyItem.HostPath}");

                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::GetDeviceHierarchyItems(): " + sbldr, "FDI Method", TraceEventType.Information));
                }
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::GetDeviceHierarchyItems(): ERROR in device information parsing", "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
            }

            // Counts the children of the root, which exists here, because the only early return is
            // the one for a null element.
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::GetDeviceHierarchyItems(): (-) FDI method Scan() found number of devices: " + deviceHierarchyRoot.Children.Count().ToString(), "FDI Method", TraceEventType.Information));
            return deviceHierarchyRoot;
        }



        /// <summary>
        /// Calls the server's Connect method with the inputs in the order relation id, link id,
        /// address, ordinal number and SIF flag. The result is CallFailed unless the call is good
        /// and yields exactly one output that parses as an int; that int becomes the status code,
        /// successful only when it is 0. Exceptions are logged and rethrown as a StatusException
        /// with CallFailed.
        /// </summary>
        public Velledex.CCS.Common.Status.Status Connect(byte[] commRelId, ushort uiLinkId, byte bAddress, int iOrdinalNumber, bool bSifConnection)
        {
            Status status;

            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): (+)", "FDI Method", TraceEventType.Information));

            status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.Fieldbus, false);

            // An empty relation id or a missing wrapper returns the failed status without calling
            // the server.
            if (commRelId.Length == 0 || opcuaClientWrapper == null)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
                return status;
            }

            try
            {
                NodeId connectMethodId, connectParentNodeId;

                // Both the method and its parent must be found and non-null; otherwise the status
                // stays CallFailed and no call is made.
                if (!GetMethodNParentFromRefDescList("Connect", out connectMethodId, out connectParentNodeId) ||
                    connectMethodId == NodeId.Null ||
                    connectParentNodeId == NodeId.Null)
                {
                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - Unable to find the Connect method", "FDI Method", TraceEventType.Error));
                }
                else
                {
                    VariantCollection inputArgs = new VariantCollection()
                    {
                        commRelId,
                        uiLinkId,
                        bAddress,
                        iOrdinalNumber,
                        bSifConnection
                    };
                    VariantCollection outputParams;
                    CallMethodResultCollection result = null;

                    // The StatusCode returned by Call is not used here; success is judged from the
                    // first result's own StatusCode.
                    opcuaClientWrapper.Call(connectParentNodeId, connectMethodId, inputArgs, out result);

                    if (result == null || result.Count <= 0 || !StatusCode.IsGood(result[0].StatusCode))
                    {
                        logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - invalid results from connect call", "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        outputParams = result[0].OutputArguments;

                        int serviceError;
                        // Exactly one output argument, the service error, is expected.
                        if (outputParams == null || outputParams.Count != 1)
                        {
                            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - Unsuccessful result from connect call", "FDI Method", TraceEventType.Error));
                        }
                        else if (outputParams[0].Value == null)
                        {
                            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - invalid ServiceError returned from connect call", "FDI Method", TraceEventType.Error));
                        }
                        else if (!int.TryParse(outputParams[0].Value.ToString(), out serviceError))
                        {
                            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - unable to parse ServiceError from connect call", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            // The raw service error is cast to ConnectServiceErrorCode without a
                            // range check, so values outside the enum still produce a status.
                            status = new Status((ConnectServiceErrorCode)serviceError, StatusType.Fieldbus, serviceError == 0);

                            if (serviceError != 0)
                            {
                                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): ERROR - failed connect call with Service Error " + serviceError.ToString(), "FDI Method", TraceEventType.Error));
                            }
                            else
                            {
                                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): connected to device", "FDI Method", TraceEventType.Information));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.Fieldbus, false);
                // The thrown StatusException keeps the message and the inner exception of ex, not
                // ex itself.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }


            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Connect(): (-)", "FDI Method", TraceEventType.Information));
            return status;
        }

        /// <summary>
        /// Calls the server's Disconnect method with the relation id as its only input. The default
        /// InvalidCommRelId status becomes NoExistingComm when the method is not found, or a status
        /// built from a parsed service error when the call is good and returns exactly one result;
        /// any other outcome returns the default. Nothing here removes a host path from
        /// connectOperationDeviceID.
        /// </summary>
        public Status Disconnect(byte[] commRelId)
        {
            Status status;
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Disconnect(): (+)", "FDI Method", TraceEventType.Information));

            status = new Status(DisconnectServiceErrorCode.InvalidCommRelId, StatusType.Fieldbus, false);

            if (commRelId.Length == 0 || opcuaClientWrapper == null)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Disconnect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
                return status;
            }

            try
            {
                NodeId disconnectMethodId, disconnectParentNodeId;

                if (!GetMethodNParentFromRefDescList("Disconnect", out disconnectMethodId, out disconnectParentNodeId) ||
                    disconnectMethodId == NodeId.Null ||
                    disconnectParentNodeId == NodeId.Null)
                {
                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Disconnect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                    status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.Fieldbus, false);
                }
                else
                {
                    VariantCollection inputArgs = new VariantCollection() { commRelId };
                    CallMethodResultCollection result = null;

                    StatusCode callStatus = opcuaClientWrapper.Call(disconnectParentNodeId, disconnectMethodId, inputArgs, out result);

                    if (StatusCode.IsGood(callStatus) && result != null && result.Count == 1)
                    {
                        // The first result is wrapped in a Variant, and its text is parsed as an
                        // int; when that parse fails, the status stays InvalidCommRelId.
                        Variant resultValue = new Variant(result[0]);
                        int serviceError;

                        if (resultValue.Value != null && int.TryParse(resultValue.Value.ToString(), out serviceError))
                        {
                            // The success flag follows callStatus, which the enclosing check
                            // already requires to be good, so any parsed service error, zero or
                            // not, yields a status marked successful.
                            status = new Status(serviceError, StatusType.Fieldbus, StatusCode.IsGood(callStatus));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Disconnect: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.Fieldbus, false);
                // Exceptions are logged and rethrown with NoExistingComm, keeping only the message
                // and the inner exception of ex.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }

            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Disconnect(): (-)", "FDI Method", TraceEventType.Information));
            return status;
        }

        /// <summary>
        /// Called by ItemHandleCore.PerformRequestAsync.
        /// Connects the device if needed and starts the FDI transfer for the request.
        /// </summary>
        /// <param name="hostPath">The device for the request.</param>
        /// <param name="requestBase">The request parameters to be converted to the transfer call parameters.</param>
        /// <param name="callIdentifier">Identifies the call when the transfer completes.</param>
        /// <returns></returns>
        public async Task BeginTransfer(string hostPath, RequestBase requestBase, object callIdentifier)
        {
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (+)", "FDI Method", TraceEventType.Information));

            // The path is split here, but the field count is checked only inside the try below,
            // after the request type has been resolved.
            var parseHostPath = hostPath.Split(',');
            // The SystemId built from the whole host path selects the comm settings that hold the
            // block info list.
            var systemID = new SystemId(hostPath);

            if (opcuaClientWrapper == null)
            {
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (-) ERROR - Comm Server is not created", "FDI Method", TraceEventType.Error));
                throw new StatusException(new Status(CommunicationManagerStatus.InvalidRequest, StatusType.Communication, false), "Comm Server is not created");
            }

            if (!(requestBase is FfParamRequest))
            {
                logger?.Log(new CommServerLogEntry(hostPath, "FF_H1FdiCommServer::BeginTransfer(): (-) ERROR - invalid input requestBase", "FDI Method", TraceEventType.Error));
                throw new StatusException(new Status(CommunicationManagerStatus.InvalidRequest, StatusType.Communication, false), "invalid input requestBase");
            }

            string operationType = string.Empty;
            string blockTag = string.Empty;
            uint paramIndex = 0;
            // The UTF-8 bytes of the host path serve both as the Connect relation id and as the
            // first Transfer argument, so one host path identifies the device in both calls.
            byte[] cyclicData = new UTF8Encoding().GetBytes(hostPath);
            // This starts as the request's own sub-index; only the multi-view branch replaces it.
            uint subIndex = ((FfParamRequest)requestBase).SubIndex;
            // callIdentifier must be a TransferSpecifier, or this cast throws outside any try. Its
            // MultipleViewReadIndex is shared with TransferCompleted, which advances it after each
            // view.
            TransferSpecifier transferSpec = (TransferSpecifier)callIdentifier;

            // A multi-parameter read is sent one view at a time. The element at the request's
            // MultipleViewReadIndex selects the view and sub-index for this transfer.
            if (requestBase is FfReadMultiParamsRequest ffReadMultiParamsRequest &&
                transferSpec.MultipleViewReadIndex < ffReadMultiParamsRequest.FfReadParamRequests.Count())
            {
                operationType = "VIEW_READ";
                FfReadParamRequest ffReadParam = ffReadMultiParamsRequest.FfReadParamRequests.ElementAt(transferSpec.MultipleViewReadIndex);
                // The five-output overload sets paramIndex to a view number from 1 to 4, or to the
                // raw object number when no block info exists, and sets subIndex to the position
                // within view 3 or 4.
                GetBlockTagNIndexNSubIndex(systemID, (ffReadParam as FfParamRequest).ObjectIndex, out blockTag, out paramIndex, out subIndex);

                logger?.Log(new CommServerLogEntry("Transfer Started.", "Operation Type : VIEW_READ for Multiple Param and multipleViewReadIndex :: " + transferSpec.MultipleViewReadIndex, "FDI Method", TraceEventType.Information));
            }
            else if (requestBase is FfReadParamRequest ffReadParamRequest)
            {
                // A single read or write has no views: its request stays at view 0.
                transferSpec.MultipleViewReadIndex = 0;
                logger?.Log(new CommServerLogEntry("Transfer Started. ", "Operation Type : READ", "FDI Method", TraceEventType.Information));
                operationType = "READ";

                // The four-output overload sets paramIndex to the object index relative to its
                // block's start and leaves subIndex at the request's value.
                GetBlockTagNIndexNSubIndex(systemID, (ffReadParamRequest as FfParamRequest).ObjectIndex, out blockTag, out paramIndex);
            }
            else if (requestBase is FfWriteParamRequest ffWriteParamRequest)
            {
                transferSpec.MultipleViewReadIndex = 0;
                logger?.Log(new CommServerLogEntry("Transfer Started :: ", "Operation Type : WRITE", "FDI Method", TraceEventType.Information));
                operationType = "WRITE";

                // The mapping is the same as for a single read; the bytes to write travel in
                // RequestData below.
                GetBlockTagNIndexNSubIndex(systemID, (ffWriteParamRequest as FfParamRequest).ObjectIndex, out blockTag, out paramIndex);
            }
            else
            {
                // When no request type matches, operationType and blockTag stay empty and
                // paramIndex stays 0, and the method still goes on to the connect and transfer
                // steps.
                logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (-) ERROR - NO DATA TYPE FOUND FOR READ . NO DATA TYPE FOUND FOR OPERATION ", "FDI Method", TraceEventType.Error));
            }

            try
            {
                // Exactly five fields are required; fields 0, 1 and 2 are read below as address,
                // SIF flag and ordinal number.
                if (parseHostPath.Length != 5)
                {
                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character" + hostPath, "FDI Method", TraceEventType.Error));
                    throw new StatusException(new Status(CommunicationManagerStatus.InvalidRequest, StatusType.Fieldbus, false), "If device name or/and channel name contain ',' character, please remove the ',' character");
                }

                // Connect runs inside the lock, so a second transfer to the same host path waits
                // and then finds the path listed instead of connecting again. The path is added
                // only after a successful connect, so the next transfer retries a failed one.
                lock (_syncObjForConnect)
                {
                    if (connectOperationDeviceID.Count == 0 || !connectOperationDeviceID.Contains(hostPath))
                    {
                        // byte.Parse rejects addresses above 255 and non-numeric text; that
                        // exception is wrapped by the second catch below.
                        byte deviceAddress = byte.Parse(parseHostPath[0]);

                        // The link id is passed as 0. Convert.ToBoolean accepts the "True" or
                        // "False" written by bool.ToString, and Convert.ToUInt16 limits the
                        // ordinal to 0 to 65535 before it widens to int.
                        if (!Connect(cyclicData, 0, deviceAddress, Convert.ToUInt16(parseHostPath[2]), Convert.ToBoolean(parseHostPath[1])).IsSuccessful)
                        {
                            // A Connect that returns without success becomes WrongModeForRequest;
                            // a Connect that throws surfaces as its own StatusException with
                            // CallFailed.
                            throw new StatusException(new Status(TransferServiceErrorCode.WrongModeForRequest, StatusType.Fieldbus, false), $"Device [{deviceAddress}] can't be connected.", null);
                        }

                        connectOperationDeviceID.Add(hostPath);
                    }
                }
            }
            catch (StatusException taskException)
            {
                logger?.Log(new CommServerLogEntry(string.Concat("FF_H1FdiCommServer::BeginTransfer: (-) ERROR - ", taskException.Message), "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "StatusException", taskException } } });
                // Both catches rethrow with TransferCallNotPerformed. A StatusException keeps its
                // status as the single nested status, while other exceptions carry no nested
                // status.
                throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.Communication, new List<Status>() { taskException.Status }, false), taskException.Message, taskException);
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry(string.Concat("FF_H1FdiCommServer::BeginTransfer: (-) ERROR - ", ex.Message), "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.Communication, false), ex.Message, ex);
            }

            try
            {
                NodeId transferMethodId, transferParentNodeId;

                // The lookup runs on every transfer, so after Shutdown empties the list, every
                // later transfer fails here with TransferMethodNotFound.
                if (!GetMethodNParentFromRefDescList("Transfer", out transferMethodId, out transferParentNodeId) ||
                    transferMethodId == NodeId.Null ||
                    transferParentNodeId == NodeId.Null)
                {
                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (-) ERROR - Transfer method not found", "FDI Method", TraceEventType.Error));
                    throw new StatusException(new Status(GenericCommunicationErrorCode.TransferMethodNotFound, StatusType.Communication, false), "unable to find the transfer method");
                }

                FfParamRequest ffParamRequest = (FfParamRequest)requestBase;
                // The service id is always sent as 0.
                uint serviceId = 0;
                // Requests without data send an empty array rather than null.
                byte[] requestData = new byte[0];

                if (ffParamRequest.RequestData != null)
                {
                    requestData = ffParamRequest.RequestData;
                }

                // Positional inputs of the Transfer method: relation id, operation, block tag,
                // index, sub-index, data and service id; their order must match the server
                // method's argument order.
                VariantCollection inputArgs = new VariantCollection()
                {
                    cyclicData,
                    operationType,
                    blockTag,
                    paramIndex,
                    subIndex,
                    requestData,
                    serviceId
                };

                // The call is issued on a thread-pool task and awaited, but the response data is
                // not read here; it arrives through TransferCompleted, tagged with callIdentifier.
                await Task.Run(() => opcuaClientWrapper.CallAsync(transferParentNodeId,
                    transferMethodId,
                    inputArgs,
                    callIdentifier)).ConfigureAwait(false);

                logger?.Log(new CommServerLogEntry(hostPath, $"FF_H1FdiCommServer::BeginTransfer(): The request is operation: {operationType}, blockTag: {blockTag}, objectIndex: {paramIndex}, and subIndex: {subIndex}, Request Data: {BitConverter.ToString(requestData)}, serviceId: {serviceId}.", "FDI Method", TraceEventType.Information));
            }
            catch (StatusException taskException)
            {
                logger?.Log(new CommServerLogEntry(string.Concat("FF_H1FdiCommServer::BeginTransfer: (-) ERROR - ", taskException.Message), "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "StatusException", taskException } } });
                // A StatusException here, such as TransferMethodNotFound from above, is nested
                // under FailedTransferCall, and its message is replaced.
                throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Communication, new List<Status>() { taskException.Status }, false), "Status Exception while trying to perform transfer");
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry(string.Concat("FF_H1FdiCommServer::BeginTransfer: (-) ERROR - ", ex.Message), "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                // Only the message and the inner exception of ex are kept.
                throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Fieldbus, false), ex.Message, ex.InnerException);
            }

            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::BeginTransfer(): (-)", "FDI Method", TraceEventType.Information));
        }

        /// <summary>
        /// Called by HsiCommMgrServer.
        /// When the transfer completes - in this case the OPC UA client has raised a TransferComplete event.
        /// Completes the send request with the received data or with the error status, or starts the next transfer.
        /// </summary>
        /// <param name="transferSpec">The specifier with the DD call info.</param>
        /// <param name="args">The transfer complete event args.</param>
        /// <returns>false if a further transfer has been started for the request.</returns>
        public bool TransferCompleted(TransferSpecifier transferSpec, MethodCompletionEventArgs args)
        {
            int serviceError;
            TransferServiceErrorCode transferCallStatus;
            byte[] recData;
            bool lastViewReceived;
            FfReadMultiParamsRequest multiParamsRequest;
            FfResponseData responseData;

            // The cast requires the specifier to carry a send request of exactly this generic
            // type; its device name labels all log entries below.
            var sendRequest = (HsiRequestBase<SendRequestSpecifier, SendRequestResult>)transferSpec.SendHsiRequest;
            string device = sendRequest.Specifier.Device.ToString();
            logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): (+)", "FDI Method", TraceEventType.Information));

            // This stays true unless another BeginTransfer is started for the same request, for a
            // retry or for the next view.
            bool moreParams = true;
            try
            {
                VariantCollection outputArgs = args.OutputParameters;
                FfParamRequest ffParamRequest = sendRequest.Specifier.RequestData as FfParamRequest;
                Status validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Communication, false);
                // The operation is taken from the request type, not from the response, and
                // FfReadMultiParamsRequest is tested first; a request of none of the three types
                // is validated as READ.
                String operationType = "READ";

                if (ffParamRequest is FfReadMultiParamsRequest)
                {
                    operationType = "VIEW_READ";
                }
                else if (ffParamRequest is FfReadParamRequest)
                {
                    operationType = "READ";
                }
                else if (ffParamRequest is FfWriteParamRequest)
                {
                    operationType = "WRITE";
                }

                logger?.Log(new CommServerLogEntry("Transfer Completed. Operation Type : " + operationType, "FDI Method", TraceEventType.Information));

                // A request that is not an FfParamRequest completes with the initial
                // InvalidResponseOutPutParameters status, because validation is then skipped;
                // otherwise the request completes with whatever status validation set.
                if (ffParamRequest == null || !ValidateTransferResponse(operationType, outputArgs, out validationStatus))
                {
                    sendRequest.SetAsCompleted(validationStatus, null);
                    logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): invalid response message received. Maybe wrong Protocol", "FDI Method", TraceEventType.Error));
                }
                else
                {
                    // Validation has already required a second output that is an int or that
                    // parses as one.
                    serviceError = Convert.ToInt32(outputArgs[1].Value);
                    transferCallStatus = (TransferServiceErrorCode)serviceError;

                    // The communication relation is lost, so the request is reissued after a
                    // reconnect, up to transferCallMaxRetry times.
                    if (transferCallStatus == TransferServiceErrorCode.NoExistingComRelation)
                    {
                        // Example: at counts 0, 1 and 2 the request is reissued and the count
                        // incremented; a further NoExistingComRelation seen at count 3 completes
                        // the request with that service error.
                        if (transferSpec.TransferCallRetryCount >= transferCallMaxRetry)
                        {
                            sendRequest.SetAsCompleted(new Status(serviceError, StatusType.Communication, false), null);
                        }
                        else
                        {
                            // Every connected path is cleared, not only this device's, so the
                            // reissued BeginTransfer runs Connect again.
                            lock (_syncObjForConnect)
                            {
                                if (connectOperationDeviceID != null && connectOperationDeviceID.Count > 0)
                                {
                                    connectOperationDeviceID.Clear();
                                }
                            }

                            // Not awaited, so the callback returns at once. A failure of the
                            // reissued transfer completes the request with its status.
                            Task.Run(() => BeginTransfer(transferSpec.HostPath, sendRequest.Specifier.RequestData, args.Identifier))
                                .ContinueWith(t => sendRequest.SetAsCompleted((t.Exception.InnerException as StatusException)?.Status ?? new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Communication, false), null), TaskContinuationOptions.OnlyOnFaulted);
                            // The count is incremented after the reissue has been started; a later
                            // good response resets it to 0.
                            transferSpec.TransferCallRetryCount++;
                            moreParams = false;
                        }

                        // This warning is logged both for the final failure and for each retry.
                        logger?.Log(new CommServerLogEntry(device,
                            $"FF_H1FdiCommServer::TransferCompleted(): Service error received for transfer call: {serviceError} in times of {transferSpec.TransferCallRetryCount}.",
                            "FDI Method", TraceEventType.Warning));
                    }
                    else if (serviceError != 0)
                    {
                        // Any other nonzero service error ends the request without a retry.
                        sendRequest.SetAsCompleted(new Status(serviceError, StatusType.Communication, false), null);
                        logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): Service error received for transfer call: " + serviceError.ToString(), "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        // Validation allows a null first output, so recData may be null here; the
                        // length check below turns that into an empty response.
                        recData = outputArgs[0].Value as byte[];
                        lastViewReceived = true;
                        multiParamsRequest = ffParamRequest as FfReadMultiParamsRequest;

                        // Example with three view requests: the responses at index 0 and 1 append
                        // their bytes and start the next view; the response at index 2 appends,
                        // moves the index to 3, equal to the count, and the whole record becomes
                        // recData.
                        if (multiParamsRequest != null && transferSpec.MultipleViewReadIndex < multiParamsRequest.FfReadParamRequests.Count())
                        {
                            transferSpec.FullRecord.AddRange(recData);
                            transferSpec.MultipleViewReadIndex++;

                            if (transferSpec.MultipleViewReadIndex != multiParamsRequest.FfReadParamRequests.Count())
                            {
                                lastViewReceived = false;
                            }
                            else
                            {
                                // All views have arrived, so the concatenated bytes replace the
                                // last view's data.
                                recData = transferSpec.FullRecord.ToArray();
                            }
                        }

                        if (lastViewReceived)
                        {
                            // Resets the request's multi-view state before completing: view 0 with
                            // an empty buffer.
                            transferSpec.MultipleViewReadIndex = 0;
                            // The index and buffer are reset only here, when the last view has
                            // arrived, so the next multi-view request starts from view 0 with an
                            // empty buffer.
                            transferSpec.FullRecord = new List<byte>();
                            responseData = new FfResponseData();

                            if (recData == null || recData.Length == 0)
                            {
                                responseData.ResponseData = new byte[0];
                            }
                            else
                            {
                                // The response gets its own array, filled by copying recData.
                                responseData.ResponseData = new byte[recData.Length];
                                recData.CopyTo(responseData.ResponseData, 0);
                            }

                            sendRequest.SetAsCompleted(new SendRequestResult(sendRequest.Specifier.Device, CommunicationManagerStatus.Success, responseData));
                        }
                        else
                        {
                            // The next view is started; BeginTransfer reads the advanced
                            // MultipleViewReadIndex to choose it, and a failure completes the
                            // request with its status.
                            Task.Run(() => BeginTransfer(transferSpec.HostPath, sendRequest.Specifier.RequestData, args.Identifier))
                                .ContinueWith(t => sendRequest.SetAsCompleted((t.Exception.InnerException as StatusException)?.Status ?? new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Communication, false), null), TaskContinuationOptions.OnlyOnFaulted);
                            moreParams = false;
                        }

                        // The reset happens on every good response, including intermediate views,
                        // so the retry limit counts consecutive lost relations rather than all of
                        // them in one request.
                        transferSpec.TransferCallRetryCount = 0;

                        if (recData == null)
                        {
                            logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted() succeeds: the response data received is null.", "FDI Method", TraceEventType.Information));
                        }
                        else
                        {
                            logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted() succeeds: the response data received: " + BitConverter.ToString(recData), "FDI Method", TraceEventType.Information));
                        }
                    }
                }
            }
            catch (StatusException sex)
            {
                logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): (-) ERROR - exception " + sex.Message, "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "StatusException", sex } } });
                sendRequest.SetAsCompleted(sex.Status, null);
                // The request is completed with the exception's status before rethrowing, so the
                // caller of this callback also sees the exception.
                throw;
            }
            catch (Exception ex)
            {
                logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): (-) ERROR - exception " + ex.Message, "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                sendRequest.SetAsCompleted(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Communication, false), null);
                // Any other exception completes the request with FailedTransferCall before it is
                // rethrown.
                throw;
            }

            logger?.Log(new CommServerLogEntry(device, "FF_H1FdiCommServer::TransferCompleted(): (-)", "FDI Method", TraceEventType.Information));
            return moreParams;
        }

        /// <summary>
        /// Finds the first entry whose DisplayName equals methodBrowseName, then walks backwards to
        /// the nearest earlier Object named MethodSet and treats it as the parent. It returns true
        /// only when both are found; methodId can be set while the parent stays NodeId.Null.
        /// Example: in [Device, MethodSet, Connect], Connect at position 2 gets the parent at
        /// position 1.
        /// </summary>
        private bool GetMethodNParentFromRefDescList(string methodBrowseName, out NodeId methodId, out NodeId parentNodeId)
        {
            bool found = false;

            methodId = NodeId.Null;
            parentNodeId = NodeId.Null;

            lock (_syncObjForRefDescList)
            {
                int index = ff_H1ServerNodeRefDescList.FindIndex(n => n.DisplayName == methodBrowseName);

                // A match at position 0 counts as not found; no earlier entry exists that could be
                // its parent.
                if (index > 0)
                {
                    // ReferenceDescription.NodeId is an ExpandedNodeId and is converted here with
                    // an explicit cast.
                    methodId = (NodeId)ff_H1ServerNodeRefDescList[index].NodeId;
                    logger?.Log(new CommServerLogEntry(methodBrowseName, "FF_H1FdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + methodId?.ToString(), "FDI Method", TraceEventType.Information));

                    for (int parentIndex = index - 1; parentIndex >= 0; parentIndex--)
                    {
                        if (ff_H1ServerNodeRefDescList[parentIndex].DisplayName == "MethodSet" &&
                            ff_H1ServerNodeRefDescList[parentIndex].NodeClass == NodeClass.Object)
                        {
                            parentNodeId = (NodeId)ff_H1ServerNodeRefDescList[parentIndex].NodeId;
                            logger?.Log(new CommServerLogEntry(methodBrowseName, "FF_H1FdiCommServer::GetMethodNParentFromRefDescList(): method parent ID = " + parentNodeId?.ToString(), "FDI Method", TraceEventType.Information));

                            found = true;
                            break;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Maps an absolute object index to a block tag and an index relative to that block. Blocks
        /// are sorted by BlockIndex, highest first, and the first whose BlockIndex is not above the
        /// number wins. Example: with blocks at 200 and 300, object 305 gives the block at 300 and
        /// index 5, while object 150 matches none and leaves an empty tag and index 0. Without the
        /// setting, the tag is empty and the index is the object number.
        /// </summary>
        private void GetBlockTagNIndexNSubIndex(SystemId systemId, uint viewObjectNumber, out string blockTag, out uint viewIndex)
        {
            blockTag = string.Empty;
            viewIndex = 0;

            var channelBlockInfoList = new List<BlockInfoManager.BlockInfo>();

            // The setting value must be an enumerable of BlockInfo, or the cast below throws.
            var commSetting = settings.GetCommSetting(systemId);
            if (commSetting.ContainsKey("FfBlockInfoList"))
            {
                channelBlockInfoList = ((IEnumerable<BlockInfoManager.BlockInfo>)commSetting["FfBlockInfoList"]).OrderByDescending(b => b.BlockIndex).ToList();
                foreach (BlockInfoManager.BlockInfo blockInfo in channelBlockInfoList)
                {
                    if (viewObjectNumber >= blockInfo.BlockIndex)
                    {
                        blockTag = blockInfo.CharRecord.Tag;
                        viewIndex = viewObjectNumber - blockInfo.BlockIndex;
                        return;
                    }
                }
            }
            else
            {
                viewIndex = viewObjectNumber;
            }

        }

        /// <summary>
        /// Maps an object index to a view number from 1 to 4 and a sub-index, using each block's
        /// characteristics record. Blocks are sorted by BlockIndex, highest first, and the first
        /// whose CharRecord.ViewIndex is not above the number is used. Without the setting, the
        /// view index is the raw number and the sub-index 0.
        /// </summary>
        private void GetBlockTagNIndexNSubIndex(SystemId systemId, uint viewObjectNumber, out string blockTag, out uint viewIndex, out uint subIndex)
        {
            blockTag = string.Empty;
            viewIndex = 0;
            subIndex = 0;

            var channelBlockInfoList = new List<BlockInfoManager.BlockInfo>();

            var commSetting = settings.GetCommSetting(systemId);
            if (commSetting.ContainsKey("FfBlockInfoList"))
            {
                channelBlockInfoList = ((IEnumerable<BlockInfoManager.BlockInfo>)commSetting["FfBlockInfoList"]).OrderByDescending(b => b.BlockIndex).ToList();
                foreach (BlockInfoManager.BlockInfo blockInfo in channelBlockInfoList)
                {
                    if (viewObjectNumber < blockInfo.CharRecord.ViewIndex)
                        continue;

                    blockTag = blockInfo.CharRecord.Tag;
                    // Example with ViewIndex 10, NumOfView3 2 and NumOfView4 1: view4Start is 13,
                    // so 10 gives view 1, 11 gives view 2, 12 and 13 give view 3 with sub-index 1
                    // and 2, and 14 gives view 4 with sub-index 1.
                    uint view4Start = blockInfo.CharRecord.ViewIndex + 1u + blockInfo.CharRecord.NumOfView3;

                    // A number above view4Start but beyond NumOfView4 still gives view 4, with
                    // subIndex left at 0.
                    if (viewObjectNumber > view4Start)
                    {
                        viewIndex = 4;
                        for (uint view4Offset = 1; view4Offset <= blockInfo.CharRecord.NumOfView4; view4Offset++)
                        {
                            if (viewObjectNumber == view4Start + view4Offset)
                            {
                                subIndex = view4Offset;
                                break;
                            }
                        }
                    }
                    else if (viewObjectNumber > (uint)(blockInfo.CharRecord.ViewIndex + 1))
                    {
                        viewIndex = 3;
                        for (uint view3Offset = 1; view3Offset <= blockInfo.CharRecord.NumOfView3; view3Offset++)
                        {
                            if (viewObjectNumber == blockInfo.CharRecord.ViewIndex + 1 + view3Offset)
                            {
                                subIndex = view3Offset;
                                break;
                            }
                        }
                    }
                    else if (viewObjectNumber > blockInfo.CharRecord.ViewIndex)
                    {
                        viewIndex = 2;
                    }
                    else
                    {
                        viewIndex = 1;
                    }
                    // Only the first qualifying block is used; when none qualifies, the tag stays
                    // empty and the view index 0.
                    break;
                }
            }
            else
            {
                viewIndex = viewObjectNumber;
            }
        }

        #endregion

        /// <summary>
        /// Checks the shape of the Transfer output: exactly two arguments, the first null or a byte
        /// array, the second non-null and an int or parsable as one. It returns false with a status
        /// for the rule broken; a non-byte-array first argument does not stop the checks, so a
        /// later failure on the second argument replaces that status.
        /// </summary>
        private bool ValidateTransferResponse(String operationType, VariantCollection outputParams, out Status status)
        {
            bool result;

            result = true;
            // This success status is returned unchanged when every check passes.
            status = new Velledex.CCS.Common.Status.Status() { IsSuccessful = true };

            if (outputParams == null)
            {
                result = false;
                status = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Communication, false);
                logger?.Log(new CommServerLogEntry(operationType, "FF_H1FdiCommServer::ValidateTransferResponse(): Invalid response format, output parameters is null", "FDI Method", TraceEventType.Error));
                return result;
            }

            if (outputParams.Count != 2)
            {
                result = false;
                status = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Communication, false);
                logger?.Log(new CommServerLogEntry(operationType, "FF_H1FdiCommServer::ValidateTransferResponse(): Invalid response format, incorrect number of output parameters", "FDI Method", TraceEventType.Error));
                return result;
            }

            Variant value = outputParams[0];
            if (value.Value != null && !(value.Value is byte[]))
            {
                result = false;
                status = new Status(GenericCommunicationErrorCode.InvalidResponseData, StatusType.Communication, false);

                logger?.Log(new CommServerLogEntry(operationType, "FF_H1FdiCommServer::ValidateTransferResponse(): response data from transfer is not a byte array type", "FDI Method", TraceEventType.Error));
            }

            value = outputParams[1];

            if (value.Value == null)
            {
                result = false;
                status = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.Communication, false);

                logger?.Log(new CommServerLogEntry(operationType, "FF_H1FdiCommServer::ValidateTransferResponse(): service error value from transfer call is null", "FDI Method", TraceEventType.Error));

                return result;
            }

            // A non-int value is accepted when its text parses, for example a uint 5 or the string
            // "5"; TransferCompleted then converts it with Convert.ToInt32.
            if (!(value.Value is int) && !int.TryParse(value.Value.ToString(), out int serviceError))
            {
                result = false;
                status = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.Communication, false);

                logger?.Log(new CommServerLogEntry(operationType, "FF_H1FdiCommServer::ValidateTransferResponse(): service error value from transfer call is not of type null", "FDI Method", TraceEventType.Error));
            }

            return result;
        }

        /// <summary>
        /// Clears the connected devices and the cached node references. Also called by Dispose.
        /// </summary>
        public void Shutdown()
        {
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Shutdown(): (+)", "FDI Method", TraceEventType.Information));

            // After this clear, the next BeginTransfer for any device connects again.
            lock (_syncObjForConnect)
            {
                if (connectOperationDeviceID != null && connectOperationDeviceID.Count > 0)
                {
                    connectOperationDeviceID.Clear();
                }
            }
            // Each lock is released before the next is taken, so Shutdown never holds both at
            // once. The emptied reference list makes every later method lookup fail, so Connect,
            // Disconnect and BeginTransfer report the method as not found after Shutdown.
            lock (_syncObjForRefDescList)
            {
                if (ff_H1ServerNodeRefDescList != null && ff_H1ServerNodeRefDescList.Count > 0)
                {
                    ff_H1ServerNodeRefDescList.Clear();
                }
            }
            logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Shutdown(): (-)", "FDI Method", TraceEventType.Information));
        }

        /// <summary>
        /// Runs the disposing path and then suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Code to handle the <c>Dispose</c> pattern.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(Boolean disposing)
        {
            // Only the disposing path does work: it calls Shutdown, logs any exception and does
            // not rethrow it, so Dispose itself does not throw.
            if (disposing)
            {
                try
                {
                    this.Shutdown();
                }
                catch (Exception ex)
                {
                    logger?.Log(new CommServerLogEntry("FF_H1FdiCommServer::Dispose: ERROR - " + ex.Message, "FDI Method", TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
                }
            }
        }
    }
}

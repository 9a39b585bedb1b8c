/*
 * Turns a Profibus scan result into a device hierarchy and carries device requests to an OPC UA
 * server as calls of its "Connect", "Disconnect" and "Transfer" methods, each found by display
 * name in a cached reference description list. GetDeviceHierarchyItems and BeginTransfer share one
 * rule: before a device is used, its host path string must have had a successful Connect, and that
 * host path is recorded in connectedDeviceNames under connectedDeviceNamesLock. BeginTransfer only
 * issues the asynchronous Transfer call, and TransferCompleted then checks the three output values
 * and completes the pending request. When the server reports no existing communication relation,
 * TransferCompleted forgets every recorded connection and runs BeginTransfer again, so the next
 * send reconnects. Shutdown empties both the connection record and the reference list, after which
 * no server method can be found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Opc.Ua;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profibus
{
	/// <summary>
	/// This class implements the profibus FDI comm server.
	/// </summary>
	public class ProfibusFdiCommServer : IProtocolHandler, IDisposable
	{
		#region Fields
		/// <summary>
		/// The lock protecting the node reference description list
		/// </summary>
		private readonly object nodeRefDescListLock = new object();

		/// <summary>
		/// set of connected device names
		/// </summary>
		private readonly List<string> connectedDeviceNames = new List<string>();

		/// <summary>
		/// ILogger Instance
		/// </summary>
		private readonly ILogger Logger = null;

		/// <summary>
		/// reference descriptions of the server nodes
		/// </summary>
		private readonly List<ReferenceDescription> profibusServerNodeRefDescList;

		/// <summary>
		/// opcua client wrapper object
		/// </summary>
		private readonly IOpcuaClientWrapper opcUaClientWrapper;

		/// <summary>
		/// The lock protecting the connected device names
		/// </summary>
		private readonly object connectedDeviceNamesLock = new object();

		/// <summary>
		/// max times of re-send
		/// </summary>
		private const int MAXRESENDTIMES = 3;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="logger">Reference to the logger</param>
		/// <param name="profibusServerNodeRefDescList">List of tags for the Server</param>
		/// <param name="opcuaClientWrapper">opcua client wrapper object to call server interfaces</param>
		public ProfibusFdiCommServer(
			ILogger logger,
			List<ReferenceDescription> profibusServerNodeRefDescList,
			IOpcuaClientWrapper opcuaClientWrapper)
		{
			// A null logger is allowed, because every log call in the class goes through the
			// null-conditional operator.
			this.Logger = logger;
			// The list is kept by reference, not copied, so Shutdown's Clear also empties the
			// caller's list. Lookups depend on its order, because a method's "MethodSet" parent
			// must come before the method itself.
			this.profibusServerNodeRefDescList = profibusServerNodeRefDescList;
			// May be null. Connect, Disconnect and GetDeviceRevision then return without calling
			// the server, and BeginTransfer throws InvalidParameter.
			this.opcUaClientWrapper = opcuaClientWrapper;
		}
		#endregion

		#region Methods

		/// <summary>
		/// This method returns available profibus devices.
		/// </summary>
		/// <param name="xmlElement">xml element</param>
		/// <param name="channel">channel</param>
		/// <returns>hierarchy item</returns>
		public HierarchyItem GetDeviceHierarchyItems(XmlElement xmlElement, string channel)
		{
			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceHierarchyItems(): (+)", "FDI Method", TraceEventType.Information));

			// The result is null only when xmlElement is null. Otherwise the item is created
			// before anything in the loop can throw, so the count log at the end always has an
			// item to read.
			HierarchyItem deviceHierarchyItem = null;

			try
			{
				// A null element gives null, not an empty item, so callers must handle both null
				// and an item with zero children.
				if (xmlElement == null)
				{
					return null;
				}

				deviceHierarchyItem = new HierarchyItem
				{
					HostPath = channel,
				};

				// GetElementsByTagName searches all descendants, not only direct children, so
				// nested ConnectionPoint elements also become devices, in document order.
				foreach (XmlNode node in xmlElement.GetElementsByTagName("ConnectionPoint"))
				{
					// Attributes is null only for nodes that are not elements. Such a node adds no
					// child.
					if (node.Attributes == null)
					{
						continue;
					}

					var devInfo = new ProfibusPaDeviceInformation();
					// A missing Address attribute gives address 0. A value that byte.Parse
					// rejects, such as "300" or "0x05", throws. The outer catch then ends the
					// whole scan and returns the children added so far.
					devInfo.Address = byte.Parse(node.Attributes["Address"] != null ? node.Attributes["Address"].Value : "0");

					// The indexer returns the first child element with this name, or null when
					// there is none.
					XmlElement ident = node["Identification"];
					if (ident != null)
					{
						// Missing attributes become empty strings, so StartsWith and TryParse
						// below need no null checks. An empty decimal string fails TryParse and
						// gives 0.
						string ident_number = ident.Attributes["Ident_Number"] != null
							? ident.Attributes["Ident_Number"].Value
							: string.Empty;
						string MANUFACTURER_ID = ident.Attributes["MANUFACTURER_ID"] != null
							? ident.Attributes["MANUFACTURER_ID"].Value
							: string.Empty;

						// Only the lowercase "0x" prefix selects hex parsing, so "0x00A5" gives
						// 165. "0X00A5" goes to the decimal branch, fails there, and gives 0 with
						// no error log.
						if (ident_number.StartsWith("0x"))
						{
							// process as a hexadecimal string
							if (uint.TryParse(ident_number.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint result))
							{
								devInfo.DeviceTypeCode = result;
							}
							else
							{
								// Only a failed hex parse, such as "0xZZ", is logged. A failed
								// decimal parse sets 0 silently.
								devInfo.DeviceTypeCode = 0U;
								this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + ident_number + " can't be parsed so that devInfo.DeviceTypeCode is 0", "FDI Method", TraceEventType.Error));
							}
						}
						else
						{
							// process as a decimal string
							devInfo.DeviceTypeCode = uint.TryParse(ident_number, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint result)
								? result
								: 0U;
						}

						// The manufacturer code follows the same rules: lowercase "0x" means hex
						// and is logged on failure, otherwise decimal, which falls back to 0
						// silently.
						if (MANUFACTURER_ID.StartsWith("0x"))
						{
							if (uint.TryParse(MANUFACTURER_ID.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint result))
							{
								devInfo.ManufacturerCode = result;
							}
							else
							{
								devInfo.ManufacturerCode = 0U;
								this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + MANUFACTURER_ID + " can't be parsed so that devInfo.ManufacturerCode is 0", "FDI Method", TraceEventType.Error));
							}
						}
						else
						{
							devInfo.ManufacturerCode = uint.TryParse(MANUFACTURER_ID, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint result)
								? result
								: 0U;
						}

						//comm dtm use uInt16 to customize the identifier of dtm
						devInfo.IdentNumber = Convert.ToUInt16(devInfo.DeviceTypeCode);
						// Convert.ToUInt16 throws OverflowException for codes above 65535, for
						// example "0x12345", which is 74565. That exception reaches the outer
						// catch and stops the scan at this device.
						devInfo.ManufacturerId = Convert.ToUInt16(devInfo.ManufacturerCode);

						// Serial number and revision are only set when present. If either stays
						// empty, the device is contacted below.
						if (ident.Attributes["SERIAL_NUMBER"] != null)
						{
							devInfo.SerialNumber = ident.Attributes["SERIAL_NUMBER"].Value;
						}

						if (ident.Attributes["SOFTWARE_REVISION"] != null)
						{
							devInfo.DeviceRevision = ident.Attributes["SOFTWARE_REVISION"].Value;
						}
					}
					else
					{
						// Without an Identification element, both codes are 0, so the child name
						// becomes "0_0_" followed by the address. IdentNumber and ManufacturerId
						// keep whatever value the new object had.
						devInfo.ManufacturerCode = 0U;
						devInfo.DeviceTypeCode = 0U;
					}

					// The name joins manufacturer, device type and address. For example,
					// manufacturer 42, type 1234 and address 5 give "42_1234_5".
					var deviceHierarchyItemChild = new IdentifiedDeviceHierarchyItem
					{
						HostPath = devInfo.Address.ToString(),
						Name = devInfo.ManufacturerCode + "_" + devInfo.DeviceTypeCode + "_" + devInfo.Address,
						DeviceInformation = devInfo,
					};

					// The host path grows in two steps to "address, manufacturer, channel", for
					// example "5, 42, CH1". GetDeviceRevision and BeginTransfer split this string
					// on commas and read the device address from the first part.
					deviceHierarchyItemChild.HostPath = deviceHierarchyItemChild.HostPath + ", " + devInfo.ManufacturerCode;
					deviceHierarchyItemChild.HostPath = deviceHierarchyItemChild.HostPath + ", " + channel;

					// The child is added before the revision lookup, so a failed lookup still
					// leaves the device in the result.
					deviceHierarchyItem.AddItem(deviceHierarchyItemChild);

					// The device is contacted only when the serial number or the revision is
					// missing.
					if (string.IsNullOrEmpty(devInfo.DeviceRevision) || string.IsNullOrEmpty(devInfo.SerialNumber))
					{
						try
						{
							// Locals carry the values through the ref parameters. They are written
							// back only when GetDeviceRevision returns without throwing.
							string serNumber = devInfo.SerialNumber;
							string hwRev = devInfo.DeviceRevision;
							this.GetDeviceRevision(
								deviceHierarchyItemChild.HostPath,
								ref serNumber,
								ref hwRev);
							devInfo.SerialNumber = serNumber;
							devInfo.DeviceRevision = hwRev;
						}
						catch (StatusException stExp)
						{
							// Both catches log against the device's host path and let the loop go
							// on, so a failure for one device does not stop the scan of later
							// ConnectionPoint elements.
							var stexpLog = new CommServerLogEntry(
								deviceHierarchyItemChild.HostPath,
								"ProfibusFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + stExp.Message,
								"FDI Method",
								TraceEventType.Error);
							stexpLog.ExtendedProperties.Add("StatusException", stExp);
							this.Logger?.Log(stexpLog);
						}
						catch (Exception e)
						{
							var eLog = new CommServerLogEntry(
								deviceHierarchyItemChild.HostPath,
								"ProfibusFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + e.Message,
								"FDI Method",
								TraceEventType.Error);
							eLog.ExtendedProperties.Add("Exception", e);
							this.Logger?.Log(eLog);
						}
					}

					// The summary is written after the lookup, so it shows the final serial number
					// and revision.
					StringBuilder deviceLog = new StringBuilder();
					deviceLog.Append("FDI method Scan() found a device under channel " + channel);
					deviceLog.AppendLine(string.Empty);
					deviceLog.AppendLine(string.Format("    manufacturer: {0}", devInfo.ManufacturerCode));
					deviceLog.AppendLine(string.Format("    device type: {0}", devInfo.DeviceTypeCode));
					deviceLog.AppendLine(string.Format("    Address: {0}", devInfo.Address));
					deviceLog.AppendLine("    Serial Number: " + devInfo.SerialNumber);
					deviceLog.AppendLine("    Device Revision: " + devInfo.DeviceRevision);
					deviceLog.AppendLine("    Host Path: " + deviceHierarchyItemChild.HostPath);
					this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceHierarchyItems(): " + deviceLog, "FDI Method", TraceEventType.Information));
				}
			}
			catch (Exception ex)
			{
				// Any exception in the loop ends the scan. Items added before it stay in the
				// returned hierarchy.
				var exLog = new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceHierarchyItems(): ERROR in device information parsing", "FDI Method", TraceEventType.Error);
				exLog.ExtendedProperties.Add("Exception", ex);
				this.Logger?.Log(exLog);
			}

			// Count() is the LINQ extension, and it counts only the direct children added in the
			// loop.
			this.Logger?.Log(new CommServerLogEntry($"ProfibusFdiCommServer::GetDeviceHierarchyItems(): (-) FDI method Scan() found number of devices: {deviceHierarchyItem.Children.Count()}", "FDI Method", TraceEventType.Information));
			 return deviceHierarchyItem;
		}

		/// <summary>
		/// connect method perform a connect operation with the protocols
		/// attempt to connect with a device, so that the connecting node is allocated with a resource to perform data exchange.
		/// This method can include buses wherein a device can only connect with one node at a time.
		/// </summary>
		/// <param name="commRelId">id to identify this communication relation</param>
		/// <param name="addr">indicate the datalink address of a device (Profibus case)</param>
		/// <param name="fvlComm">channel of the device</param>
		/// <returns>the status object</returns>
		private Status Connect(byte[] commRelId, byte addr, ushort fvlComm)
		{
			Status status;

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): (+)", "FDI Method", TraceEventType.Information));

			// The preset is CallFailed, fatal and unsuccessful. Every path that does not reach a
			// parsed service error returns this status.
			status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.FATAL, false);

			// Callers pass the UTF-8 bytes of a host path, so an empty host path is rejected here
			// without any server call.
			if (commRelId.Length == 0 || this.opcUaClientWrapper == null)
			{
				this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return status;
			}

			try
			{
				// The lookup gives the Connect method node and its nearest preceding "MethodSet"
				// object. See FindMethodNParentFromRefDescList.
				if (this.FindMethodNParentFromRefDescList("Connect", out NodeId connMethodId, out NodeId connParentObjId))
				{
					// Both ids must be set. A false lookup and a Null id log the same message and
					// return the preset status.
					if (connMethodId != NodeId.Null && connParentObjId != NodeId.Null)
					{
						// connection to device
						var input = new VariantCollection
						{
							commRelId,
							addr,
							fvlComm,
						};

						// The input arguments are positional: relation id, then device address,
						// then the ushort channel value.
						CallMethodResultCollection connectOutput = null;
						// This is a synchronous call. The returned StatusCode and the per-call
						// results are checked separately below.
						StatusCode connectStatus = this.opcUaClientWrapper.Call(connParentObjId, connMethodId, input, out connectOutput);

						// The call must return exactly one result; any other count leaves the
						// preset CallFailed status.
						if (connectOutput != null && connectOutput.Count == 1)
						{
							if (StatusCode.IsGood(connectStatus))
							{
								// The first output argument is the service error. A value of 0
								// means connected. Any other value, such as 3, is cast to
								// ConnectServiceErrorCode and returned as an unsuccessful fatal
								// status with that code.
								var serviceErrVariant = new Variant(connectOutput[0].OutputArguments[0]);
								if (serviceErrVariant.Value != null)
								{
									// parse service error first
									if (int.TryParse(serviceErrVariant.Value.ToString(), out int serviceErr))
									{
										status = new Status((ConnectServiceErrorCode)serviceErr, StatusType.FATAL, serviceErr == 0);
										if (serviceErr == 0)
										{
											this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): connected to device", "FDI Method", TraceEventType.Information));
										}
										else
										{
											this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - failed connect call with Service Error " + serviceErr, "FDI Method", TraceEventType.Error));
										}
									}
									else
									{
										// An output that is not an integer leaves the preset
										// CallFailed status.
										this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - unable to parse ServiceError from connect call", "FDI Method", TraceEventType.Error));
									}
								}
								else
								{
									this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - invalid ServiceError returned from connect call", "FDI Method", TraceEventType.Error));
								}
							}
							else
							{
								this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - Unsuccessful result from connect call", "FDI Method", TraceEventType.Error));
							}
						}
						else
						{
							this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - invalid results from connect call", "FDI Method", TraceEventType.Error));
						}
					}
					else
					{
						this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - Unable to find the Connect method", "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): ERROR - Unable to find the Connect method", "FDI Method", TraceEventType.Error));
				}
			}
			catch (Exception e)
			{
				var eLog = new CommServerLogEntry("ProfibusFdiCommServer::Connect: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
				eLog.ExtendedProperties.Add("Exception", e);
				this.Logger?.Log(eLog);

				// Any exception becomes a thrown StatusException with CallFailed, so callers never
				// receive a returned status for an exception.
				status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.FATAL, false);

				throw new StatusException(status, e.Message, e.InnerException);
			}

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Connect(): (-)", "FDI Method", TraceEventType.Information));
			return status;
		}

		/// <summary>
		/// Disconnect method is a request to terminate a connection with a device.
		/// </summary>
		/// <param name="commRelId">id to identify this communication relation</param>
		/// <returns>status</returns>
		/// <example>
		/// Disconnect is the command which allows a node on a fieldbus to release its communication source towards a device.It can be regarded as the opposite command to Connect.
		/// </example>
		public Status Disconnect(byte[] commRelId)
		{
			Status status;

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Disconnect(): (+)", "FDI Method", TraceEventType.Information));

			// The preset InvalidCommRelId is returned for a null or empty id, for a missing
			// wrapper, and when the result cannot be parsed.
			status = new Status(DisconnectServiceErrorCode.InvalidCommRelId, StatusType.FATAL, false);

			if (commRelId == null || commRelId.Length == 0 || this.opcUaClientWrapper == null)
			{
				this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Disconnect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return status;
			}

			try
			{
				// The single input is the same relation id bytes that Connect received, which is
				// the UTF-8 host path.
				var input = new VariantCollection
				{
					commRelId,
				};
				if (this.FindMethodNParentFromRefDescList("Disconnect", out NodeId disconnMethodId, out NodeId disconParentObjId))
				{
					if (disconnMethodId != NodeId.Null && disconParentObjId != NodeId.Null)
					{
						CallMethodResultCollection disconnectOutput = null;
						StatusCode disconnectStatus = this.opcUaClientWrapper.Call(disconParentObjId, disconnMethodId, input, out disconnectOutput);

						// Success follows the Call's StatusCode, while the code in the returned
						// Status is the parsed service error. Any result count other than one
						// keeps InvalidCommRelId. connectedDeviceNames is not changed here, so a
						// later BeginTransfer for the same path will not call Connect again.
						if (disconnectOutput != null && disconnectOutput.Count == 1)
						{
							var serviceErrVariant = new Variant(disconnectOutput[0]);
							if (serviceErrVariant.Value != null && int.TryParse(serviceErrVariant.Value.ToString(), out int serviceErr))
							{
								status = new Status(serviceErr, StatusType.FATAL, StatusCode.IsGood(disconnectStatus));
							}
						}
					}
					else
					{
						this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Disconnect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
						// A failed method lookup gives NoExistingComm, which is also what the
						// exception path reports.
						status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.FATAL, false);
					}
				}
				else
				{
					this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Disconnect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
					status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.FATAL, false);
				}
			}
			catch (Exception e)
			{
				var eLog = new CommServerLogEntry("ProfibusFdiCommServer::Disconnect: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
				eLog.ExtendedProperties.Add("Exception", e);
				this.Logger?.Log(eLog);

				// Exceptions are logged and then thrown as StatusException with NoExistingComm.
				status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.FATAL, false);
				throw new StatusException(status, e.Message, e.InnerException);
			}

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Disconnect(): (-)", "FDI Method", TraceEventType.Information));
			return status;
		}

		/// <summary>
		/// Transfer method indicates the request of data transmission to device.The call might be completed with a
		/// response telegram.
		/// </summary>
		/// <param name="hostPath">channel and device address</param>
		/// <param name="requestBase">the request object sent by communication handler</param>
		/// <param name="callIdentifier">identify the request call</param>
		/// <returns>task</returns>
		public async Task BeginTransfer(string hostPath, RequestBase requestBase, object callIdentifier)
		{
			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (+)", "FDI Method", TraceEventType.Information));

			// Without a wrapper, nothing is attempted and InvalidParameter is thrown.
			if (this.opcUaClientWrapper != null)
			{
				// Only ProfibusPaRequestData is accepted. Any other request type throws
				// InvalidParameter further down.
				if (requestBase is ProfibusPaRequestData data)
				{
					// The UTF-8 bytes of the host path act as the communication relation id for
					// both Connect and Transfer, so the same path string ties the two calls
					// together.
					byte[] hostPathBytes = new UTF8Encoding().GetBytes(hostPath);

					try
					{
						// separate the host path so that the correct device is found to call the transfer method
						string[] devicePath = hostPath.Split(',');
						// The path must split into exactly four parts. Part 0 must parse as the
						// byte address and part 1, trimmed, as the ushort for Connect. A parse
						// failure throws FormatException, which the second catch below wraps.
						if (devicePath.Length != 4)
						{
							this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character" + hostPath, "FDI Method", TraceEventType.Error));
							throw new StatusException(
								new Status(CommunicationManagerStatus.InvalidParameter, StatusType.FATAL, false),
								"If device name or/and channel name contain ',' character, please remove the ',' character");
						}

						lock (this.connectedDeviceNamesLock)
						{
							// The host path is the key for an open connection. Connect is only
							// called when this exact path has not been connected already, and the
							// check and the Add happen under connectedDeviceNamesLock, so two callers cannot both
							// connect the same path.
							if (this.connectedDeviceNames.Count == 0
								|| this.connectedDeviceNames.Contains(hostPath) == false)
							{
								// Connect is a synchronous server call made while the lock is
								// held. Other transfers, revision lookups and TransferCompleted's
								// reset wait until it returns.
								byte deviceAddr = byte.Parse(devicePath[0]);

								// Precondition for calling transfer method: connect must be performed first
								if (this.Connect(hostPathBytes, deviceAddr, Convert.ToUInt16(devicePath[1].Trim())).IsSuccessful)
								{
									// keep record of services where connect operation are successfully performed
									this.connectedDeviceNames.Add(hostPath);
								}
								else
								{
									// A failed connect throws WrongModeForRequest. The catch below
									// wraps it as TransferCallNotPerformed, with this status as
									// its inner status.
									string emsg = string.Format("Device [{0}] can't be connected.", deviceAddr);
									throw new StatusException(
										new Status(TransferServiceErrorCode.WrongModeForRequest, StatusType.FATAL, false),
										emsg,
										null);
								}
							}
						}
					}
					catch (StatusException exStatusEx)
					{
						var emLog = new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer: (-) ERROR - " + exStatusEx.Message, "FDI Method", TraceEventType.Error);
						emLog.ExtendedProperties.Add("StatusException", exStatusEx);
						this.Logger?.Log(emLog);

						// The original status is kept in the nested status list, and the original
						// exception is kept as the inner exception.
						throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.ERROR, new List<Status> { exStatusEx.Status }, false), exStatusEx.Message, exStatusEx);
					}
					catch (Exception ex)
					{
						var EmErrorLog = new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
						EmErrorLog.ExtendedProperties.Add("Exception", ex);
						this.Logger?.Log(EmErrorLog);

						// Any other exception, such as a parse or overflow error, becomes
						// TransferCallNotPerformed with no nested status.
						throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.ERROR, false), ex.Message, ex);
					}

					try
					{
						// This second try covers only the lookup and the call. Its failures are
						// reported as FailedTransferCall, not TransferCallNotPerformed.
						if (this.FindMethodNParentFromRefDescList("Transfer", out NodeId transferMethodId, out NodeId transferParentObjId))
						{
							if (transferMethodId != NodeId.Null && transferParentObjId != NodeId.Null)
							{
								string operation = data.Operation;
								byte slot = data.Slot;
								byte commandIndex = data.CommandIndex;
								// The request bytes are copied, so later changes to the request
								// object do not alter what was sent. A null RequestData throws and
								// is wrapped as a fatal FailedTransferCall.
								byte[] requestBytes = new byte[data.RequestData.Length];
								data.RequestData.CopyTo(requestBytes, 0);

								// The positional inputs are relation id, operation, slot, command
								// index and data.
								var inputParameters = new VariantCollection
								{
									hostPathBytes,
									operation,
									slot,
									commandIndex,
									requestBytes,
								};
								// Task.Run moves the wrapper call off the caller's thread.
								// BeginTransfer returns no response data; the response is
								// evaluated in TransferCompleted.
								await Task.Run(() => this.opcUaClientWrapper.CallAsync(transferParentObjId, transferMethodId, inputParameters, callIdentifier)).ConfigureAwait(false);
								this.Logger?.Log(new CommServerLogEntry(hostPath, string.Format("ProfibusFdiCommServer::BeginTransfer(): The request is index: {0}, Slot: {1}, Operation: {2}, RequestData: {3}.", commandIndex, slot, operation, BitConverter.ToString(requestBytes)), "FDI Method", TraceEventType.Information));
							}
							else
							{
								this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (-) ERROR - Transfer method not found", "FDI Method", TraceEventType.Error));
								// A missing method gives TransferMethodNotFound. The catch below
								// nests it inside FailedTransferCall.
								throw new StatusException(new Status(GenericCommunicationErrorCode.TransferMethodNotFound, StatusType.ERROR, false), "unable to find the transfer method");
							}
						}
						else
						{
							this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (-) ERROR - Transfer method not found", "FDI Method", TraceEventType.Error));
							throw new StatusException(new Status(GenericCommunicationErrorCode.TransferMethodNotFound, StatusType.ERROR, false), "unable to find the transfer method");
						}
					}
					catch (StatusException exStatusEx)
					{
						var emLog = new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer: (-) ERROR - " + exStatusEx.Message, "FDI Method", TraceEventType.Error);
						emLog.ExtendedProperties.Add("StatusException", exStatusEx);
						this.Logger?.Log(emLog);

						throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.ERROR, new List<Status> { exStatusEx.Status }, false), "Status Exception while trying to perform transfer");
					}
					catch (Exception ex)
					{
						var EmErrorLog = new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
						EmErrorLog.ExtendedProperties.Add("Exception", ex);
						this.Logger?.Log(EmErrorLog);

						throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.FATAL, false), ex.Message, ex.InnerException);
					}
				}
				else
				{
					this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::BeginTransfer(): (-) ERROR - invalid input requestBase", "FDI Method", TraceEventType.Error));
					throw new StatusException(new Status(CommunicationManagerStatus.InvalidParameter, StatusType.ERROR, false), "invalid input requestBase");
				}
			}
			else
			{
				this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (-) ERROR - Comm Server is not created", "FDI Method", TraceEventType.Error));

				throw new StatusException(new Status(CommunicationManagerStatus.InvalidParameter, StatusType.ERROR, false), "Comm Server is not created");
			}

			// This is reached only after the Transfer call has been issued. Every other path ends
			// in a thrown StatusException.
			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::BeginTransfer(): (-)", "FDI Method", TraceEventType.Information));
		}


		/// <summary>
		/// called by communication handler to check if transfer response has come back
		/// </summary>
		/// <param name="transferSpec">transfer specifier</param>
		/// <param name="args">method completion event arguments</param>
		/// <returns>true / false</returns>
		public bool TransferCompleted(TransferSpecifier transferSpec, MethodCompletionEventArgs args)
		{
			// The cast and the device lookup run before the try. If either fails, the exception
			// leaves the method without completing the request.
			var sendHsiRequest = (HsiRequestBase<SendRequestSpecifier, SendRequestResult>)transferSpec.SendHsiRequest;
			string device = sendHsiRequest.Specifier.Device.ToString();
			this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): (+)", "FDI Method", TraceEventType.Information));
			// true means the request was completed here. It becomes false only when a re-send is
			// started and the request stays open.
			bool ret = true;
			try
			{
				VariantCollection output = args.OutputParameters;
				var request = sendHsiRequest.Specifier.RequestData as ProfibusPaRequestData;
				// This preset is what the request is completed with when the request data is not
				// ProfibusPaRequestData, because the && then skips validation.
				Status outputStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.ERROR, false);
				// ValidateTransferResponse uses its first argument only to label its log entries.
				if (request != null && this.ValidateTransferResponse(request.Operation, output, out outputStatus))
				{
					// After validation, output holds the response data at index 0, the response
					// code at index 1 and the service error at index 2.
					var serviceErrorCode = Convert.ToInt32(output[2].Value);
					var transferServiceErrorCode = (TransferServiceErrorCode)serviceErrorCode;

					if (transferServiceErrorCode == TransferServiceErrorCode.InvalidReceiveDataContent)
					{
						// This service error completes the request at once, the same way as any
						// other nonzero code below.
						sendHsiRequest.SetAsCompleted(new Status(serviceErrorCode, StatusType.ERROR, false), null);
						this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): Service error received for transfer call: " + serviceErrorCode, "FDI Method", TraceEventType.Error));
					}
					else if (transferServiceErrorCode == TransferServiceErrorCode.NoExistingComRelation)
					{
						// The re-sends are counted per request (on its transfer specifier). The
						// count is reset after a transfer that succeeds with service error 0.
						if (transferSpec.TransferCallRetryCount >= MAXRESENDTIMES)
						{
							// If the counter starts at 0, three re-sends happen, and the fourth
							// such error completes the request with the service error.
							sendHsiRequest.SetAsCompleted(new Status(serviceErrorCode, StatusType.ERROR, false), null);
						}
						else
						{
							// The whole set is cleared, not just this path, so every device
							// reconnects on its next BeginTransfer.
							lock (this.connectedDeviceNamesLock)
							{
								if (this.connectedDeviceNames != null)
								{
									if (this.connectedDeviceNames.Count > 0)
									{
										this.connectedDeviceNames.Clear();
									}
								}
							}

							// send the request again, the connection is established anew
							Task.Run(() => this.BeginTransfer(transferSpec.HostPath, sendHsiRequest.Specifier.RequestData, args.Identifier)).ContinueWith(t =>
							{
								// The continuation runs only if the re-send faults. It completes
								// the request with the thrown StatusException's Status, otherwise
								// with FailedTransferCall.
								var retryException = t.Exception?.GetBaseException() as StatusException;
								sendHsiRequest.SetAsCompleted(retryException != null ? retryException.Status : new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.ERROR, false), null);
							}, TaskContinuationOptions.OnlyOnFaulted);
							// The counter is raised right after the re-send is scheduled, not
							// after it finishes.
							transferSpec.TransferCallRetryCount++;
							ret = false;
						}

						this.Logger?.Log(new CommServerLogEntry(device, string.Format("ProfibusFdiCommServer::TransferCompleted(): Service error received for transfer call: {0} in times of {1}.", serviceErrorCode, transferSpec.TransferCallRetryCount), "FDI Method", TraceEventType.Warning));
					}
					else if (serviceErrorCode == 0)
					{
						// service error is NO ERROR, parse the response data
						byte[] responseData = output[0].Value as byte[];
						// A null response code gives 0. A nonzero code is only logged as a warning
						// and does not fail the request.
						ulong responseOptionCode = ConvertByteArryToUint((byte[])output[1].Value);

						if (responseOptionCode != 0)
						{
							this.Logger?.Log(new CommServerLogEntry(device, string.Format("ProfibusFdiCommServer::TransferCompleted(): WARN - Response code is {0}", responseOptionCode), "FDI Method", TraceEventType.Warning));
						}

						var response = new ProfibusPaResponseData(serviceErrorCode, (uint)responseOptionCode, null);

						// Null or empty response data becomes an empty array, so ResponseData is
						// never null on success.
						if (responseData != null && responseData.Length > 0)
						{
							response.ResponseData = new byte[responseData.Length];
							responseData.CopyTo(response.ResponseData, 0);
						}
						else
						{
							response.ResponseData = new byte[0];
						}

						var sendHsiResult = new SendRequestResult(
							sendHsiRequest.Specifier.Device,
							CommunicationManagerStatus.OK,
							response);
						sendHsiRequest.SetAsCompleted(sendHsiResult);

						// The counter is reset only on this successful path.
						transferSpec.TransferCallRetryCount = 0;

						this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted() succeeds: the response data received: " + BitConverter.ToString(response.ResponseData), "FDI Method", TraceEventType.Information));
					}
					else
					{
						// Any other nonzero service error completes the request with that code and
						// is not retried.
						sendHsiRequest.SetAsCompleted(new Status(serviceErrorCode, StatusType.ERROR, false), null);
						this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): Service error received for transfer call: " + serviceErrorCode, "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					sendHsiRequest.SetAsCompleted(outputStatus, null);
					this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): invalid response message received. Maybe wrong Protocol", "FDI Method", TraceEventType.Error));
				}
			}
			catch (StatusException exStatusEx)
			{
				var emLog = new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): (-) ERROR - exception " + exStatusEx.Message, "FDI Method", TraceEventType.Error);
				emLog.ExtendedProperties.Add("StatusException", exStatusEx);
				this.Logger?.Log(emLog);
				// The request is completed with the exception's status before the rethrow, so the
				// caller sees the exception and the request does not stay pending.
				sendHsiRequest.SetAsCompleted(exStatusEx.Status, null);
				throw;
			}
			catch (Exception ex)
			{
				var exLog = new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): (-) ERROR - exception " + ex.Message, "FDI Method", TraceEventType.Error);
				exLog.ExtendedProperties.Add("Exception", ex);
				this.Logger?.Log(exLog);
				// Other exceptions complete the request with FailedTransferCall before being
				// rethrown.
				sendHsiRequest.SetAsCompleted(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.ERROR, false), null);
				throw;
			}

			this.Logger?.Log(new CommServerLogEntry(device, "ProfibusFdiCommServer::TransferCompleted(): (-)", "FDI Method", TraceEventType.Information));
			return ret;
		}

		/// <summary>
		/// convert byte array to ulong
		/// </summary>
		/// <param name="input">input value to convert</param>
		/// <returns>converted value</returns>
		/// <exception cref="Exception">Exception</exception>
		private static ulong ConvertByteArryToUint(byte[] input)
		{
			// On little-endian hosts the bytes are reversed, so they are read as big-endian.
			// Array.Reverse changes the caller's array in place.
			ulong result = 0;
			if (input == null)
			{
				return 0;
			}

			if (BitConverter.IsLittleEndian)
			{
				// to convert to hexal should reverse order.
				Array.Reverse(input);
			}

			int Len = input.Length;
			// For example, {0x00, 0x05} reverses to {0x05, 0x00}, and ToInt16 gives 5. {0x00,
			// 0x00, 0x01, 0x00} gives 256.
			switch (Len)
			{
				case 0:
					throw new Exception("input in Function ConvertByteArryToUint() is invalid value {input}");
				case 2:
					result = (uint)BitConverter.ToInt16(input, 0);
					break;
				case 4:
					result = (uint)BitConverter.ToInt32(input, 0);
					break;
				case 8:
					result = (uint)BitConverter.ToInt64(input, 0);
					break;
				default:
					// Lengths other than 0, 2, 4 and 8 give only the first byte after the
					// reversal. For example, {1, 2, 3} gives 3 on a little-endian host.
					result = input[0];
					break;
			}

			return result;
		}

		/// <summary>
		/// Connect to the device so that its revision information can be read
		/// </summary>
		/// <param name="hostPath">channel and device address</param>
		/// <param name="serialNumber">device serial number</param>
		/// <param name="hardwareRevision">device revision</param>
		///<exception cref="Exception">Exception</exception>
		private void GetDeviceRevision(string hostPath, ref string serialNumber, ref string hardwareRevision)
		{
			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision(): (+)", "FDI Method", TraceEventType.Information));

			// An empty path or a missing wrapper returns quietly, without connecting and without
			// throwing.
			if (hostPath.Length == 0 || this.opcUaClientWrapper == null)
			{
				this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return;
			}

			// If both values are already known, nothing is done. The scan calls this method only
			// when one of them is missing.
			if (!string.IsNullOrEmpty(serialNumber) && !string.IsNullOrEmpty(hardwareRevision))
			{
				this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision(): (-) do nothing", "FDI Method", TraceEventType.Information));
				return;
			}

			// Like BeginTransfer, this uses the UTF-8 host path as the relation id, so a path
			// connected here counts as connected for later transfers.
			var bytePath = new System.Text.UTF8Encoding().GetBytes(hostPath);

			try
			{
				string[] devicePath = hostPath.Split(',');
				// The same four-part rule as BeginTransfer applies, but a violation throws a plain
				// Exception.
				if (devicePath.Length != 4)
				{
					this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character" + hostPath, "FDI Method", TraceEventType.Error));
					throw new Exception("If device name or/and channel name contain ',' character, please remove the ',' character", null);
				}

				// This is the same check-then-Add as in BeginTransfer, under the same lock, so a
				// path is connected once across both callers.
				lock (this.connectedDeviceNamesLock)
				{
					if (this.connectedDeviceNames.Count == 0
						|| this.connectedDeviceNames.Contains(hostPath) == false)
					{
						byte deviceAddr = byte.Parse(devicePath[0]);
						if (this.Connect(bytePath, deviceAddr, Convert.ToUInt16(devicePath[1].Trim())).IsSuccessful)
						{
							this.connectedDeviceNames.Add(hostPath);
						}
						else
						{
							throw new Exception(string.Format("Device [{0}] can't be connected.", deviceAddr), null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				var exLog = new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				exLog?.ExtendedProperties.Add("Exception", ex);
				this.Logger?.Log(exLog);
				// The exception is rethrown after logging, so GetDeviceHierarchyItems can log it
				// against the device and go on with the next one.
				throw;
			}

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::GetDeviceRevision(): (-)", "FDI Method", TraceEventType.Information));
		}

		/// <summary>
		/// This method find the the match method and parent object id by given method name
		/// </summary>
		/// <param name="methodName">target method name</param>
		/// <param name="methodId">target method id</param>
		/// <param name="parentObjId">target method parent object id</param>
		private bool FindMethodNParentFromRefDescList(string methodName, out NodeId methodId, out NodeId parentObjId)
		{
			bool ret = false;
			int index;
			// Both ids stay Null whenever the method returns false.
			methodId = NodeId.Null;
			parentObjId = NodeId.Null;

			lock (this.nodeRefDescListLock)
			{
				// FindIndex returns the first entry whose display name matches, so if a name
				// appears more than once, the earliest match wins.
				index = this.profibusServerNodeRefDescList.FindIndex(refDesc => refDesc.DisplayName == (LocalizedText)methodName);

				// A match at index 0 counts as not found, because no "MethodSet" entry can come
				// before it.
				if (index > 0)
				{
					methodId = (NodeId)this.profibusServerNodeRefDescList[index].NodeId;
					this.Logger?.Log(new CommServerLogEntry(methodName, "ProfibusFdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + methodId?.ToString(), "FDI Method", TraceEventType.Information));
					// The search walks backward from the entry just before the method to the
					// nearest "MethodSet" entry whose NodeClass is Object. For example, with
					// MethodSet at 4 and Connect at 6, the parent is taken from 4. MethodSet
					// entries of other node classes are skipped.
					index--;

					while (index >= 0)
					{
						if (this.profibusServerNodeRefDescList[index].DisplayName == (LocalizedText)"MethodSet")
						{
							if (this.profibusServerNodeRefDescList[index].NodeClass == NodeClass.Object)
							{
								parentObjId = (NodeId)this.profibusServerNodeRefDescList[index].NodeId;
								this.Logger?.Log(new CommServerLogEntry(methodName, "ProfibusFdiCommServer::GetMethodNParentFromRefDescList(): method parent ID = " + parentObjId?.ToString(), "FDI Method", TraceEventType.Information));

								ret = true;
								break;
							}
						}

						index--;
					}
				}
			}

			// true only when both the method and its parent were found.
			return ret;
		}

		/// <summary>
		/// validate transfer method's output value
		/// </summary>
		/// <param name="hostPath">Channel and Device address</param>
		/// <param name="output">output value</param>
		/// <param name="outputStatus">validate status</param>
		private bool ValidateTransferResponse(string hostPath, VariantCollection output, out Status outputStatus)
		{
			// All three checks always run, and each failure overwrites outputStatus, so the last
			// failing check decides the status. For example, non-byte data together with a null
			// service error gives InvalidServiceErrorInResponse.
			bool bRet = true;
			outputStatus = new Status { IsSuccessful = true };
			if (output != null)
			{
				if (output.Count == 3)
				{
					Variant data = output[0];
					// Null response data is accepted. TransferCompleted turns it into an empty
					// array.
					if (data.Value != null && !(data.Value is byte[]))
					{
						bRet = false;
						outputStatus = new Status(GenericCommunicationErrorCode.InvalidResponseData, StatusType.ERROR, false);
						this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): response data from transfer is not a byte array type", "FDI Method", TraceEventType.Error));
					}

					data = output[1];
					// A null response code passes and is only logged. The conversion in
					// TransferCompleted turns null into 0.
					if (data.Value == null)
					{
						this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): response code from transfer call is null", "FDI Method", TraceEventType.Information));
					}
					else if (!(data.Value is byte[]))
					{
						bRet = false;
						outputStatus = new Status(GenericCommunicationErrorCode.InvalidResponseCode, StatusType.ERROR, false);
						this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): response code from transfer is not a byte array type", "FDI Method", TraceEventType.Error));
					}

					data = output[2];
					if (data.Value == null)
					{
						bRet = false;
						outputStatus = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.ERROR, false);
						this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): service error value from transfer call is null", "FDI Method", TraceEventType.Error));
					}
					else if (!int.TryParse(data.ToString(), out _))
					{
						bRet = false;
						outputStatus = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.ERROR, false);
						this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): service error value from transfer call is not of type null", "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					// Exactly three output values are required: data, response code and service
					// error.
					bRet = false;
					outputStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.ERROR, false);
					this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): Invalid response format, incorrect number of output parameters", "FDI Method", TraceEventType.Error));
				}
			}
			else
			{
				bRet = false;
				outputStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.ERROR, false);
				this.Logger?.Log(new CommServerLogEntry(hostPath, "ProfibusFdiCommServer::ValidateTransferResponse(): Invalid response format, output parameters is null", "FDI Method", TraceEventType.Error));
			}

			return bRet;
		}

		/// <summary>
		/// Shutdown the communication server
		/// </summary>
		public void Shutdown()
		{
			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Shutdown(): (+)", "FDI Method", TraceEventType.Information));
			// Only the record of connections is cleared. No Disconnect calls are made, so the next
			// transfer to any path calls Connect again.
			lock (this.connectedDeviceNamesLock)
			{
				if (this.connectedDeviceNames != null)
				{
					if (this.connectedDeviceNames.Count > 0)
					{
						this.connectedDeviceNames.Clear();
					}
				}
			}

			// This clears the list shared with the constructor's caller. After it, every method
			// lookup returns false, so Connect, Disconnect and Transfer report that the method is
			// not found.
			lock (this.nodeRefDescListLock)
			{
				if (this.profibusServerNodeRefDescList != null)
				{
					if (this.profibusServerNodeRefDescList.Count > 0)
					{
						this.profibusServerNodeRefDescList.Clear();
					}
				}
			}

			this.Logger?.Log(new CommServerLogEntry("ProfibusFdiCommServer::Shutdown(): (-)", "FDI Method", TraceEventType.Information));
		}

		/// <summary>
		/// dispose method of communication server
		/// </summary>
		public void Dispose()
		{
			// Disposal only runs Shutdown through Dispose(true).
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// dispose method of communication server
		/// </summary>
		/// <param name="disposing">if it is in disposing status</param>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				// the communication server is shut down when disposing
				try
				{
					// Exceptions from Shutdown are logged and not rethrown, so Dispose does not
					// throw.
					this.Shutdown();
				}
				catch (Exception ex)
				{
					var exLog = new CommServerLogEntry("ProfibusFdiCommServer::Dispose: ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
					exLog.ExtendedProperties.Add("Exception", ex);
					this.Logger?.Log(exLog);
				}
			}
		}
		#endregion
	}
}

/*
 * Turns a Profinet scan result into a device hierarchy and carries read and write requests to
 * those devices through OPC-UA methods on an FDI communication server. Connect, Disconnect and
 * Transfer are found by display name in a flat list of reference descriptions, together with the
 * nearest MethodSet object that comes before each one. The comma-separated host path built during
 * the scan is also the comm relation id, sent as UTF-8 bytes. A device is connected on demand
 * before its first Transfer and then recorded in deviceList under a lock. BeginTransfer starts the
 * call without reading its outputs. TransferCompleted validates those outputs, completes the
 * request, or clears deviceList and starts the transfer again while retries remain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Threading.Tasks;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;

using Opc.Ua;

using HsiSendRequest = Velledex.CCS.Communication.Hsi.Interfaces.HsiRequestBase<Velledex.CCS.Communication.Interfaces.SendRequestSpecifier, Velledex.CCS.Communication.Interfaces.SendRequestResult>;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profinet
{
	/// <summary>
	/// This class allows for the management of a connection to a
	/// single host device on the Profinet network.
	/// </summary>
	public class ProfinetFdiCommServer : IProtocolHandler, IDisposable
	{
		/// <summary>
		/// May be null; every method that logs guards it with ?. except TransferCompleted, which
		/// calls it directly.
		/// </summary>
		private readonly ILogger logger;
		/// <summary>
		/// Flat list searched by ParseForMethodNodeIds, where a method's entry must come after the
		/// MethodSet object that owns it. It is the very list object passed to the constructor, so
		/// Shutdown empties the caller's list too; access is guarded by synchObjInstanceList.
		/// </summary>
		private readonly List<ReferenceDescription> profinetServerNodeRefDescList;
		private readonly IOpcuaClientWrapper opcuaClientWrapper;
		/// <summary>
		/// Host paths whose Connect succeeded. BeginTransfer and GetDeviceRevision connect only
		/// when a path is absent; TransferCompleted's retry branch and Shutdown clear the whole
		/// list. Access goes through synchObjDeviceList.
		/// </summary>
		private readonly List<string> deviceList = new List<string>();

		/// <summary>
		/// Retries allowed per request for a NoExistingComRelation service error, compared against
		/// the transfer specifier's own counter.
		/// </summary>
		private const int NUMBER_OF_TIMEOUT_ATTEMPTS = 3;

		/// <summary>
		/// Held across the check, the Connect call and the Add. Two transfers for the same new host
		/// path therefore cannot both connect.
		/// </summary>
		private readonly object synchObjDeviceList = new object();
		/// <summary>
		/// Keeps method lookups and Shutdown from touching the reference list at the same time.
		/// </summary>
		private readonly object synchObjInstanceList = new object();

		/// <summary>
		/// Constructor for the profinet FDI CommServer
		/// </summary>
		/// <param name="logger">the logger for this FDI CommServer to use</param>
		/// <param name="profinetServerNodeRefDescList">the list of OPC-UA method reference descriptions</param>
		/// <param name="opcuaClientWrapper">OPC-UA client wrapper used to access and call methods</param>
		public ProfinetFdiCommServer(ILogger logger, List<ReferenceDescription> profinetServerNodeRefDescList, IOpcuaClientWrapper opcuaClientWrapper)
		{
			// No argument is checked here. A null wrapper shows up later as a failed status from
			// Connect or Disconnect, or as an exception from BeginTransfer.
			this.logger = logger;
			this.profinetServerNodeRefDescList = profinetServerNodeRefDescList;
			this.opcuaClientWrapper = opcuaClientWrapper;
		}

		/// <inheritdoc />
		public HierarchyItem GetDeviceHierarchyItems(XmlElement xmlElement, string channel)
		{
			// Returns null only for a null element. Otherwise it returns a root item whose
			// HostPath is the channel, with one child for each ConnectionPoint that gets through
			// parsing.
			HierarchyItem hierachyItem = default;

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): (+)", "FDI Method", TraceEventType.Information));

			if (xmlElement == null)
			{
				return null;
			}

			hierachyItem = new HierarchyItem
			{
				HostPath = channel
			};

			try
			{
				// GetElementsByTagName searches all descendants, not only direct children. An
				// exception anywhere in the loop ends the scan, but the root and the devices added
				// so far are still returned.
				foreach (var node in xmlElement.GetElementsByTagName("ConnectionPoint"))
				{
					if (node is XmlNode connectionPoint && connectionPoint.Attributes != null)
					{
						var devInfo = new ProfinetDeviceInformation();

						var identification = connectionPoint["Identification"];

						if (identification != null)
						{
							// A value with a 0x prefix is read as hex, so "0x002A" gives 42.
							// Malformed hex skips the whole connection point through continue, and
							// that device never reaches the hierarchy. The prefix check is
							// case-sensitive. Decimal text that fails to parse leaves the code at
							// 0 and keeps the device.
							if (identification.Attributes["VendorID"] != null)
							{
								string vendorId = identification.Attributes["VendorID"].Value;
								string vendorIdValStr = vendorId;
								if (vendorId.StartsWith("0x"))
								{
									if (uint.TryParse(vendorId.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint val))
									{
										devInfo.ManufacturerCode = val;
									}
									else
									{
										devInfo.ManufacturerCode = 0;
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + vendorIdValStr + " can't be parsed so that devInfo.ManufacturerCode is 0", "FDI Method", TraceEventType.Error));
										continue;
									}
								}
								else
								{
									uint.TryParse(vendorIdValStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint val);
									devInfo.ManufacturerCode = val;
								}
							}

							// Same rules as VendorID: hex after a 0x prefix, the device is skipped
							// on bad hex, and the code is 0 on bad decimal text.
							if (identification.Attributes["DeviceID"] != null)
							{
								string deviceId = identification.Attributes["DeviceID"].Value;
								string deviceIDValStr = deviceId;
								if (deviceId.StartsWith("0x"))
								{
									if (uint.TryParse(deviceId.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint val))
									{
										devInfo.DeviceTypeCode = val;
									}
									else
									{
										devInfo.DeviceTypeCode = 0;
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): (-) ERROR - " + deviceIDValStr + " can't be parsed so that devInfo.DeviceTypeCode is 0", "FDI Method", TraceEventType.Error));
										continue;
									}
								}
								else
								{
									uint.TryParse(deviceIDValStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint val);
									devInfo.DeviceTypeCode = val;
								}
							}

							if (identification.Attributes["SERIAL_NUMBER"] != null)
							{
								devInfo.SerialNumber = identification.Attributes["SERIAL_NUMBER"].Value;
							}

							if (identification.Attributes["SOFTWARE_REVISION"] != null)
							{
								devInfo.DeviceRevision = identification.Attributes["SOFTWARE_REVISION"].Value;
							}
						}
						else
						{
							// Without an Identification element both codes are 0 and serial and
							// revision stay unset, which triggers the identification read further
							// down.
							devInfo.ManufacturerCode = 0;
							devInfo.DeviceTypeCode = 0;
						}

						// Name falls back to the MAC address with its colons removed, and HostPath
						// falls back to the IPv4 address. When both DNSName and IPv4 are missing,
						// the first host-path field is empty.
						var dnsName = connectionPoint.Attributes["DNSName"] != null ? connectionPoint.Attributes["DNSName"].Value : string.Empty;

						devInfo.MacAddress = connectionPoint.Attributes["MAC"]?.Value ?? string.Empty;
						devInfo.DnsName = dnsName;

						bool hasIpv4 = connectionPoint.Attributes["IPv4"] != null;
						string ipv4Addr = hasIpv4 ? connectionPoint.Attributes["IPv4"].Value : string.Empty;

						bool hasSubnetMask = connectionPoint.Attributes["SubnetMask"] != null;
						bool hasGateway = connectionPoint.Attributes["Gateway"] != null;

						var devItem = new IdentifiedDeviceHierarchyItem
						{
							Name = dnsName != string.Empty ? dnsName : devInfo.MacAddress.Replace(":", ""),
							DeviceInformation = devInfo,
							HostPath = dnsName != string.Empty ? dnsName : ipv4Addr
						};

						// HostPath becomes "first, deviceType, manufacturer, channel", so DNS name
						// pump1, type 10, manufacturer 42 and channel C give "pump1, 10, 42, C".
						// BeginTransfer and GetDeviceRevision split this on commas and require
						// exactly five fields, reading the type from the second and the
						// manufacturer from the third. The count of five holds only when channel
						// itself contains one comma.
						devItem.HostPath = devItem.HostPath + ", " + devInfo.DeviceTypeCode.ToString() + ", " + devInfo.ManufacturerCode.ToString();
						devItem.HostPath = devItem.HostPath + ", " + channel;

						// The address block is attached only when at least one of IPv4, SubnetMask
						// or Gateway is present; the missing ones become empty strings.
						if (hasIpv4 || hasSubnetMask || hasGateway)
						{
							var additionInfo = new ProfinetAdditionalAddressInformation
							{
								IPv4 = ipv4Addr,
								SubnetMask = (hasSubnetMask) ? connectionPoint.Attributes["SubnetMask"].Value : string.Empty,
								Gateway = (hasGateway) ? connectionPoint.Attributes["Gateway"].Value : string.Empty
							};

							devItem.AdditionalInformation.Add("ProfinetAdditionalAddressInformation", additionInfo);
						}

						// The device is added before the identification read, so it stays in the
						// hierarchy even if that read throws.
						hierachyItem.AddItem(devItem);

						// The read goes through the OPC-UA Transfer method and may connect the
						// device first. Exceptions are logged per device and do not stop the scan.
						if (string.IsNullOrEmpty(devInfo.DeviceRevision) || string.IsNullOrEmpty(devInfo.SerialNumber))
						{
							try
							{
								string serialNumber = devInfo.SerialNumber;
								string deviceRevision = devInfo.DeviceRevision;
								GetDeviceRevision(devItem.HostPath, ref serialNumber, ref deviceRevision);
								devInfo.SerialNumber = serialNumber;
								devInfo.DeviceRevision = deviceRevision;
							}
							catch (StatusException ex)
							{
								var logEntry = new CommServerLogEntry(devItem.HostPath, "ProfinetFdiCommServer::GetDeviceHierarchyItems(): ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
								logEntry.ExtendedProperties.Add("StatusException", ex);
								logger?.Log(logEntry);
							}
							catch (Exception ex)
							{
								var logEntry = new CommServerLogEntry(devItem.HostPath, "ProfinetFdiCommServer::GetDeviceHierarchyItems(): ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
								logEntry.ExtendedProperties.Add("Exception", ex);
								logger?.Log(logEntry);
							}
						}

						// Summary for the log only; nothing here changes the returned hierarchy.
						var sb = new StringBuilder();
						sb.Append("FDI method Scan() found a device under channel " + channel);
						sb.AppendLine("");
						sb.AppendLine(string.Format("    manufacturer: {0}", devInfo.ManufacturerCode));
						sb.AppendLine(string.Format("    device type: {0}", devInfo.DeviceTypeCode));
						sb.AppendLine("    IP address: " + ipv4Addr);
						sb.AppendLine("    DNS name: " + devInfo.DnsName);
						sb.AppendLine("    Serial Number: " + devInfo.SerialNumber);
						sb.AppendLine("    Device Revision: " + devInfo.DeviceRevision);
						sb.AppendLine("    Host Path: " + devItem.HostPath);

						logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): " + sb, "FDI Method", TraceEventType.Information));
					}
				}
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): ERROR in device information parsing", "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceHierarchyItems(): (-) FDI method Scan() found number of devices: " + hierachyItem.Children.Count(), "FDI Method", TraceEventType.Information));

			return hierachyItem;
		}

		private Status ConnectImplementation(byte[] commRefInfo, string deviceName, ushort deviceTypeCode, ushort manufacturerCode)
		{
			// Calls the server's Connect method with the comm relation id, the device name and
			// both codes. The result stays CallFailed unless the call is good and returns exactly
			// one output whose text parses as an int. That number becomes the status code, and the
			// status counts as successful only when it is 0. Exceptions are logged and rethrown as
			// StatusException with CallFailed.
			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): (+)", "FDI Method", TraceEventType.Information));

			Status status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.Critical, false);

			// An empty id or a missing wrapper returns CallFailed without contacting the server.
			if (commRefInfo.Length == 0 || opcuaClientWrapper == null)
			{
				logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return status;
			}

			try
			{
				// Since we did not specify the full Connect method prototype, we need to parse for it next.
				bool allFound = ParseForMethodNodeIds("Connect", out NodeId connectMethodId, out NodeId methodParentNodeId);

				if (allFound && connectMethodId != NodeId.Null && methodParentNodeId != NodeId.Null)
				{
					// Call the OPC-UA method for Connect.
					VariantCollection inputParameters = new VariantCollection { commRefInfo, deviceName, deviceTypeCode, manufacturerCode };

					if (opcuaClientWrapper != null)
					{
						StatusCode statusCode = opcuaClientWrapper.Call(methodParentNodeId, connectMethodId, inputParameters, out CallMethodResultCollection outputCollection);

						// Validate the result of the call.
						if (outputCollection != null && outputCollection.Count == 1)
						{
							if (StatusCode.IsGood(statusCode))
							{
								// The single output is wrapped in a Variant and its text parsed as
								// an int. For example, 0 means connected, and 5 gives a failed
								// status with code 5.
								var serviceErrorRawVal = new Variant(outputCollection[0]);
								if (serviceErrorRawVal.Value != null)
								{
									if (int.TryParse(serviceErrorRawVal.Value.ToString(), out int serviceError))
									{
										status = new Status((ConnectServiceErrorCode)(serviceError), StatusType.Critical, serviceError == 0);
										if (serviceError == 0)
										{
											logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): connected to device", "FDI Method", TraceEventType.Information));
										}
										else
										{
											logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - failed connect call with Service Error " + serviceError, "FDI Method", TraceEventType.Error));
										}
									}
									else
									{
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - unable to parse ServiceError from connect call", "FDI Method", TraceEventType.Error));
									}
								}
								else
								{
									logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - invalid ServiceError returned from connect call", "FDI Method", TraceEventType.Error));
								}
							}
							else
							{
								logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - Unsuccessful result from connect call", "FDI Method", TraceEventType.Error));
							}
						}
						else
						{
							logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - invalid results from connect call", "FDI Method", TraceEventType.Error));
						}
					}
					else
					{
						logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - OPC UA client wrapper not available", "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): ERROR - Unable to find the Connect method", "FDI Method", TraceEventType.Error));
				}
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::Connect: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				status = new Status(ConnectServiceErrorCode.CallFailed, StatusType.Critical, false);

				// The StatusException receives the inner exception of the caught one, not the
				// caught exception itself.
				throw new StatusException(status, ex.Message, ex.InnerException);
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Connect(): (-)", "FDI Method", TraceEventType.Information));

			return status;
		}

		/// <inheritdoc />
		public Status Disconnect(byte[] commRelId)
		{
			// Calls the server's Disconnect method with commRelId. It returns InvalidCommRelId on
			// empty input, a bad call or unparsable output, and NoExistingComm when the method is
			// not found; exceptions are rethrown with NoExistingComm. deviceList is not changed,
			// so a later transfer on the same host path still counts as connected and skips
			// Connect.
			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Disconnect(): (+)", "FDI Method", TraceEventType.Information));

			Status status = new Status(DisconnectServiceErrorCode.InvalidCommRelId, StatusType.Critical, false);

			if (commRelId.Length == 0 || opcuaClientWrapper == null)
			{
				logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Disconnect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return status;
			}

			try
			{
				// Since we did not specify the full Disconnect method prototype, we need to parse for it next.
				bool allFound = ParseForMethodNodeIds("Disconnect", out NodeId disconnectMethodId, out NodeId methodParentNodeId);

				if (allFound && disconnectMethodId != NodeId.Null && methodParentNodeId != NodeId.Null)
				{
					// Call the OPC-UA method for Disconnect.
					VariantCollection inputParameters = new VariantCollection { commRelId };

					StatusCode statusCode = opcuaClientWrapper.Call(methodParentNodeId, disconnectMethodId, inputParameters, out CallMethodResultCollection outputCollection);

					// Validate the result of the call.
					if (StatusCode.IsGood(statusCode) && outputCollection != null && outputCollection.Count == 1)
					{
						var serviceErrorRawVal = new Variant(outputCollection[0]);

						if (serviceErrorRawVal.Value != null && int.TryParse(serviceErrorRawVal.Value.ToString(), out int serviceError))
						{
							// The service error becomes the status code, and the success flag
							// comes from the OPC-UA call's StatusCode.
							status = new Status(serviceError, StatusType.Critical, StatusCode.IsGood(statusCode));
						}
					}
				}
				else
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Disconnect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
					status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.Critical, false);
				}
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::Disconnect: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.Critical, false);

				throw new StatusException(status, ex.Message, ex.InnerException);
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Disconnect(): (-)", "FDI Method", TraceEventType.Information));

			return status;
		}

		/// <summary>
		/// OPC based implementation of ProfinetFdiCommServer::BeginTransfer()
		/// </summary>
		public Task BeginTransfer(string hostPath, RequestBase requestBase, object callIdentifier)
		{
			// BeginTransferAsync is async, so every failure, the argument checks included, ends
			// the returned task in the faulted state instead of being thrown synchronously.
			return BeginTransferAsync(hostPath, requestBase, callIdentifier);
		}

		private async Task BeginTransferAsync(string hostPath, RequestBase requestBase, object callIdentifier)
		{
			// Works in two phases. First it makes sure the device is connected. Then it looks up
			// Transfer and starts it through CallAsync. Failures in the first phase are rethrown
			// as TransferCallNotPerformed and failures in the second as FailedTransferCall, with
			// the original status attached as a child where there is one. Output parameters are
			// not read here.
			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer(): (+)", "FDI Method", TraceEventType.Information));

			if (opcuaClientWrapper == null)
			{
				logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer(): (-) ERROR - Comm Server is not created", "FDI Method", TraceEventType.Error));
				throw new StatusException(new Status(CommunicationManagerStatus.MissingRequiredData, StatusType.Error, false), "Comm Server is not created");
			}

			if (!(requestBase is ProfinetRequestData))
			{
				logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::BeginTransfer(): (-) ERROR - invalid input requestBase", "FDI Method", TraceEventType.Error));
				throw new StatusException(new Status(CommunicationManagerStatus.MissingRequiredData, StatusType.Error, false), "invalid input requestBase");
			}

			// The host path itself, as UTF-8 bytes, is the comm relation id for both Connect and
			// Transfer, so the same exact string must reach both.
			byte[] commRelId = new UTF8Encoding().GetBytes(hostPath);

			try
			{
				// The type and manufacturer fields are trimmed and converted to ushort. A value
				// above 65535 or non-numeric text throws, and the generic catch below turns that
				// into TransferCallNotPerformed.
				string[] hostpath = hostPath.Split(',');

				if (hostpath.Length != 5)
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character" + hostPath, "FDI Method", TraceEventType.Error));
					throw new StatusException(new Status(CommunicationManagerStatus.MissingRequiredData, StatusType.Critical, false), "If device name or/and channel name contain ',' character, please remove the ',' character");
				}

				// Monitor.Enter with the lockTaken flag makes Exit run only if Enter succeeded. No
				// await occurs while the lock is held, which matters because Monitor must be
				// released on the thread that took it.
				var lockObj = synchObjDeviceList;
				var lockTaken = false;
				try
				{
					Monitor.Enter(lockObj, ref lockTaken);
					// Connect runs only for a host path not yet recorded. A failed Connect throws
					// before Add, so the next call tries to connect again.
					if (deviceList.Count == 0 || !deviceList.Contains(hostPath))
					{
						string deviceName = hostpath[0];
						// Proceed with connect
						if (!ConnectImplementation(commRelId, deviceName, Convert.ToUInt16(hostpath[1].Trim()), Convert.ToUInt16(hostpath[2].Trim())).IsSuccessful)
						{
							throw new StatusException(new Status(TransferServiceErrorCode.WrongModeForRequest, StatusType.Critical, false), $"Device {deviceName} can't be connected.", null);
						}

						deviceList.Add(hostPath);
					}
				}
				finally
				{
					if (lockTaken) Monitor.Exit(lockObj);
				}
			}
			catch (StatusException ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("StatusException", ex);
				logger?.Log(logEntry);
				// This also catches the StatusExceptions thrown just above and wraps each one with
				// its status as a child.
				throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.Error, new List<Status> { ex.Status }, false), ex.Message, ex);
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				throw new StatusException(new Status(GenericCommunicationErrorCode.TransferCallNotPerformed, StatusType.Error, false), ex.Message, ex);
			}

			try
			{
				// Since we did not specify the full BeginTransfer method prototype, we need to parse for it next.
				var parseRes = ParseForMethodNodeIds("Transfer", out NodeId transferMethodId, out NodeId methodParentNodeId);

				// A failed lookup throws a StatusException that the catch below rewraps as
				// FailedTransferCall.
				if (!parseRes || transferMethodId == NodeId.Null || methodParentNodeId == NodeId.Null)
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer(): (-) ERROR - Transfer method not found", "FDI Method", TraceEventType.Error));
					throw new StatusException(new Status(GenericCommunicationErrorCode.TransferMethodNotFound, StatusType.Error, false), "unable to find the transfer method");
				}

				var profinetRequest = (ProfinetRequestData)requestBase;

				var operationRawVal = profinetRequest.Operation;
				var slotRawVal = profinetRequest.Slot;
				var subSlotRawVal = profinetRequest.SubSlot;
				var commandIndexRawVal = profinetRequest.CommandIndex;
				var apiRawVal = profinetRequest.Api;
				// The request bytes are copied into a new array, so the array placed in the call
				// parameters is separate from the request's own.
				var requestDataBytes = new byte[profinetRequest.RequestData.Length];
				profinetRequest.RequestData.CopyTo(requestDataBytes, 0);

				// Parameter order is commRelId, operation, slot, subslot, index, API, data;
				// GetDeviceRevision builds its READ call in the same order.
				var inputParams = new VariantCollection { commRelId, operationRawVal, slotRawVal, subSlotRawVal, commandIndexRawVal, apiRawVal, requestDataBytes };
				// Call the OPC-UA method for Transfer.
				await Task.Run(() => opcuaClientWrapper.CallAsync(methodParentNodeId, transferMethodId, inputParams, callIdentifier)).ConfigureAwait(false);

				logger?.Log(new CommServerLogEntry(hostPath, $"ProfinetFdiCommServer::BeginTransfer(): The request is index: {commandIndexRawVal}, Slot: {slotRawVal}, SubSlot: {subSlotRawVal}, and API: {apiRawVal}, Operation: {operationRawVal}, RequestData: {BitConverter.ToString(requestDataBytes)}.", "FDI Method", TraceEventType.Information));
			}
			catch (StatusException ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("StatusException", ex);
				logger?.Log(logEntry);
				throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Error, new List<Status> { ex.Status }, false), "Status Exception while trying to perform transfer");
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				// As in ConnectImplementation, the inner exception of the caught one is passed on.
				throw new StatusException(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Critical, false), ex.Message, ex.InnerException);
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::BeginTransfer(): (-)", "FDI Method", TraceEventType.Information));
		}

		/// <summary>
		/// The implementation for the Transfer method completed event.
		/// </summary>
		public bool TransferCompleted(TransferSpecifier transferSpec, MethodCompletionEventArgs args)
		{
			// Returns false only when a retry has been launched, which leaves the request open.
			// Every other path completes hsiRequest, and exceptions complete it with a failure
			// status before being rethrown. The cast requires SendHsiRequest to be an
			// HsiSendRequest.
			var hsiRequest = (HsiSendRequest)transferSpec.SendHsiRequest;
			var devStr = hsiRequest.Specifier.Device.ToString();

			logger.Log(new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): (+)", "FDI Method", TraceEventType.Information));

			bool isCompleted = true;

			try
			{
				// Gather the result of the call.
				VariantCollection outputParams = args.OutputParameters;
				var profinetRequest = hsiRequest.Specifier.RequestData as ProfinetRequestData;
				// Stays as the result only when profinetRequest is null. Otherwise the validator
				// overwrites it through its out parameter, and the Operation text passed to the
				// validator only labels its log entries.
				Status validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Error, false);

				// Validate the response.
				if (profinetRequest != null && ParseAndValidateTransferResponse(profinetRequest.Operation, outputParams, out validationStatus))
				{
					// Output 2 is the service error, which the validator has already checked as
					// parseable; 0 means the transfer succeeded.
					int transferServiceError = Convert.ToInt32(outputParams[2].Value);
					TransferServiceErrorCode transferServiceErrorCode = (TransferServiceErrorCode)transferServiceError;

					if (transferServiceErrorCode == TransferServiceErrorCode.NoExistingComRelation)
					{
						// The retries are counted per request (on its transfer specifier) and reset
						// to 0 on a successful response. After three retries, a further
						// NoExistingComRelation response completes the request with that error.
						if (transferSpec.TransferCallRetryCount >= NUMBER_OF_TIMEOUT_ATTEMPTS)
						{
							hsiRequest.SetAsCompleted(new Status(transferServiceError, StatusType.Error, false), null);
						}
						else
						{
							// The whole deviceList is cleared, not just this host path. The
							// retried BeginTransfer reconnects this device, and the next transfer
							// to any other device reconnects that one as well.
							var clearLockObj = synchObjDeviceList;
							var clearLockTaken = false;
							try
							{
								Monitor.Enter(clearLockObj, ref clearLockTaken);
								if (deviceList != null && deviceList.Count > 0)
								{
									deviceList.Clear();
								}
							}
							finally
							{
								if (clearLockTaken) Monitor.Exit(clearLockObj);
							}

							// The retry runs on the thread pool and is not awaited. Its
							// continuation runs only if the retry faults, and completes the
							// request with the thrown StatusException's status, or with
							// FailedTransferCall for another exception type. The counter is raised
							// after launching, so the warning below reports the raised value.
							Task.Run(() => BeginTransfer(transferSpec.HostPath, hsiRequest.Specifier.RequestData, args.Identifier)).ContinueWith(t =>
							{
								var retryException = t.Exception?.GetBaseException() as StatusException;
								hsiRequest.SetAsCompleted(retryException != null ? retryException.Status : new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Error, false), null);
							}, TaskContinuationOptions.OnlyOnFaulted);
							transferSpec.TransferCallRetryCount++;
							isCompleted = false;
						}

						logger.Log(new CommServerLogEntry(devStr, string.Format("ProfinetFdiCommServer::TransferCompleted(): Service error received for transfer call: {0} in times of {1}.", transferServiceError, transferSpec.TransferCallRetryCount), "FDI Method", TraceEventType.Warning));
					}
					else if (transferServiceErrorCode == TransferServiceErrorCode.InvalidReceiveDataContent || transferServiceError != 0)
					{
						// Any nonzero service error other than NoExistingComRelation completes the
						// request at once with that number as the status code, with no retry.
						hsiRequest.SetAsCompleted(new Status(transferServiceError, StatusType.Error, false), null);
						logger.Log(new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): Service error received for transfer call: " + transferServiceError, "FDI Method", TraceEventType.Error));
					}
					else
					{
						// Output 0 holds the data bytes and output 1 the response code bytes. A
						// null code converts to 0, while an empty code makes ConvertByteArryToUint
						// throw; the generic catch then completes the request with
						// FailedTransferCall.
						byte[] responseDataArray = outputParams[0].Value as byte[];
						ulong responseCodeVal = ConvertByteArryToUint((byte[])outputParams[1].Value);

						// A nonzero response code only logs a warning; the request still succeeds,
						// with the code carried inside the response.
						if (responseCodeVal != 0)
						{
							logger.Log(new CommServerLogEntry(devStr, string.Format("ProfinetFdiCommServer::TransferCompleted(): WARN - Response code is {0}", responseCodeVal), "FDI Method", TraceEventType.Warning));
						}

						ProfinetResponseData response = new ProfinetResponseData(transferServiceError, (uint)responseCodeVal, null);

						// ResponseData is always a non-null array, empty when the server returned
						// no data.
						if (responseDataArray == null || responseDataArray.Length == 0)
						{
							response.ResponseData = new byte[0];
						}
						else
						{
							response.ResponseData = new byte[responseDataArray.Length];
							responseDataArray.CopyTo(response.ResponseData, 0);
						}

						hsiRequest.SetAsCompleted(new SendRequestResult(hsiRequest.Specifier.Device, CommunicationManagerStatus.OK, response));
						transferSpec.TransferCallRetryCount = 0;

						logger.Log(new CommServerLogEntry(devStr, $"ProfinetFdiCommServer::TransferCompleted() succeeds: the response data received: {BitConverter.ToString(response.ResponseData)}", "FDI Method", TraceEventType.Information));
					}
				}
				else
				{
					hsiRequest.SetAsCompleted(validationStatus, null);
					logger.Log(new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): invalid response message received. Maybe wrong Protocol", "FDI Method", TraceEventType.Error));
				}
			}
			catch (StatusException ex)
			{
				var logEntry = new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): (-) ERROR - exception " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("StatusException", ex);
				logger.Log(logEntry);
				// The request is completed with the exception's status before rethrowing, so
				// anyone waiting on hsiRequest sees the failure as well as the caller.
				hsiRequest.SetAsCompleted(ex.Status, null);
				// re-throw the exception
				throw;
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): (-) ERROR - exception " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger.Log(logEntry);
				hsiRequest.SetAsCompleted(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Error, false), null);
				// re-throw the exception
				throw;
			}

			logger.Log(new CommServerLogEntry(devStr, "ProfinetFdiCommServer::TransferCompleted(): (-)", "FDI Method", TraceEventType.Information));

			return isCompleted;
		}

		private static ulong ConvertByteArryToUint(byte[] input)
		{
			// Reads the bytes as a big-endian integer. On little-endian machines the caller's
			// array is reversed in place, so outputParams[1] holds reversed bytes afterwards.
			// Lengths 2, 4 and 8 go through signed BitConverter reads cast to uint, which keeps
			// only the low 32 bits of an 8-byte value. For example, {0x01, 0x00} gives 256. Null
			// returns 0 and an empty array throws.
			ulong result;

			if (input == null)
			{
				return 0;
			}

			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(input);
			}

			switch (input.Length)
			{
				case 0:
					throw new Exception("input in Function ConvertByteArryToUint() is invalid value {input}");
				case 2: //short
					result = (uint)BitConverter.ToInt16(input, 0);
					break;
				case 4: //int
					result = (uint)BitConverter.ToInt32(input, 0);
					break;
				case 8: //long
					result = (uint)BitConverter.ToInt64(input, 0);
					break;
				default:
					// Any other length returns the first byte after reversal, which is the last
					// byte as received; {1, 2, 3} gives 3, and a single byte gives its own value.
					result = input[0];
					break;
			}

			return result;
		}

		/// <summary>
		/// Reads the identification data of a device to complete its serial number and revision.
		/// </summary>
		/// <param name="hostPath">the host path of the device</param>
		/// <param name="serialNumber">the serial number, filled in when empty</param>
		/// <param name="revisionResult">the device revision, filled in when not set</param>
		private void GetDeviceRevision(string hostPath, ref string serialNumber, ref string revisionResult)
		{
			// Connects the device the same way BeginTransfer does, then calls Transfer
			// synchronously to READ index 0xAFF0 at slot 0, subslot 1, API 0, with empty data.
			// Connection problems and exceptions are rethrown. Other failures are only logged and
			// leave both ref values unchanged: method not found, wrong output count, bad call
			// status, nonzero response code or service error, or no revision marker.
			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): (+)", "FDI Method", TraceEventType.Information));

			if (hostPath.Length == 0 || opcuaClientWrapper == null)
			{
				logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
				return;
			}

			byte[] hostPathBytes = new UTF8Encoding().GetBytes(hostPath);

			try
			{
				string[] hostpath = hostPath.Split(',');

				// Thrown as a plain Exception; the catch below logs and rethrows it, and
				// GetDeviceHierarchyItems then logs it for this device.
				if (hostpath.Length != 5)
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character" + hostPath, "FDI Method", TraceEventType.Error));
					throw new Exception("If device name or/and channel name contain ',' character, please remove the ',' character", null);
				}

				var deviceLockObj = synchObjDeviceList;
				var deviceLockTaken = false;
				try
				{
					Monitor.Enter(deviceLockObj, ref deviceLockTaken);
					if (deviceList.Count == 0 || !deviceList.Contains(hostPath))
					{
						string deviceName = hostpath[0];
						// Proceed with connect
						if (!ConnectImplementation(hostPathBytes, deviceName, Convert.ToUInt16(hostpath[1].Trim()), Convert.ToUInt16(hostpath[2].Trim())).IsSuccessful)
						{
							throw new Exception("Device " + deviceName + " can't be connected.", null);
						}

						deviceList.Add(hostPath);
					}
				}
				finally
				{
					if (deviceLockTaken) Monitor.Exit(deviceLockObj);
				}
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				throw;
			}

			try
			{
				// Since we did not specify the full Transfer method prototype yet, we need to parse for it next.
				bool allFound = ParseForMethodNodeIds("Transfer", out NodeId transferMethodId, out NodeId methodParentNodeId);

				if (allFound && transferMethodId != NodeId.Null && methodParentNodeId != NodeId.Null)
				{
					ushort slot = 0x0000;
					ushort subSlot = 0x0001;
					uint api = 0x00000000;

					string readData = "READ";
					byte[] outputs = new byte[0];

					// Call the OPC-UA method for Transfer.
					VariantCollection inputParameters = new VariantCollection { hostPathBytes, readData, slot, subSlot, (ushort)(0xAFF0), api, outputs };

					StatusCode statusCode = opcuaClientWrapper.Call(methodParentNodeId, transferMethodId, inputParameters, out CallMethodResultCollection outputCollection);

					if (outputCollection != null && outputCollection.Count == 3)
					{
						if (StatusCode.IsGood(statusCode))
						{
							Variant responseDataVariant = new Variant(outputCollection[0]);
							var responseData = responseDataVariant.Value as byte[];

							Variant responseCodeVariant = new Variant(outputCollection[1]);
							var responseCode = responseCodeVariant.Value as byte[];

							Variant serviceErrorVariant = new Variant(outputCollection[2]);
							// Taken directly when boxed as an int, otherwise parsed from its text.
							// Parsing throws on a null or non-numeric value, and the outer catch
							// rethrows that exception.
							int? serviceErrorVal = serviceErrorVariant.Value as int?;
							int serviceError = serviceErrorVal ?? int.Parse(serviceErrorVariant.Value.ToString());

							// Only the first byte of the response code is checked; a missing or
							// empty code counts as 0.
							byte firstResponseCode = (responseCode != null && responseCode.Length > 0) ? responseCode[0] : (byte)0;

							if (firstResponseCode == 0 && responseData != null && serviceError == 0)
							{
								// Bytes 28 to 43 become the serial number, one char per byte, and
								// the record must be longer than 44 bytes. A serial number that is
								// already set is kept.
								if (string.IsNullOrEmpty(serialNumber) && responseData.Length > 44)
								{
									char[] serialChars = new char[16];
									Array.Copy(responseData, 28, serialChars, 0, 16);
									serialNumber = new string(serialChars);
								}

								// Only a null revision is filled in; an empty string is left as it
								// is.
								if (revisionResult == null)
								{
									// Each part is the numeric value of one byte, because
									// byte.ToString gives its decimal value, so bytes 'V', 2, 1, 5
									// give "2.1.5". TryParse therefore succeeds for every byte,
									// and a match depends only on the 'V' or 'U' marker and the
									// array bounds.
									int major = 0, minor = 0, patch = 0;
									bool revisionFound = false;
									int index = 47;

									// The expected spot is a marker at byte 46 followed by the
									// three parts at bytes 47 to 49.
									if (index + 2 < responseData.Length
										&& (responseData[index - 1] == 'V' || responseData[index - 1] == 'U')
										&& int.TryParse(responseData[index].ToString(), out major)
										&& int.TryParse(responseData[index + 1].ToString(), out minor)
										&& int.TryParse(responseData[index + 2].ToString(), out patch))
									{
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): Device revision is found at " + index, "FDI Method", TraceEventType.Information));
										revisionFound = true;
									}

									if (!revisionFound)
									{
										// Fallback scan: the first 'V' or 'U' byte that has three
										// bytes after it wins. A marker found too close to the end
										// stops the search with no result.
										for (int position = 0; position < responseData.Length; position++)
										{
											if (responseData[position] != 'V' && responseData[position] != 'U')
											{
												continue;
											}

											index = position + 1;

											if (index + 2 >= responseData.Length)
											{
												break;
											}

											if (int.TryParse(responseData[index].ToString(), out major)
												&& int.TryParse(responseData[index + 1].ToString(), out minor)
												&& int.TryParse(responseData[index + 2].ToString(), out patch))
											{
												logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): Device revision is found at " + index, "FDI Method", TraceEventType.Information));
												revisionFound = true;
												break;
											}
										}
									}

									if (revisionFound)
									{
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): (-)", "FDI Method", TraceEventType.Information));
										revisionResult = major.ToString() + "." + minor.ToString() + "." + patch.ToString();
									}
									else
									{
										logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): ERROR - DeviceRevision is not found", "FDI Method", TraceEventType.Error));
									}
								}
							}
							else
							{
								logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): ERROR - Transfer returns failure with " + serviceError, "FDI Method", TraceEventType.Error));
							}
						}
						else
						{
							logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): ERROR - Unsuccessful result from Transfer call", "FDI Method", TraceEventType.Error));
						}
					}
					else
					{
						logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): ERROR - invalid results from Transfer call", "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): ERROR - Unable to find the Transfer method", "FDI Method", TraceEventType.Error));
				}
			}
			catch (Exception ex)
			{
				var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				logger?.Log(logEntry);
				throw;
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::GetDeviceRevision(): (-)", "FDI Method", TraceEventType.Information));
		}

		/// <summary>
		/// This method is used to retrieve both the MethodId for a specific method and its parent's node ID.
		/// </summary>
		/// <param name="methodName">the name of the method for which to parse the method list</param>
		/// <param name="methodId">the node ID of the method to set</param>
		/// <param name="parentNodeId">the parent node ID of the method to set</param>
		/// <returns>true if both the method ID reference description as well as its parent's node reference description were found; otherwise, false</returns>
		private bool ParseForMethodNodeIds(string methodName, out NodeId methodId, out NodeId parentNodeId)
		{
			// Takes the first entry whose display name matches methodName, then walks backward to
			// the nearest earlier Object named MethodSet, which becomes the parent. A match at
			// index 0 is rejected because no parent could come before it. methodId can be set
			// while the result is still false, so callers check the result first.
			var allFound = false;

			methodId = NodeId.Null;
			parentNodeId = NodeId.Null;

			// Parse for the required method and method parent IDs.
			var lockObj = synchObjInstanceList;
			var lockTaken = false;
			try
			{
				// The lock keeps Shutdown from clearing the list during the search. After Shutdown
				// the list is empty and every lookup returns false.
				Monitor.Enter(lockObj, ref lockTaken);
				// Search up from the Method ID to its parent.
				//      Begin the search by finding the index of the Method ID.
				int indexOfMethodId = profinetServerNodeRefDescList.FindIndex(refDesc => refDesc.DisplayName == (LocalizedText)methodName);

				if (indexOfMethodId > 0)
				{
					methodId = (NodeId)profinetServerNodeRefDescList[indexOfMethodId].NodeId;
					logger?.Log(new CommServerLogEntry(methodName, "ProfinetFdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + methodId, "FDI Method", TraceEventType.Information));

					for (int indexOfMethodParentId = indexOfMethodId - 1; indexOfMethodParentId >= 0; indexOfMethodParentId--)
					{
						if (profinetServerNodeRefDescList[indexOfMethodParentId].DisplayName == new LocalizedText("MethodSet") && profinetServerNodeRefDescList[indexOfMethodParentId].NodeClass == NodeClass.Object)
						{
							parentNodeId = (NodeId)profinetServerNodeRefDescList[indexOfMethodParentId].NodeId;
							logger?.Log(new CommServerLogEntry(methodName, "ProfinetFdiCommServer::GetMethodNParentFromRefDescList(): method parent ID = " + parentNodeId, "FDI Method", TraceEventType.Information));

							allFound = true;
							break;
						}
					}
				}
			}
			finally
			{
				if (lockTaken) Monitor.Exit(lockObj);
			}

			return allFound;
		}

		/// <summary>
		/// Parses and validates transfer call output parameters
		/// </summary>
		private bool ParseAndValidateTransferResponse(string hostPath, VariantCollection outputParams, out Status validationStatus)
		{
			// All three outputs are checked even after a failure, and each failure overwrites
			// validationStatus, so the last failing check decides the code. For example, a
			// non-byte response code plus a null service error yields
			// InvalidServiceErrorInResponse. The first parameter is used only as the log label.
			bool isValid = true;
			validationStatus = new Status() { IsSuccessful = true };

			if (outputParams == null)
			{
				isValid = false;
				validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Error, false);
				logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): Invalid response format, output parameters is null", "FDI Method", TraceEventType.Error));
			}
			else if (outputParams.Count != 3)
			{
				isValid = false;
				validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseOutPutParameters, StatusType.Error, false);
				logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): Invalid response format, incorrect number of output parameters", "FDI Method", TraceEventType.Error));
			}
			else
			{
				var rawResponseData = outputParams[0];
				// Null data passes; only a non-null value of another type fails.
				if (rawResponseData.Value != null && !(rawResponseData.Value is byte[]))
				{
					isValid = false;
					validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseData, StatusType.Error, false);
					logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): response data from transfer is not a byte array type", "FDI Method", TraceEventType.Error));
				}

				var rawResponseCode = outputParams[1];
				// A null response code passes, is logged as information, and later converts to 0.
				if (rawResponseCode.Value != null)
				{
					if (!(rawResponseCode.Value is byte[]))
					{
						isValid = false;
						validationStatus = new Status(GenericCommunicationErrorCode.InvalidResponseCode, StatusType.Error, false);
						logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): response code from transfer is not a byte array type", "FDI Method", TraceEventType.Error));
					}
				}
				else
				{
					logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): response code from transfer call is null", "FDI Method", TraceEventType.Information));
				}

				var rawTransferServiceError = outputParams[2];
				if (rawTransferServiceError.Value == null)
				{
					isValid = false;
					validationStatus = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.Error, false);
					logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): service error value from transfer call is null", "FDI Method", TraceEventType.Error));
				}
				else if (!int.TryParse(rawTransferServiceError.ToString(), out _))
				{
					isValid = false;
					validationStatus = new Status(GenericCommunicationErrorCode.InvalidServiceErrorInResponse, StatusType.Error, false);
					logger?.Log(new CommServerLogEntry(hostPath, "ProfinetFdiCommServer::ValidateTransferResponse(): service error value from transfer call is not of type null", "FDI Method", TraceEventType.Error));
				}
			}

			return isValid;
		}

		/// <inheritdoc />
		public void Shutdown()
		{
			// Clears the connected host paths and the method reference list, each under its own
			// lock. Later Connect, Disconnect and Transfer lookups then fail, and the next
			// transfer finds no recorded connection. No Disconnect call is sent to the server
			// here.
			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Shutdown(): (+)", "FDI Method", TraceEventType.Information));

			var deviceLockObj = synchObjDeviceList;
			var deviceLockTaken = false;
			try
			{
				Monitor.Enter(deviceLockObj, ref deviceLockTaken);
				if (deviceList != null)
				{
					if (deviceList.Count > 0)
					{
						deviceList.Clear();
					}
				}
			}
			finally
			{
				if (deviceLockTaken) Monitor.Exit(deviceLockObj);
			}

			var instanceLockObj = synchObjInstanceList;
			var instanceLockTaken = false;
			try
			{
				Monitor.Enter(instanceLockObj, ref instanceLockTaken);
				if (profinetServerNodeRefDescList != null)
				{
					if (profinetServerNodeRefDescList.Count > 0)
					{
						profinetServerNodeRefDescList.Clear();
					}
				}
			}
			finally
			{
				if (instanceLockTaken) Monitor.Exit(instanceLockObj);
			}

			logger?.Log(new CommServerLogEntry("ProfinetFdiCommServer::Shutdown(): (-)", "FDI Method", TraceEventType.Information));
		}

		/// <summary>
		/// Disposes of the current instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes of the current instance.
		/// </summary>
		/// <param name="disposing">Used to specify whether or not the method call should perform a clean disposure.</param>
		private void Dispose(bool disposing)
		{
			// Shutdown exceptions are logged here instead of propagating out of Dispose.
			if (disposing)
			{
				try
				{
					Shutdown();
				}
				catch (Exception ex)
				{
					var logEntry = new CommServerLogEntry("ProfinetFdiCommServer::Dispose: ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					logger?.Log(logEntry);
				}
			}
		}
	}
}

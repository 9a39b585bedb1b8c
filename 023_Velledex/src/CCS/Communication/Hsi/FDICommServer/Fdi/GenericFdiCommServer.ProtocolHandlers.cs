/*
 * Reads device identity values from the OPC UA server, and finds or creates the protocol-specific
 * handler for a device named by a host path. ReadCommServerDeviceType reads the browsed variable
 * references in one call. It then maps the returned values onto a CommServerDeviceType by browse
 * name. FindProtocolHandler splits the host path into node and channel names through
 * SeperateHostPath. Under _connectionLockTarget it then either returns the handler cached in
 * _protocolHandlers for that node, or builds one from the device's slice of
 * _serverNodeRefDescList, choosing the handler type by channel name.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Opc.Ua;
using System;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        /// <summary>
        /// Returns null when there are no variable references, or when the read does not return
        /// exactly two entries per reference. Otherwise it returns a CommServerDeviceType in which
        /// only the properties whose browse names match a case below are set.
        /// </summary>
        private CommServerDeviceType ReadCommServerDeviceType()
        {
            List<ReferenceDescription> commServerParameterSetList = null;
            DataValueCollection parameterSetDataValsList = null;
            CommServerDeviceType commServerDeviceType = null;
            int i = 0, j = 0;
            string methodBrowseName;

            _logger?.Log(new FDICommServer.Common.CommServerLogEntry("GenericFdiCommServer::ReadCommServerDeviceType(): (+)", "FDI Method", TraceEventType.Information));

            commServerParameterSetList = GetVariableReferenceDescriptionList();

            if (commServerParameterSetList == null || commServerParameterSetList.Count <= 0)
            {
                _logger?.Log(new FDICommServer.Common.CommServerLogEntry("GenericFdiCommServer::ReadCommServerDeviceType(): Parameter set count is zero", "FDI Method", TraceEventType.Information));
                return null;
            }

            // The read result is treated as pairs: an even index holds a variable's NodeId and the
            // next index holds its value. So 3 references must give 6 entries, which the next
            // check enforces.
            parameterSetDataValsList = _opcuaClientWrapper.ReadValue(commServerParameterSetList);

            if (parameterSetDataValsList == null || parameterSetDataValsList.Count != (commServerParameterSetList.Count * 2))
            {
                _logger?.Log(new FDICommServer.Common.CommServerLogEntry("GenericFdiCommServer::ReadCommServerDeviceType(): Failed to read Parameter set", "FDI Method", TraceEventType.Error));
                return null;
            }

            commServerDeviceType = new CommServerDeviceType();

            // For each reference, the inner loop walks the pairs until a NodeId matches. j is
            // advanced once in the body and once by the loop, so pair starts land on 0, 2, 4. A
            // reference with no matching pair, or with a browse name that has no case, leaves the
            // property at its default.
            for (i = 0; i < commServerParameterSetList.Count; i++)
            {
                for (j = 0; j < parameterSetDataValsList.Count; j++)
                {
                    var nodeId = parameterSetDataValsList[j].Value as NodeId;
                    // After this increment j indexes the value that belongs to nodeId.
                    j++;

                    if (nodeId == commServerParameterSetList[i].NodeId)
                    {
                        methodBrowseName = commServerParameterSetList[i].BrowseName.Name;

                        switch (methodBrowseName)
                        {
                            case "SerialNumber":
                                commServerDeviceType.SerialNumber = (string)parameterSetDataValsList[j].Value;
                                break;

                            case "RevisionCounter":
                                // A RevisionCounter that is not boxed as an int becomes 0 instead
                                // of failing the cast.
                                commServerDeviceType.RevisionCounter = parameterSetDataValsList[j].Value is int ? (int)parameterSetDataValsList[j].Value : 0;
                                break;

                            case "Manufacturer":
                                commServerDeviceType.Manufacturer = parameterSetDataValsList[j].Value.ToString();
                                break;

                            case "Model":
                                commServerDeviceType.Model = parameterSetDataValsList[j].Value.ToString();
                                break;

                            case "DeviceManual":
                                commServerDeviceType.DeviceManual = (string)parameterSetDataValsList[j].Value;
                                break;

                            case "DeviceRevision":
                                commServerDeviceType.DeviceRevision = (string)parameterSetDataValsList[j].Value;
                                break;

                            case "SoftwareRevision":
                                commServerDeviceType.SoftwareRevision = (string)parameterSetDataValsList[j].Value;
                                break;

                            case "HardwareRevision":
                                commServerDeviceType.HardwareRevision = (string)parameterSetDataValsList[j].Value;
                                break;
                        }

                        // Stops scanning pairs once this reference is matched, so the outer loop
                        // moves on to the next reference.
                        break;
                    }
                }
            }

            _logger?.Log(new FDICommServer.Common.CommServerLogEntry("GenericFdiCommServer::ReadCommServerDeviceType(): (-)", "FDI Method", TraceEventType.Information));

            return commServerDeviceType;
        }

        /// <summary>
        /// Separates the device node name and the channel name
        /// </summary>
        /// <param name="hostPath">Path where the device is residing. Parsed based on "," </param>
        /// <param name="strNodeName">DeviceNode name parsed</param>
        /// <param name="strChannelName">Channel name parsed</param>
        private void SeperateHostPath(string hostPath, out string strNodeName, out string strChannelName)
        {
            // Only the last two comma-separated parts are used and any earlier parts are dropped.
            // For "Net, Dev1 , ChanA" the channel is "ChanA" and the node name is "Dev1, ChanA".
            // That node name is the key FindProtocolHandler uses for both
            // ServerCommunicationDevices and the handler cache.
            string[] hostPathParts;
            hostPathParts = hostPath.Split(',');
            // A path without a comma cannot supply both names, so the method logs and throws
            // instead of returning partial output.
            if (hostPathParts.Length >= 2)
            {
                strChannelName = (hostPathParts[hostPathParts.Length - 1]).Trim();
                String strDeviceName = ((hostPathParts[hostPathParts.Length - 2])).Trim();
                strNodeName = strDeviceName + ", " + strChannelName;
            }
            else
            {
                _logger?.Log(new FDICommServer.Common.CommServerLogEntry("GenericFdiCommServer::GetChannelInfo(): (-) ERROR - If device name or/and channel name contain ',' character, please remove the ',' character. The host path is " + hostPath, "FDI Method", TraceEventType.Error));
                throw new Exception("If device name or/and channel name contain ',' character, please remove the ',' character");
            }
        }

        /// <summary>
        /// Returns a handler for the device on hostPath, creating it at most once per node name and
        /// reusing the cached one afterwards. It returns null when no handler type matches the
        /// channel or the device node is not found in the browsed list. The exception
        /// SeperateHostPath throws for a path without a comma is not caught here.
        /// </summary>
        private IProtocolHandler FindProtocolHandler(string hostPath)
        {
            int serverCommNodeIndex;
            List<ReferenceDescription> fdiParameterSetList;
            IProtocolHandler commProtocolHandler;

            string strNodeName;
            string strChannelName;
            SeperateHostPath( hostPath, out strNodeName, out strChannelName);
            commProtocolHandler = null;


            // The cache check, creation and Add happen under one lock. Concurrent callers for the
            // same node therefore see the first handler instead of adding a second one under the
            // same key.
            lock (_connectionLockTarget)
            {
                // A handler is built only when communication devices are known and none is cached
                // for this node. If ServerCommunicationDevices is empty, control falls to the
                // cache lookup below, which logs and returns null for an uncached node.
                if (ServerCommunicationDevices.Count > 0 && (this._protocolHandlers.Count == 0 || !this._protocolHandlers.ContainsKey(strNodeName)))
                {
                    ProtocolHandlerInfo protocolHandlerInfo = new ProtocolHandlerInfo();
                    protocolHandlerInfo.serverCommProtocolHandler = ServerCommunicationDevices[strNodeName];

                    // The predicate on ProtocolHandlerInfo locates this communication device's
                    // node in the browsed list; -1 means it is absent.
                    serverCommNodeIndex = _serverNodeRefDescList.FindIndex(protocolHandlerInfo.FindProtocolOnServer);

                    // The handler gets the communication device's part of the browsed list: the
                    // device node, then the MethodSets and methods browsed below it, up to the next
                    // device.
                    if (serverCommNodeIndex >= 0)
                    {
                        fdiParameterSetList = _serverNodeRefDescList.Skip(serverCommNodeIndex).TakeWhile((node, index) => index == 0 || node.NodeClass == NodeClass.Method || node.BrowseName.Name == "MethodSet").ToList();

                        // A substring of the channel name picks the protocol, and FF H1 handlers
                        // also receive _deviceCommSettings. Any other channel leaves
                        // commProtocolHandler null and goes to the error branch.
                        if (strChannelName.Contains("PROFINETDeviceType"))
                        {
                            commProtocolHandler = new Fdi.Profinet.ProfinetFdiCommServer(_logger, fdiParameterSetList, _opcuaClientWrapper);
                        }
                        else if (strChannelName.Contains("PROFIBUSDeviceType"))
                        {
                            commProtocolHandler = new Fdi.Profibus.ProfibusFdiCommServer(_logger, fdiParameterSetList, _opcuaClientWrapper);
                        }
                        else if (strChannelName.Contains("FFH1DeviceType"))
                        {
                            commProtocolHandler = new Fdi.FF_H1.FF_H1FdiCommServer(_logger, fdiParameterSetList, _opcuaClientWrapper, _deviceCommSettings);
                        }

                        if (commProtocolHandler != null)
                        {
                            // Caching under the node name lets later calls for the same device
                            // skip the browse slice and the construction.
                            this._protocolHandlers.Add(strNodeName, commProtocolHandler);
                            return commProtocolHandler;
                        }
                        else
                        {
                            _logger?.Log(new FDICommServer.Common.CommServerLogEntry(hostPath, "GenericFdiCommServer::FindProtocolHandler(): ERROR - no FDI handler is created for " + strChannelName, "FDI Method", TraceEventType.Error));
                            return null;
                        }
                    }
                    else
                    {
                        _logger?.Log(new FDICommServer.Common.CommServerLogEntry(hostPath, "GenericFdiCommServer::FindProtocolHandler(): ERROR - no node list is found for " + strChannelName, "FDI Method", TraceEventType.Error));
                        return null;
                    }
                }

                // Reached when a handler is already cached, or when no communication devices are
                // known.
                if (!(this._protocolHandlers.TryGetValue(strNodeName, out IProtocolHandler cachedProtocolHandler)))
                {
                    _logger?.Log(new FDICommServer.Common.CommServerLogEntry(hostPath, "GenericFdiCommServer::FindProtocolHandler(): ERROR - no protocol handler is found for " + strNodeName, "FDI Method", TraceEventType.Error));
                    return null;
                }

                commProtocolHandler = cachedProtocolHandler;
            }

            return commProtocolHandler;
        }
      }

}

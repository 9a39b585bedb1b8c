/*
 * Looks up OPC UA nodes in the cached flat list of reference descriptions held in
 * _serverNodeRefDescList. One method finds a method node by display name, either from the start of
 * the list or from a channel's communication device object onward. It then walks backward to the
 * nearest preceding object browsed as "MethodSet" and takes that as the method's parent. The other
 * method copies every Variable-class entry into a new list. Both read the shared list while
 * holding _opcuaClientWrapperLockTarget, and the backward walk relies on the list placing a parent
 * before the nodes beneath it.
 */
#region Unmerged Usings
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
#endregion
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// Generic FDI CommServer
    /// </summary>
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region Private Methods

        /// <summary>
        /// Gets the method (method ID) and method parent (parent ID) from server node reference description list.
        /// </summary>
        /// <param name="p_MethodName">FDI method name</param>
        /// <param name="p_ChannelId">Channel ID</param>
        /// <param name="p_MethodId">[out] FDI method ID</param>
        /// <param name="p_MethodParentId">[out] FDI method parent ID</param>
        /// <returns>True, if method ID and parent ID is found; False, otherwise</returns>
        private bool GetMethodNParentFromRefDescList(string p_MethodName, string p_ChannelId, out Opc.Ua.NodeId p_MethodId, out Opc.Ua.NodeId p_MethodParentId)
        {
            // Both outputs start as NodeId.Null, so a caller that gets false sees Null unless a
            // method ID was found before the parent search failed.
            bool retVal = false;
            p_MethodId = Opc.Ua.NodeId.Null;
            p_MethodParentId = Opc.Ua.NodeId.Null;

            // With no cached list, the method returns false without taking the lock.
            if (this._serverNodeRefDescList != null)
            {
                // The lock covers the whole search, so the indices found below are used against
                // the list while the lock is still held.
                lock (this._opcuaClientWrapperLockTarget)
                {
                    int methodIndex = -1;

                    // A null or empty channel means a search from index 0, where the first Method
                    // entry with a matching DisplayName wins even if the name occurs again later.
                    if (string.IsNullOrEmpty(p_ChannelId))
                    {
                        //find the method id
                        methodIndex = this._serverNodeRefDescList.FindIndex(
                            (item) =>
                            (item.NodeClass == Opc.Ua.NodeClass.Method) && (item.DisplayName == p_MethodName));

                        if (methodIndex >= 0)
                        {
                            p_MethodId = (Opc.Ua.NodeId)this._serverNodeRefDescList[methodIndex].NodeId;
                            retVal = true;
                            var loggableMsgEntry = new CommServerLogEntry(
                                p_MethodName,
                                "GenericFdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + p_MethodId,
                                "FDI Method",
                                TraceEventType.Information);
                            _logger?.Log(loggableMsgEntry);
                        }
                    }
                    else
                    {
                        // Returning from inside the lock is fine because the lock statement
                        // releases it; both outputs are still Null here.
                        if (this.ServerCommunicationDevices == null || this.ServerCommunicationDevices.Count == 0)
                        {
                            return false;
                        }

                        //look for the specified channel
                        var channelId = this.ServerCommunicationDevices[p_ChannelId];
                        // The channel is the communication device node that p_ChannelId maps to.
                        int channelIndex = this._serverNodeRefDescList.FindIndex(
                            (item) =>
                            ((item.NodeClass == Opc.Ua.NodeClass.Object) &&
                            (item.NodeId == channelId)));

                        // The method search starts at the channel's own index and runs to the end
                        // of the list, so it can match a method that lies after later entries.
                        if (channelIndex >= 0)
                        {
                            //find the method id below the channel
                            methodIndex = this._serverNodeRefDescList.FindIndex(channelIndex,
                                (item) =>
                                (item.NodeClass == Opc.Ua.NodeClass.Method) && (item.DisplayName == p_MethodName));

                            if (methodIndex >= 0)
                            {
                                p_MethodId = (Opc.Ua.NodeId)this._serverNodeRefDescList[methodIndex].NodeId;
                                retVal = true;
                                var loggableMsgEntry = new CommServerLogEntry(
                                    p_MethodName,
                                    "GenericFdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + p_MethodId,
                                    "FDI Method",
                                    TraceEventType.Information);
                                _logger?.Log(loggableMsgEntry);
                            }
                        }
                        else
                        {
                            //channel ID is not found
                            var LoggableMsgEntry = new CommServerLogEntry(
                                p_MethodName,
                                string.Format("Channel ID '{0}' not found in reference list.", channelId),
                                "FDI Method",
                                TraceEventType.Warning);
                            // The warning shows the mapped device node, not the p_ChannelId key
                            // passed in, and retVal stays false, so the parent search is skipped.
                            _logger?.Log(LoggableMsgEntry);
                        }
                    }

                    //--find the method parent
                    if (retVal)
                    {
                        // The result is reset so that true means both IDs were found; if no
                        // MethodSet parent turns up, false is returned but p_MethodId keeps the
                        // found method ID.
                        retVal = false;
                        try
                        {
                            // For example, with the method at index 7 and a MethodSet object at
                            // index 4, the loop checks indices 6, 5 and 4 and stops at 4, so the
                            // nearest preceding MethodSet is taken.
                            int startIndex = methodIndex - 1; //start search from 1 step back
                            Opc.Ua.ReferenceDescription parent;
                            while (startIndex >= 0)
                            {
                                parent = this._serverNodeRefDescList[startIndex];
                                // Only the name part of BrowseName is compared, so the namespace
                                // index plays no part, and a non-Object entry named MethodSet is
                                // passed over.
                                if ((parent.BrowseName.Name == "MethodSet") &&
                                    (parent.NodeClass == Opc.Ua.NodeClass.Object))
                                {
                                    //this is parent
                                    p_MethodParentId = (Opc.Ua.NodeId)parent.NodeId;

                                    var loggableMsgEntry = new CommServerLogEntry(
                                           p_MethodName,
                                           string.Format("GenericFdiCommServer::GetMethodNParentFromRefDescList(): method parent ID = {0}", p_MethodParentId),
                                           "FDI Method",
                                           TraceEventType.Information);
                                    _logger?.Log(loggableMsgEntry);
                                    retVal = true;
                                    break;
                                }
                                startIndex--; //go one step back
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception during the walk, such as a null BrowseName on an entry,
                            // is only logged; retVal stays false and p_MethodParentId stays Null.
                            _logger?.Log(new CommServerLogEntry(
                                p_MethodName,
                                "Exception while finding parent node: " + ex.Message,
                                "FDI Method",
                                TraceEventType.Error));
                        }
                    }
                }
            }
            else
            {
                retVal = false;
            }

            // True only when both the method and its MethodSet parent were found.
            return retVal;
        }

        /// <summary>
        /// Gets the variable reference description list
        /// </summary>
        /// <returns>Variable reference description list</returns>
        List<Opc.Ua.ReferenceDescription> GetVariableReferenceDescriptionList()
        {
            // Null is returned when no cached list exists, which callers can tell apart from an
            // empty list returned when the cache holds no variables.
            List<Opc.Ua.ReferenceDescription> VariableReferenceDescriptionList = null;

            lock (this._opcuaClientWrapperLockTarget)
            {
                if (this._serverNodeRefDescList != null)
                {
                    // The new list holds the same ReferenceDescription objects in the cache's
                    // order, so callers can enumerate it after the lock is released.
                    VariableReferenceDescriptionList = new List<Opc.Ua.ReferenceDescription>();

                    foreach (Opc.Ua.ReferenceDescription refDescItem in this._serverNodeRefDescList)
                    {
                        if (refDescItem.NodeClass == Opc.Ua.NodeClass.Variable)
                        {
                            VariableReferenceDescriptionList.Add(refDescItem);
                        }
                    }
                }
                else
                {
                    // This entry uses the constructor without a method-name argument, because the
                    // failure concerns the whole cache and not one method.
                    var loggableMsgEntry = new CommServerLogEntry(
                        "GenericFdiCommServer::GetVariableReferenceDescriptionList(): (-) ERROR - Node reference description list not available",
                        "FDI Method",
                        TraceEventType.Error);

                    _logger?.Log(loggableMsgEntry);
                }
            }

            return VariableReferenceDescriptionList;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using Fdi.Frame;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Status;
using Xunit;

namespace UipHosting.Tests
{
    /// <summary>Nodes found by the full relative path the UIP host addresses them with from the root node.</summary>
    internal class PathSpace : IAddressSpace
    {
        private readonly Dictionary<string, INode> byPath = new Dictionary<string, INode>();
        private readonly Dictionary<NodeId, INode> byId = new Dictionary<NodeId, INode>();

        public PathSpace(INode root)
        {
            RootNode = root;
            byId[root.NodeId] = root;
        }

        public INode RootNode { get; }

        public void Add(string path, INode node)
        {
            byPath[path.Trim('/')] = node;
            byId[node.NodeId] = node;
        }

        public INode GetNode(NodeRelativePath nodeRelativePath, CallContext callContext)
        {
            var path = nodeRelativePath.RelativePath.Trim('/');
            if (path.Length == 0)
            {
                return GetNode(nodeRelativePath.NodeId);
            }
            if (!byPath.TryGetValue(path, out var node))
            {
                throw new StatusException(new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.NodeNotFound, Velledex.CCS.Common.Status.StatusType.Bad, false), "no node " + path);
            }
            return node;
        }

        public INode GetNode(NodeId nodeId) => byId[nodeId];

        public INode GetNode(SystemId systemId)
        {
            foreach (var node in byId.Values)
            {
                if (node is IAccessControlNode device && device.SystemId == systemId)
                {
                    return node;
                }
            }
            throw new StatusException(new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.InformationModelNotFound, Velledex.CCS.Common.Status.StatusType.Bad, false), "no device " + systemId);
        }
    }

    /// <summary>The frame's trace, kept for the test's messages.</summary>
    internal class ListTrace : ITrace
    {
        public readonly List<string> Lines = new List<string>();
        public void TraceEvent(TraceEventTypes eventType, string source, string message) { lock (Lines) Lines.Add(eventType + " " + source + ": " + message); }
        public void TraceData(TraceEventTypes eventType, string source, string message, params object[] data) { lock (Lines) Lines.Add(eventType + " " + source + ": " + message + " " + string.Join(" ", data)); }
    }

    internal static class Done
    {
        public static void Wait(IAsyncResult asyncResult) =>
            Assert.True(asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "the operation did not complete");
    }
}

/*
 * Extension methods over an OPC UA client Session for the service tests; each wraps one service
 * call for a single node and returns its first result. Find and FindStartingWith walk forward
 * references by browse name, with one Browse per step. Method calls pair with ServiceError, which
 * asserts the call itself was good and returns the last output argument. ScanUntilDone repeats
 * Scan while it answers ScanAgain and fails the test after a minute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Client;
using Velledex.Modbus.CommManager;
using Xunit;

namespace MideTix.Tests
{
    /// <summary>Browse, Read, Write and Call as an OPC UA client does them, finding nodes by browse name.</summary>
    internal static class ClientHelpers
    {
        public static ReferenceDescriptionCollection Browse(this Session session, NodeId nodeId)
        {
            // A single BrowseDescription with default settings; a bad status fails the test and
            // names the node and the status.
            BrowseResult result = session.Browse(new BrowseDescriptionCollection { new BrowseDescription { NodeId = nodeId } })[0];
            Assert.True(StatusCode.IsGood(result.StatusCode), "browse " + nodeId + ": " + result.StatusCode);
            return result.References;
        }

        /// <summary>Follows forward references by browse name from a node ("ModbusCommunicationServer", "ParameterSet", ...).</summary>
        public static NodeId Find(this Session session, NodeId start, params string[] path)
        {
            NodeId current = start;
            foreach (string name in path)
            {
                // Only forward references count. The first with an exactly equal name wins, so
                // with duplicate names the server's listing order decides.
                ReferenceDescription reference = session.Browse(current).FirstOrDefault(r => r.IsForward && r.BrowseName != null && r.BrowseName.Name == name);
                Assert.True(reference != null, name + " not found under " + current);
                // Takes the plain NodeId inside the ExpandedNodeId for the next step.
                current = reference.NodeId.InnerNodeId;
            }
            return current;
        }

        public static NodeId FindStartingWith(this Session session, NodeId start, string prefix)
        {
            // Ordinal prefix match, for nodes whose browse name continues past a known start such
            // as "MBTCPChannel 1-sim".
            ReferenceDescription reference = session.Browse(start).FirstOrDefault(r => r.IsForward && r.BrowseName != null && r.BrowseName.Name.StartsWith(prefix, StringComparison.Ordinal));
            Assert.True(reference != null, prefix + " not found under " + start);
            return reference.NodeId.InnerNodeId;
        }

        public static CallMethodResult Call(this Session session, NodeId objectId, NodeId methodId, params object[] inputs)
        {
            // Each input becomes a Variant in the order given, which must match the method's input
            // arguments.
            var request = new CallMethodRequest { ObjectId = objectId, MethodId = methodId, InputArguments = new VariantCollection(inputs.Select(i => new Variant(i))) };
            CallMethodResultCollection results;
            DiagnosticInfoCollection diagnostics;
            session.Call(null, new CallMethodRequestCollection { request }, out results, out diagnostics);
            return results[0];
        }

        public static DataValue Read(this Session session, NodeId nodeId)
        {
            DataValueCollection values;
            DiagnosticInfoCollection diagnostics;
            // maxAge 0 asks for a current value rather than a cached one; only the Value attribute
            // is read.
            session.Read(null, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = nodeId, AttributeId = Attributes.Value } }, out values, out diagnostics);
            return values[0];
        }

        public static StatusCode Write(this Session session, NodeId nodeId, object value)
        {
            StatusCodeCollection results;
            DiagnosticInfoCollection diagnostics;
            // The value is sent with Good status and the current UTC time as its source timestamp.
            var write = new WriteValue { NodeId = nodeId, AttributeId = Attributes.Value, Value = new DataValue(value, StatusCodes.Good, DateTime.UtcNow) };
            session.Write(null, new WriteValueCollection { write }, out results, out diagnostics);
            return results[0];
        }

        /// <summary>Calls Scan on a channel's MethodSet until the background scan has finished (no more ScanAgain).</summary>
        public static CallMethodResult ScanUntilDone(this Session session, NodeId methodSet)
        {
            NodeId scan = session.Find(methodSet, "Scan");
            var watch = Stopwatch.StartNew();
            CallMethodResult scanned;
            // ScanAgain means the background scan is still running; any other error code ends the
            // loop and is returned to the caller.
            while ((scanned = session.Call(methodSet, scan)).ServiceError() == (int)ScanServiceErrorCode.ScanAgain)
            {
                // Gives up after 60 seconds, checked between the 50 ms pauses.
                Assert.True(watch.ElapsedMilliseconds < 60000, "scan did not finish");
                Thread.Sleep(50);
            }
            return scanned;
        }

        /// <summary>The ServiceError output (the last output argument) of an FDI method.</summary>
        public static int ServiceError(this CallMethodResult result)
        {
            Assert.True(StatusCode.IsGood(result.StatusCode), "call failed: " + result.StatusCode);
            // The cast assumes the last output argument holds an Int32.
            return (int)result.OutputArguments.Last().Value;
        }
    }
}

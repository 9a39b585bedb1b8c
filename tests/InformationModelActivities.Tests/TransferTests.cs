/*
 * Tests the transfer path for HART and the Ff profile. One end-to-end test starts DeviceHost's
 * stack and sends command 0 through ActivityManager, the executor, the dispatcher and the protocol
 * resolver to the simulated device. The other tests call TransferActivity, the HART handler, the
 * Ff converter and ProtocolResolver directly. Requests are built by SendData, replies are parsed
 * back with XElement, and failures are checked by the status code carried in a StatusException or
 * in the result's status.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelActivities.Tests
{
    /// <summary>
    /// Transfer (direct access) of a HART command: the transfer XML becomes a HART request for the device and the
    /// device's reply becomes receiveData XML; the protocol handlers' conversion rules.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// The namespaces are taken from the handlers, so the XML built here is in the namespace
        /// each handler reads; sending the Ff namespace to the HART handler is one of the refused
        /// cases.
        /// </summary>
        private static readonly XNamespace Hart = HartProtocolHandler.HartNamespace;
        private static readonly XNamespace Ff = FfTransferMessageConverter.ProfileNamespace;

        /// <summary>
        /// Wraps the attributes in transfer/sendData under the given namespace; for example,
        /// SendData(Hart, COMMAND=3, REQUEST=0A1B) gives a transfer element with a single sendData
        /// carrying those two attributes.
        /// </summary>
        private static string SendData(XNamespace ns, params object[] attributes) =>
            new XElement(ns + "transfer", new XElement(ns + "sendData", attributes)).ToString();

        /// <summary>
        /// ActivityManager.BeginTransfer on DeviceHost's stack: the simulated HART device PT-301 answers command 0
        /// (identity) and the reply comes back as receiveData with the command, response code and device data.
        /// </summary>
        [Fact]
        public void Transfer_SendsTheHartCommandToTheDeviceAndGivesItsReplyAsReceiveData()
        {
            // Each run gets its own temporary folder for the stack's log files, and the finally
            // block removes it.
            var dir = Path.Combine(Path.GetTempPath(), "InformationModelActivities.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Settings are read from DeviceHost.settings.xml next to the test binaries; only the
            // log folder is overridden.
            var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            settings.LogFolder = dir;
            var stack = new DeviceStack(settings);
            // Start is called before the try, so if it throws, Shutdown is never reached.
            stack.Start();
            try
            {
                var operatorUser = new TestUser();
                var context = new CallContext(operatorUser, "en", 0, "operator");
                var device = new TestDeviceNode("PT-301", operatorUser);
                var space = new NodeTable(device);
                var logger = new RecordingLogger();
                // The resolver gets both builders and the stack's device information, so PT-301's
                // protocol is looked up in the stack and selects the HART handler.
                var protocols = new ProtocolResolver(new IRequestBuilder[] { new HartProtocolHandler(new DotNetWrapper()), new FfTransferMessageConverter() }, stack.DeviceInformation);
                // The stack's configuration settings and communication manager let the request
                // reach the simulated device; no subscription manager is passed.
                var table = Activities.Dispatcher(space, logger, null, stack.ConfigurationSettings, stack.CommunicationBootstrapper.CommunicationManager, protocols);
                // Because the using block ends inside the try, the pool is disposed before the
                // stack shuts down.
                using (var pool = new Pool(logger))
                {
                    // ActivityManager hands the transfer to ActivityExecutor, which builds the
                    // activity through the dispatcher and runs it on the pool;
                    // DeviceActivityStarter gets the same address space.
                    var manager = new ActivityManager(space, new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger), logger);
                    // The caller is the operator who also owns the device lock, so the lock check
                    // passes; command 0 is sent with an empty REQUEST at path "/".
                    var specifier = new TransferSpecifier(device.NodeId, "/", context, SendData(Hart, new XAttribute("COMMAND", "0"), new XAttribute("REQUEST", "")), device.SystemId);

                    // The callback does nothing; completion is awaited through the wait handle,
                    // and EndTransfer then collects the result.
                    var pending = manager.BeginTransfer(specifier, _ => { }, null);
                    Wait.For(pending);
                    TransferResult result = manager.EndTransfer(pending);

                    Assert.True(result.Status.IsSuccessful, result.Status.ToString());
                    var reply = XElement.Parse(result.ReceiveData);
                    Assert.Equal(Hart + "receiveData", reply.Name);
                    Assert.Equal("0", reply.Attribute("COMMAND").Value);
                    // REPLY is hex; once decoded, byte 0 is the response code and byte 1 the
                    // device status (as the handler test below shows), so the command data begins
                    // at byte 2.
                    var bytes = TransferXmlHelper.HexToBytes(reply.Attribute("REPLY").Value);
                    Assert.Equal(0, bytes[0]);         // response code
                    Assert.Equal(0xFE, bytes[2]);      // command 0's data starts with 254
                    // This checks that a body came back beyond the leading bytes, not its exact
                    // length.
                    Assert.True(bytes.Length > 12);
                }
            }
            finally
            {
                stack.Shutdown();
                // A folder that is still held open is left behind rather than failing the test.
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void Transfer_ByAUserWhoDoesNotHoldTheDeviceLock_IsRefusedBeforeAnythingIsSent()
        {
            // The lock owner and the caller are two separate TestUser instances, so reference
            // equality treats them as different users.
            var device = new TestDeviceNode("PT-301", new TestUser());
            var space = new NodeTable(device);
            var logger = new RecordingLogger();
            var specifier = new TransferSpecifier(device.NodeId, "/", new CallContext(new TestUser(), "en", 0, "other"),
                SendData(Hart, new XAttribute("COMMAND", "0"), new XAttribute("REQUEST", "")), device.SystemId);
            // The activity is built with null services; the test expects the lock check to finish
            // the activity before any of them is used.
            var activity = new TransferActivity(space, specifier, null, logger, null, null, null);
            TransferResult result = null;
            // The assertions right after Invoke expect Finished to have fired by then.
            activity.Finished += (s, e) => result = (TransferResult)e.GetValue().Result;

            activity.Invoke();

            Assert.NotNull(result);
            Assert.Equal(StatusCodes.InformationModelStatus.NotLockOwner, result.Status.StatusData);
            Assert.Null(result.Node);
        }

        [Fact]
        public void HartHandler_ReadsCommandAndRequestBytes_AndRefusesTransferXmlItCannotRead()
        {
            var handler = new HartProtocolHandler(new DotNetWrapper());

            // The hex in REQUEST becomes bytes two characters at a time: "0A1B" gives 0x0A, 0x1B.
            var request = (HartRequestData)handler.CreateRequest(SendData(Hart, new XAttribute("COMMAND", "3"), new XAttribute("REQUEST", "0A1B")), 1);

            Assert.Equal(3, request.HartCommand);
            Assert.Equal(new byte[] { 0x0A, 0x1B }, request.RequestData);
            // Every malformed input must surface as a StatusException with InvalidTransferData,
            // including a transfer that holds two sendData elements.
            foreach (var bad in new[]
            {
                SendData(Hart, new XAttribute("COMMAND", "3")),                                        // no REQUEST
                SendData(Hart, new XAttribute("COMMAND", "300"), new XAttribute("REQUEST", "")),       // no HART command number
                SendData(Hart, new XAttribute("COMMAND", "3"), new XAttribute("REQUEST", "0A1")),      // odd hex
                SendData(Ff, new XAttribute("COMMAND", "3"), new XAttribute("REQUEST", "")),           // another profile
                new XElement(Hart + "transfer", new XElement(Hart + "sendData", new XAttribute("COMMAND", "1"), new XAttribute("REQUEST", "")),
                    new XElement(Hart + "sendData", new XAttribute("COMMAND", "2"), new XAttribute("REQUEST", ""))).ToString()
            })
            {
                var error = Assert.Throws<StatusException>(() => handler.CreateRequest(bad, 1));
                Assert.Equal(StatusCodes.InformationModelStatus.InvalidTransferData, error.Status.StatusData);
            }
        }

        [Fact]
        public void HartHandler_ReplyCarriesResponseCodeAndDeviceStatusBeforeTheData_EvenWithoutData()
        {
            var handler = new HartProtocolHandler(new DotNetWrapper());

            // The REPLY is the two status arguments followed by the data: 0x00, then 0x40, then 01
            // FF, giving "004001FF".
            var withData = XElement.Parse(handler.ReadResponse(new HartResponseData(48, 0x00, 0x40, new byte[] { 0x01, 0xFF }, 0)));
            // With null data only the two status bytes remain: 0x40 and 0x00 give "4000".
            var withoutData = XElement.Parse(handler.ReadResponse(new HartResponseData(48, 0x40, 0x00, null, 0)));

            Assert.Equal("48", withData.Attribute("COMMAND").Value);
            Assert.Equal("004001FF", withData.Attribute("REPLY").Value);
            Assert.Equal("4000", withoutData.Attribute("REPLY").Value);
        }

        [Fact]
        public void FfConverter_ReadsReadWriteAndGetOdOperations_AndRefusesOthers()
        {
            var converter = new FfTransferMessageConverter();

            // OD_INDEX and OD_SUB_INDEX are decimal text read into unsigned fields, so "1030" and
            // "2" become 1030u and 2u.
            var read = (FfReadParamRequest)converter.CreateRequest(SendData(Ff, new XAttribute("OPERATION", "READ"), new XAttribute("OD_INDEX", "1030"), new XAttribute("OD_SUB_INDEX", "2")), 5);
            // DATA is hex, so "42C80000" becomes four bytes.
            var write = (FfWriteParamRequest)converter.CreateRequest(SendData(Ff, new XAttribute("OPERATION", "WRITE"), new XAttribute("OD_INDEX", "1030"), new XAttribute("OD_SUB_INDEX", "0"), new XAttribute("DATA", "42C80000")), 5);

            Assert.Equal(1030u, read.ObjectIndex);
            Assert.Equal(2u, read.SubIndex);
            Assert.Equal(new byte[] { 0x42, 0xC8, 0, 0 }, write.RequestData);
            // GETOD needs no index attributes.
            Assert.IsType<FfGetOdRequest>(converter.CreateRequest(SendData(Ff, new XAttribute("OPERATION", "GETOD")), 5));
            // An unknown operation, READ without OD_SUB_INDEX and WRITE without DATA all raise
            // ERR_FF_INVALID_TRANSFER_REQUEST.
            foreach (var bad in new[]
            {
                SendData(Ff, new XAttribute("OPERATION", "ERASE"), new XAttribute("OD_INDEX", "1"), new XAttribute("OD_SUB_INDEX", "0")),
                SendData(Ff, new XAttribute("OPERATION", "READ"), new XAttribute("OD_INDEX", "1")),
                SendData(Ff, new XAttribute("OPERATION", "WRITE"), new XAttribute("OD_INDEX", "1"), new XAttribute("OD_SUB_INDEX", "0"))
            })
            {
                var error = Assert.Throws<StatusException>(() => converter.CreateRequest(bad, 5));
                Assert.Equal(StatusCodes.InformationModelStatus.ERR_FF_INVALID_TRANSFER_REQUEST, error.Status.StatusData);
            }
        }

        [Fact]
        public void FfConverter_ReplyCarriesDataAndOnlyAnErrorClassAddsTheResponseCode()
        {
            var converter = new FfTransferMessageConverter();

            // With zeros in the first two arguments, no ResponseCode element is added, and DATA is
            // the hex of the data, "42C8".
            var good = XElement.Parse(converter.ReadResponse(new FfResponseData(0, 0, 0, new byte[] { 0x42, 0xC8 })));
            // With null data there is no DATA attribute, and the nonzero error class adds a
            // ResponseCode element.
            var failed = XElement.Parse(converter.ReadResponse(new FfResponseData(5, 3, 7, null)));

            Assert.Equal("42C8", good.Attribute("DATA").Value);
            Assert.Null(good.Element(Ff + "ResponseCode"));
            Assert.Null(failed.Attribute("DATA"));
            var code = failed.Element(Ff + "ResponseCode");
            // ErrorClass is the first two arguments read as one UInt16 through BitConverter; on a
            // little-endian machine, 5 and 3 give 3*256+5 = 773.
            Assert.Equal(BitConverter.ToUInt16(new byte[] { 5, 3 }, 0).ToString(), code.Attribute("ErrorClass").Value);
            Assert.Equal("7", code.Attribute("AdditionalCode").Value);
        }

        [Fact]
        public void ProtocolResolver_ChoosesTheBuilderOfTheDevicesProtocol_AndReportsAFailedLookup()
        {
            var hart = new HartProtocolHandler(new DotNetWrapper());
            var ff = new FfTransferMessageConverter();
            var notFound = new Status(StatusCodes.InformationModelStatus.InformationModelNotFound, StatusType.Bad, false);
            // Protocols keyed by system id text: PT-301 is HART, FT-302 is fieldbus, and X-1 is a
            // failed lookup.
            var devices = new DeviceProtocols
            {
                ["PT-301"] = new GetProtocolResult(new Status(null, StatusType.Good, true), new HartProtocol(7)),
                ["FT-302"] = new GetProtocolResult(new Status(null, StatusType.Good, true), new FieldbusProtocol()),
                ["X-1"] = new GetProtocolResult(notFound, null)
            };
            var resolver = new ProtocolResolver(new IRequestBuilder[] { hart, ff }, devices);

            Assert.Same(hart, resolver.GetRequestBuilder(new SystemId("PT-301")));
            Assert.Same(ff, resolver.GetRequestBuilder(new SystemId("FT-302")));
            // The lookup's own status object is what gets thrown, so Assert.Same holds.
            Assert.Same(notFound, Assert.Throws<StatusException>(() => resolver.GetRequestBuilder(new SystemId("X-1"))).Status);
            // Two builders for the same protocol are refused at construction with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new ProtocolResolver(new IRequestBuilder[] { hart, new HartProtocolHandler(new DotNetWrapper()) }, devices));
        }

        private class DeviceProtocols : System.Collections.Generic.Dictionary<string, GetProtocolResult>, IDeviceInformationService
        {
            /// <summary>
            /// The lookup uses the system id's ToString, so the keys must equal that text; an
            /// unknown id throws KeyNotFoundException from the indexer.
            /// </summary>
            public GetProtocolResult GetProtocol(SystemId systemId) => this[systemId.ToString()];
            public GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId) => throw new NotSupportedException();
        }
    }
}

/*
 * Exercises the running communication server end to end through OPC UA client sessions, finding
 * nodes by browse name below the Objects folder. Each test connects with a client certificate and
 * optional user identity, then calls methods or reads and writes ParameterSet variables. Channel
 * work follows a fixed order: Initialize on the server's MethodSet, Scan on the channel until it
 * finishes, then Connect, Transfer and Disconnect through the channel's ServiceProvider MethodSet
 * under one relation id. Configuration changes are checked twice, in the address space and in the
 * saved configuration file. All three classes share one collection, so they run one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Client;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Configuration;
using Xunit;

namespace MideTix.Tests
{
    /// <summary>
    /// Parallelization is off for this collection, so it also runs apart from every other
    /// collection; all three classes use the same static certificate folder and configuration file
    /// of ServiceProcess.
    /// </summary>
    [CollectionDefinition("MideTix service", DisableParallelization = true)]
    public class ServiceCollection
    {
    }

    /// <summary>Start and stop of the service: configuration, certificate, address space, endpoint, Ctrl+C.</summary>
    [Collection("MideTix service")]
    public class StartStopTests
    {
        [Fact]
        public void StartsWithCertificateAndChannelNodesAndStopsOnCtrlC()
        {
            using (var service = new ServiceProcess())
            {
                // The server's own certificate is picked from the trusted certificates by its
                // subject prefix; Single fails the test if none or more than one matches.
                X509Certificate2 serverCertificate = Directory.GetFiles(ServiceProcess.TrustedCertificates).Select(f => new X509Certificate2(f))
                    .Single(c => c.Subject.StartsWith("CN=ModbusCommServer", StringComparison.Ordinal));

                using (Session session = service.Connect(ServiceProcess.ClientCertificate))
                {
                    // Equal thumbprints show the session really talks to the server that holds
                    // that certificate.
                    Assert.Equal(serverCertificate.Thumbprint, session.ServerCertificate.Thumbprint);
                    NodeId server = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer");
                    NodeId channel = session.FindStartingWith(server, "MBTCPChannel 1-sim");
                    // Only forward references are compared, so inverse references returned by
                    // Browse don't count; sorting makes the check independent of browse order.
                    Assert.Equal(new[] { "MethodSet", "ServiceProvider" }, session.Browse(channel).Where(r => r.IsForward).Select(r => r.BrowseName.Name).OrderBy(n => n));
                    session.Close();
                }

                // Stop has to return 0 and the captured log has to contain the node manager's
                // shutdown entry, so a stop that skips the address-space shutdown fails the test.
                Assert.Equal(0, service.Stop());
                Assert.Contains("FdiDataAccessNodeManager::ShutDown:(-)", service.Log);
            }
        }
    }

    /// <summary>The RTU channel's job: Scan and Transfer over a serial line (a pty pair) to a simulated RTU slave.</summary>
    [Collection("MideTix service")]
    public class RtuChannelTests
    {
        [Fact]
        public void ScanAndTransferReachTheSimulatedRtuSlave()
        {
            using (var service = new ServiceProcess(rtuChannel: true))
            {
                // Registers 10 and 11 get known words before connecting; read high byte first they
                // give 12 34 AB CD.
                service.RtuSlave.HoldingRegisters[10] = 0x1234;
                service.RtuSlave.HoldingRegisters[11] = 0xABCD;
                using (Session session = service.Connect(ServiceProcess.ClientCertificate))
                {
                    NodeId server = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer");
                    NodeId channel = session.FindStartingWith(server, "MBRTUChannel 1-line");
                    NodeId methodSet = session.Find(channel, "MethodSet");
                    // The provider's methods sit one level deeper, in a MethodSet below
                    // ServiceProvider, while Scan sits directly in the channel's MethodSet.
                    NodeId providerSet = session.Find(channel, "ServiceProvider", "MethodSet");
                    // Initialize on the server comes before every channel call; a service error of
                    // 0 means success.
                    Assert.Equal(0, session.Call(server, session.Find(server, "MethodSet", "Initialize")).ServiceError());

                    // ScanUntilDone repeats Scan until the background scan stops asking to be
                    // called again; the first output argument is the scanned network as XML.
                    CallMethodResult scanned = session.ScanUntilDone(methodSet);
                    Assert.Equal(0, scanned.ServiceError());
                    var network = (XmlElement)scanned.OutputArguments[0].Value;
                    // Exactly one connection point, at address 2, must be found.
                    Assert.Equal(new[] { "2" }, network.SelectNodes("ConnectionPoint/@Address").Cast<XmlNode>().Select(a => a.Value));

                    // The client picks the relation id; Connect binds it to the device address
                    // given as ASCII bytes, and Transfer and Disconnect name the connection by the
                    // same id.
                    byte[] relation = { 0x10, 0x02 };
                    Assert.Equal(0, session.Call(providerSet, session.Find(providerSet, "Connect"), relation, Encoding.ASCII.GetBytes("2")).ServiceError());
                    // Function 3 reads two registers from address 10; there is no request data, no
                    // request type and two response types of two bytes each.
                    CallMethodResult read = session.Call(providerSet, session.Find(providerSet, "Transfer"), relation,
                        "FUNCTION=\"3\" READ_ADDRESS=\"10\" READ_COUNT=\"2\"", new byte[0], ServiceTests.EddTypes(0), ServiceTests.EddTypes(2));
                    Assert.Equal(0, read.ServiceError());
                    Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, read.OutputArguments[0].Value);
                    session.Close();
                }
            }
        }
    }

    /// <summary>FDI methods, ParameterSet and access checks against one running service.</summary>
    [Collection("MideTix service")]
    public class ServiceTests : IClassFixture<ServiceTests.Running>
    {
        /// <summary>
        /// Created once and handed to every test in the class, so all facts share one service and
        /// see each other's ParameterSet changes; xUnit disposes it after the last test.
        /// </summary>
        public class Running : IDisposable
        {
            public ServiceProcess Service { get; } = new ServiceProcess();

            public void Dispose()
            {
                Service.Dispose();
            }
        }

        private readonly ServiceProcess _service;

        public ServiceTests(Running running)
        {
            _service = running.Service;
        }

        /// <summary>
        /// Builds count EDD type descriptors as extension objects, each wrapping eight bytes: the
        /// int of EDD_VT_UNSIGNED, then the size 2, both in BitConverter's byte order; count 0
        /// gives an empty array for a request without data.
        /// </summary>
        internal static ExtensionObject[] EddTypes(int count)
        {
            return Enumerable.Range(0, count).Select(i => new ExtensionObject(BitConverter.GetBytes((int)EddVariableType.EDD_VT_UNSIGNED).Concat(BitConverter.GetBytes(2)).ToArray())).ToArray();
        }

        [Fact]
        public void FdiMethodsReachTheSimulatedDevice()
        {
            // Same register values as the RTU test, here on the TCP slave of the shared service.
            _service.Slave.HoldingRegisters[10] = 0x1234;
            _service.Slave.HoldingRegisters[11] = 0xABCD;
            using (Session session = _service.Connect(ServiceProcess.ClientCertificate))
            {
                NodeId server = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer");
                NodeId initialize = session.Find(server, "MethodSet", "Initialize");
                NodeId reset = session.Find(server, "MethodSet", "Reset");
                NodeId channel = session.FindStartingWith(server, "MBTCPChannel 1-sim");
                NodeId methodSet = session.Find(channel, "MethodSet");
                NodeId providerSet = session.Find(channel, "ServiceProvider", "MethodSet");

                Assert.Equal(0, session.Call(server, initialize).ServiceError());

                CallMethodResult scanned = session.ScanUntilDone(methodSet);
                Assert.Equal(0, scanned.ServiceError());
                var network = (XmlElement)scanned.OutputArguments[0].Value;
                Assert.Equal(new[] { "2" }, network.SelectNodes("ConnectionPoint/@Address").Cast<XmlNode>().Select(a => a.Value));

                byte[] relation = { 0x20, 0x02 };
                Assert.Equal(0, session.Call(providerSet, session.Find(providerSet, "Connect"), relation, Encoding.ASCII.GetBytes("2")).ServiceError());
                NodeId transfer = session.Find(providerSet, "Transfer");
                CallMethodResult read = session.Call(providerSet, transfer, relation, "FUNCTION=\"3\" READ_ADDRESS=\"10\" READ_COUNT=\"2\"", new byte[0], EddTypes(0), EddTypes(2));
                Assert.Equal(0, read.ServiceError());
                Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, read.OutputArguments[0].Value);
                // Function 6 writes a single register at address 20; the data bytes 0x0B 0xB8 form
                // 0x0BB8 = 11 × 256 + 184 = 3000, which the slave must then hold.
                CallMethodResult written = session.Call(providerSet, transfer, relation, "FUNCTION=\"6\" WRITE_ADDRESS=\"20\"", new byte[] { 0x0B, 0xB8 }, EddTypes(1), EddTypes(1));
                Assert.Equal(0, written.ServiceError());
                Assert.Equal((ushort)3000, _service.Slave.HoldingRegisters[20]);
                Assert.Equal(0, session.Call(providerSet, session.Find(providerSet, "Disconnect"), relation).ServiceError());

                // ResetScan on the channel and Reset on the server must both succeed once the
                // relation is closed.
                Assert.Equal(0, session.Call(methodSet, session.Find(methodSet, "ResetScan")).ServiceError());
                Assert.Equal(0, session.Call(server, reset).ServiceError());
                session.Close();
            }
        }

        [Fact]
        public void ParameterSetWriteIsSavedAndOutOfRangeIsRefused()
        {
            using (Session session = _service.Connect(ServiceProcess.ClientCertificate))
            {
                // The timeout is an array of five entries; the saved value follows the first
                // entry, so that entry belongs to the service's channel.
                NodeId connectTimeout = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer", "ParameterSet", "TcpConnectTimeout");
                // The starting values assume no earlier test in this class has changed the
                // timeout.
                Assert.Equal(new[] { 2000, 100, 100, 100, 100 }, session.Read(connectTimeout).Value);

                Assert.True(StatusCode.IsGood(session.Write(connectTimeout, new[] { 1500, 100, 100, 100, 100 })));
                Assert.Equal(new[] { 1500, 100, 100, 100, 100 }, session.Read(connectTimeout).Value);
                Assert.Equal(1500, SavedChannel().TcpConnectTimeout);

                // 40000 is above the accepted timeout range and six entries exceed the array's
                // five, so both writes return Bad; afterwards the read and the saved file must
                // still show 1500.
                Assert.Equal(StatusCodes.Bad, session.Write(connectTimeout, new[] { 40000, 100, 100, 100, 100 }).Code);
                Assert.Equal(StatusCodes.Bad, session.Write(connectTimeout, new[] { 1, 2, 3, 4, 5, 6 }).Code);
                Assert.Equal(new[] { 1500, 100, 100, 100, 100 }, session.Read(connectTimeout).Value);
                Assert.Equal(1500, SavedChannel().TcpConnectTimeout);
                session.Close();
            }
        }

        /// <summary>
        /// An entry that fails the address pattern refuses the whole write, also when an unchanged entry follows it;
        /// nothing is taken or saved.
        /// </summary>
        [Fact]
        public void IpAddressWriteWithAnInvalidEntryIsRefused()
        {
            using (Session session = _service.Connect(ServiceProcess.ClientCertificate))
            {
                NodeId addresses = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer", "ParameterSet", "TcpIPAddress");
                // A valid write first sets a known state; empty strings are accepted entries.
                Assert.True(StatusCode.IsGood(session.Write(addresses, new[] { "127.0.0.1", "127.0.0.2", "", "", "" })));

                Assert.Equal(StatusCodes.Bad, session.Write(addresses, new[] { "999.1.1.1", "127.0.0.2", "", "", "" }).Code);
                // After the refusal both the address-space value and the saved configuration must
                // still equal the array written above.
                Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "", "", "" }, session.Read(addresses).Value);
                Assert.Equal("127.0.0.1", SavedChannel().TcpIPAddress);
                session.Close();
            }
        }

        [Fact]
        public void ActivationWriteRemovesAndRebuildsTheChannelNodes()
        {
            using (Session session = _service.Connect(ServiceProcess.ClientCertificate))
            {
                NodeId server = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer");
                NodeId activate = session.Find(server, "ParameterSet", "TcpActivateChannel");
                // The MethodSet and Scan ids are taken before deactivation so the call below can
                // show those exact nodes are gone.
                NodeId methodSet = session.Find(session.FindStartingWith(server, "MBTCPChannel 1-sim"), "MethodSet");
                NodeId scan = session.Find(methodSet, "Scan");

                // Writing false removes every node whose browse name starts with MBTCPChannel and
                // saves the channel as inactive.
                Assert.True(StatusCode.IsGood(session.Write(activate, new[] { false })));
                Assert.DoesNotContain(session.Browse(server), r => r.BrowseName != null && r.BrowseName.Name.StartsWith("MBTCPChannel", StringComparison.Ordinal));
                Assert.Equal(StatusCodes.BadNodeIdUnknown, session.Call(methodSet, scan).StatusCode.Code);
                Assert.False(SavedChannel().TcpActivateChannel);

                // Writing true rebuilds the channel node under the same name prefix; a two-entry
                // array is accepted here.
                Assert.True(StatusCode.IsGood(session.Write(activate, new[] { true, false })));
                Assert.NotNull(session.FindStartingWith(server, "MBTCPChannel 1-sim"));
                Assert.True(SavedChannel().TcpActivateChannel);
                session.Close();
            }
        }

        /// <summary>
        /// Reads the configuration as the service saved it, decrypted through EncryptDecryptXML,
        /// and returns the TCP channel with the service's ChannelId; Single throws when none or
        /// several match.
        /// </summary>
        private ModbusTCPChannel SavedChannel()
        {
            var saved = (ModbusConfiguration)EncryptDecryptXML.DecryptData(ServiceProcess.ConfigurationFile, typeof(ModbusConfiguration));
            return saved.ModbusTCPChannel.Single(c => c.TcpChannelId == _service.ChannelId);
        }

        [Fact]
        public void ClientWithoutCertificateIsDeniedTheMethods()
        {
            // Without a client certificate the session still opens and browsing works, but calling
            // a method is refused.
            using (Session session = _service.Connect(null))
            {
                NodeId server = session.Find(ObjectIds.ObjectsFolder, "ModbusCommunicationServer");
                CallMethodResult result = session.Call(server, session.Find(server, "MethodSet", "Initialize"));
                // The refusal comes back as the call's status with no output arguments, not as an
                // exception.
                Assert.Equal(StatusCodes.BadUserAccessDenied, result.StatusCode.Code);
                Assert.Empty(result.OutputArguments);
                session.Close();
            }
        }

        [Fact]
        public void ClientWithExpiredCertificateIsRefused()
        {
            // A fresh name in the temp folder keeps repeated runs from colliding.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer");
            // makecert creates a self-signed certificate whose validity period has already ended;
            // standard output is redirected and read to its end before WaitForExit so a full pipe
            // can't block the child.
            using (var makecert = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("makecert", "-r -n \"CN=Expired, O=Tests\" -b 01/01/2020 -e 01/01/2021 \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                makecert.StandardOutput.ReadToEnd();
                makecert.WaitForExit();
            }
            // The certificate is loaded into memory before the file is deleted.
            var expired = new X509Certificate2(file);
            File.Delete(file);
            // Connect itself must throw BadSecurityChecksFailed, so no session is left to dispose.
            var error = Assert.Throws<ServiceResultException>(() => _service.Connect(expired).Dispose());
            Assert.Equal(StatusCodes.BadSecurityChecksFailed, error.StatusCode);
        }

        [Fact]
        public void NotApplicableAccountIsDenied()
        {
            // A valid certificate with the user name n/a still ends in BadUserAccessDenied when
            // the session is activated.
            var error = Assert.Throws<ServiceResultException>(() => _service.Connect(ServiceProcess.ClientCertificate, new UserIdentity("n/a", "n/a")).Dispose());
            Assert.Equal(StatusCodes.BadUserAccessDenied, error.StatusCode);
        }

        [Fact]
        public void BlankUserNameWithAPasswordIsRefused()
        {
            // An empty user name with a password fails as an invalid identity token, a different
            // code from the denied account above.
            var error = Assert.Throws<ServiceResultException>(() => _service.Connect(ServiceProcess.ClientCertificate, new UserIdentity("", "secret")).Dispose());
            Assert.Equal(StatusCodes.BadIdentityTokenInvalid, error.StatusCode);
        }

        /// <summary>
        /// Any other user name goes to PrincipalContext (Windows accounts), which can't be loaded here. ActivateSession
        /// turns that unexpected exception into BadUnexpectedError, so the logon is refused.
        /// </summary>
        [Fact]
        public void WindowsAccountLogonThatCannotBeCheckedIsRefused()
        {
            var error = Assert.Throws<ServiceResultException>(() => _service.Connect(ServiceProcess.ClientCertificate, new UserIdentity("alice", "secret")).Dispose());
            Assert.Equal(StatusCodes.BadUnexpectedError, error.StatusCode);
        }
    }
}

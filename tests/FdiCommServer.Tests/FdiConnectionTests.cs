/*
 * Tests the channel's connection to the FDI Communication Server: losing the server, refusing and
 * later trusting its certificate, closing a session, and the logger's output. Each test except the
 * logger test builds its own FdiStack inside a using block, so stopping the server or adding a
 * trusted certificate never reaches another test. Every wait is bounded by FdiStack.Timeout, so a
 * hang turns into a failed assertion.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using FFHsiInterface.Hsi.Common.Logger;
using Velledex.CCS.Communication.Hsi.FDICommServer.CommServer;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Xunit;

namespace FdiCommServer.Tests
{
    /// <summary>
    /// The connection to the FDI Communication Server (stand-in): its loss, and the server certificate check of the
    /// OPC UA client wrapper (024); and the log4net logger of the FF comm-server HSI common types (119).
    /// </summary>
    public class FdiConnectionTests
    {
        [Fact]
        public void StoppedServer_GivesAnInvalidHierarchyAndTheHostConnectionEventOfTheLoss()
        {
            using (var fdi = new FdiStack())
            {
                // Host connection events may come from another thread; the blocking collection
                // lets the test wait for them with a timeout.
                var events = new BlockingCollection<Tuple<string, bool>>();
                fdi.Manager.HostConnectionEvent += (name, connected) => events.Add(Tuple.Create(name, connected));
                var hierarchy = new TaskBasedCommServerHierarchy(fdi.Stack.Logger, fdi.Stack.DevicesCommSettings);
                Assert.True(hierarchy.InitializeAsync(fdi.Configuration).Wait(FdiStack.Timeout));
                try
                {
                    // A successful identify first shows the connection works before the server is
                    // stopped.
                    Assert.True(fdi.Identify(fdi.HostPath(FdiStack.ProfibusDevice)).Status.IsSuccessful);

                    fdi.Server.Stop();

                    Tuple<string, bool> change;
                    // Events reporting a connection are skipped, and the loop ends at the first
                    // loss. Each take is bounded by the timeout, so a missing event fails the test
                    // instead of blocking.
                    do
                    {
                        Assert.True(events.TryTake(out change, FdiStack.Timeout), "no host connection event");
                    }
                    while (change.Item2);
                    Assert.Equal("FDI", change.Item1);
                    var invalid = Assert.IsType<InvalidDeviceHierarchyItem>(hierarchy.GetHierarchyAsync().Result);
                    Assert.False(invalid.Status.IsSuccessful);
                    // Either error code is accepted as the reason the hierarchy is invalid.
                    Assert.Contains(invalid.Status.StatusData, new object[] { ScanServiceErrorCode.NotConnectedToNetwork, ScanServiceErrorCode.OperationAborted });
                }
                finally
                {
                    // Shutdown runs in finally, so a failed assertion still releases the
                    // hierarchy.
                    hierarchy.ShutdownAsync().Wait(FdiStack.Timeout);
                }
            }
        }

        [Fact]
        public void UntrustedServerCertificate_IsRefusedWithoutAutoAcceptAndDescribed()
        {
            using (var fdi = new FdiStack(autoAcceptUntrusted: false))
            {
                var refusing = new TaskBasedCommServerHierarchy(fdi.Stack.Logger, fdi.Stack.DevicesCommSettings);
                // Wait rethrows a faulted initialization as an exception, while a timeout only
                // returns false without throwing. The assertion therefore needs the initialization
                // to fail, not merely hang.
                Assert.ThrowsAny<Exception>(() => refusing.InitializeAsync(fdi.Configuration).Wait(FdiStack.Timeout));
                var certificate = fdi.Server.Certificate;

                // The expected text lists the organization, the validity period with both dates
                // formatted to the second, and the certificate name with its thumbprint, separated
                // by newlines.
                Assert.Equal("Organization: FDI Stand-in.\nValid Time: " + certificate.NotBefore.ToString("yyyy-MM-dd HH:mm:ss") + " - " + certificate.NotAfter.ToString("yyyy-MM-dd HH:mm:ss")
                    + ".\nCertificate Name: FDICommunicationServer [" + certificate.Thumbprint + "]", refusing.GetUntrustedOpcUaServerCertificateAsync().Result);
                refusing.ShutdownAsync().Wait(FdiStack.Timeout);

                // Once the client trusts it, the same server is connected.
                string trusted = Path.Combine((string)fdi.Hsi.Values["CommServerCertificateDir"], "Certificates", "trusted", "certs");
                Directory.CreateDirectory(trusted);
                // Writing the server's DER bytes into the trusted store makes the client accept
                // that same server.
                File.WriteAllBytes(Path.Combine(trusted, "server.der"), certificate.RawData);
                var trusting = new TaskBasedCommServerHierarchy(fdi.Stack.Logger, fdi.Stack.DevicesCommSettings);
                Assert.True(trusting.InitializeAsync(fdi.Configuration).Wait(FdiStack.Timeout));
                // Once the certificate is trusted, no untrusted certificate is reported, which
                // shows as an empty string.
                Assert.Equal(string.Empty, trusting.GetUntrustedOpcUaServerCertificateAsync().Result);
                trusting.ShutdownAsync().Wait(FdiStack.Timeout);
            }
        }

        [Fact]
        public void DisconnectOpcuaSession_ClosesTheSession()
        {
            using (var fdi = new FdiStack())
            {
                var configuration = new GenericHsiConfiguration(fdi.Configuration);
                var server = new GenericFdiCommServer(fdi.Stack.Logger, fdi.Configuration, fdi.Stack.DevicesCommSettings);
                // The address and port come from the HSI configuration wrapped around the stack's
                // configuration.
                Assert.True(server.ConnectOpcuaServer(configuration.CommServerIpAddress, configuration.PortNumber));

                server.DisconnectOpcuaSessionAsync().Wait(FdiStack.Timeout);

                Assert.False(server.Connected());
                server.Shutdown();
            }
        }

        [Fact]
        public void Logger_WritesThroughLog4NetWithTheConfigurationBesideItsAssembly()
        {
            // A fresh marker picks out only this test's lines among log files shared with other
            // runs.
            string marker = Guid.NewGuid().ToString("N");

            Logger.Instance.Debug("debug " + marker);
            Logger.Instance.Warning("warning " + marker);

            string logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // Lines are gathered in order, file by file, from every OPCUAClient_*.log in the Logs
            // folder under the base directory.
            var lines = Directory.GetFiles(logs, "OPCUAClient_*.log").SelectMany(ReadShared).Where(l => l.Contains(marker)).ToList();
            Assert.Equal(2, lines.Count);
            Assert.Contains("DEBUG OPCUAClient", lines[0]);
            // The level is padded to five characters, so WARN is followed by two spaces.
            Assert.Contains("WARN  OPCUAClient", lines[1]);
        }

        private static string[] ReadShared(string file)
        {
            // FileShare.ReadWrite lets the file be read while the logger still has it open for
            // writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // Splitting on '\n' alone leaves any '\r' at line ends; the Contains checks are
                // not affected.
                return reader.ReadToEnd().Split('\n');
            }
        }
    }
}

// Stand-in for an FDI Communication Server: starts the OPC UA server of FdiServer.cs on
// opc.tcp://localhost:<port>/FDICommunicationServer with a self-signed certificate (CN=FDICommunicationServer) in a
// folder of its own, accepting every client certificate and anonymous users, with a PROFIBUS line and an FF H1
// segment holding one simulated device each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Opc.Ua;
using Opc.Ua.Configuration;

namespace FdiCommServer
{
    /// <summary>
    /// The constructor only builds state: it fills both simulated devices with their records,
    /// blocks, parameters and views, puts each device on its bus, and prepares the OPC UA
    /// configuration and server object over those two buses. Nothing listens until Start, which
    /// checks the certificate before starting the application. Stop frees both devices before
    /// stopping the application, so that any transfer waiting in a held device's Receive can
    /// return. Dispose does nothing but call Stop.
    /// </summary>
    public sealed class FdiCommServerHost : IDisposable
    {
        public const int DefaultPort = 4840;
        public const string CertificateSubject = "CN=FDICommunicationServer, O=FDI Stand-in";

        private readonly ApplicationInstance _application;
        private readonly FdiServer _server;

        /// <param name="port">TCP port of the endpoint.</param>
        /// <param name="certificateFolder">Folder of the server's certificate stores (own, trusted, rejected).</param>
        public FdiCommServerHost(int port, string certificateFolder)
        {
            Port = port;
            EndpointUrl = "opc.tcp://localhost:" + port + "/FDICommunicationServer";

            ProfibusDevice = new ProfibusPaDevice(5, 0x1501, 0x001A, "PB-SIM-0005", "2.1");
            ProfibusDevice.SetRecord(0, 18, Text("PRESSURE LINE 1", 32), true);
            ProfibusDevice.SetRecord(0, 24, Text("2.1", 16), false);
            ProfibusDevice.SetRecord(1, 26, new byte[] { 0x3F, 0xA0, 0x00, 0x00, 0x80 }, false);
            ProfibusLine = new ProfibusLine("ProfibusLine1");
            ProfibusLine.Add(ProfibusDevice);

            FfDevice = new FfH1Device(0x14, "FT-401", "0011512000FT401-SIM-000000000401", 0x001151, 0x2000, 3);
            var resource = new FfBlock("RESOURCE_1", 0x80020AF0, 0, 256);
            resource.Parameters[1] = new FfParameter(false, new byte[] { 0x00, 0x01 });
            resource.Parameters[2] = new FfParameter(true, Text("FLOW TRANSMITTER", 32));
            resource.Views[1] = new uint[] { 1 };
            var input = new FfBlock("AI_1", 0x800201D0, 1, 400);
            input.Parameters[1] = new FfParameter(false, new byte[] { 0x00, 0x05 });
            input.Parameters[5] = new FfParameter(true, new byte[] { 0x10 }, new byte[] { 0x10 }, new byte[] { 0x19 }, new byte[] { 0x10 });
            input.Parameters[8] = new FfParameter(false, new byte[] { 0x80 }, new byte[] { 0x42, 0x48, 0x00, 0x00 });
            input.Views[1] = new uint[] { 1, 5, 8 };
            FfDevice.Blocks.Add(resource);
            FfDevice.Blocks.Add(input);
            FfH1Segment = new FfH1Segment("FfH1Segment1");
            FfH1Segment.Add(FfDevice);

            var configuration = new ApplicationConfiguration
            {
                ApplicationName = "FDI Communication Server",
                ApplicationUri = "urn:localhost:FDICommunicationServer",
                ApplicationType = ApplicationType.Server
            };
            configuration.SecurityConfiguration.ApplicationCertificate = new CertificateIdentifier { StorePath = Path.Combine(certificateFolder, "own"), SubjectName = CertificateSubject };
            configuration.SecurityConfiguration.TrustedPeerCertificates = new CertificateTrustList { StorePath = Path.Combine(certificateFolder, "trusted") };
            configuration.SecurityConfiguration.RejectedCertificateStore = new CertificateStoreIdentifier { StorePath = Path.Combine(certificateFolder, "rejected") };
            configuration.SecurityConfiguration.AutoAcceptUntrustedCertificates = true;
            configuration.ServerConfiguration.BaseAddresses.Add(EndpointUrl);
            configuration.ServerConfiguration.UserTokenPolicies.Add(new UserTokenPolicy(UserTokenType.Anonymous));
            configuration.Validate(ApplicationType.Server).Wait();

            _application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ApplicationConfiguration = configuration };
            _server = new FdiServer(new List<CommunicationDevice> { ProfibusLine, FfH1Segment });
        }

        public int Port { get; private set; }
        public string EndpointUrl { get; private set; }
        public ProfibusLine ProfibusLine { get; private set; }
        public ProfibusPaDevice ProfibusDevice { get; private set; }
        public FfH1Segment FfH1Segment { get; private set; }
        public FfH1Device FfDevice { get; private set; }

        /// <summary>The server's application certificate (created in its own store on the first start).</summary>
        public X509Certificate2 Certificate { get { return _application.ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate.Certificate; } }

        /// <summary>Finds or creates the certificate and starts listening.</summary>
        public void Start()
        {
            _application.CheckApplicationInstanceCertificate(true, 2048, 12).Wait();
            _application.Start(_server).Wait();
        }

        /// <summary>Stops listening and closes the clients' connections; held devices are released.</summary>
        public void Stop()
        {
            ProfibusDevice.Release();
            FfDevice.Release();
            _application.Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        private static byte[] Text(string text, int length)
        {
            byte[] bytes = Enumerable.Repeat((byte)' ', length).ToArray();
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, length), bytes, 0);
            return bytes;
        }
    }
}

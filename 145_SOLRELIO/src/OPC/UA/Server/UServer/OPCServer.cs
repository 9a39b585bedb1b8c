/*
 * Prepares an OPC UA server application instance and links its certificates with the local
 * discovery server. InitializeInstance finds the executable folder, loads the application
 * configuration, and checks or creates the application certificate. It then exchanges certificates
 * with the discovery server. The exchange writes this server's certificate into the discovery
 * server's trusted folder and copies the discovery server's certificate into this server's trusted
 * folder. Both the local certificate and the trusted path come from overridable methods. A
 * separate private routine rewrites the BaseAddresses of the XML configuration with this host's
 * IPv4 address and collects the results in TransportProtocolList.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

using Opc.Ua;
using Opc.Ua.Configuration;
using SOLLARIX.ESE.SOLRELIO.Common.OPC;

namespace Opc.Ua.Server.UServer
{
    /// <summary>
    /// Hosts the OPC UA server application instance.
    /// </summary>
    public class OPCServer : IOPCService, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the application instance.
        /// </summary>
        /// <value>The application instance.</value>
        public ApplicationInstance ApplicationInstance { get; private set; }

        /// <summary>
        /// Gets or sets the opcua configuration XML.
        /// </summary>
        /// <value>The opcua configuration XML.</value>
        public XmlDocument OpcuaConfigXml { get; set; }

        #endregion
        #region Private Variables

        /// <summary>
        /// The server configuration path
        /// </summary>
        private string _ServerConfigPath = string.Empty;

        #endregion
        /// <summary>
        /// Gets or sets the list of the transport protocol addresses.
        /// </summary>
        /// <value>The list of the tranport protocols.</value>
        public ObservableCollection<UrlList> TransportProtocolList { get; set; } = new ObservableCollection<UrlList>();

        #region Protected Methods
        /// <summary>
        /// Exchanges the certificate LDS.
        /// </summary>
        protected virtual void ExchangeCertificateLDS()
        {
            // The certificate comes from an overridable hook, and only its public part is exported
            // below.
            X509Certificate2 oCert = GetLocalCertificate();
            // The target is the discovery server's trusted certificates folder under the
            // machine-wide application data folder.
            string certPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\OPC Foundation\UA\Discovery\pki\trusted\certs";
            try
            {
                // The file is named by thumbprint with a .der extension, and exporting as Cert
                // writes the public certificate without a private key. Any failure here, such as a
                // missing folder, is swallowed, so the copy step below still runs.
                File.WriteAllBytes(Path.Combine(certPath, oCert.Thumbprint + ".der"), oCert.Export(X509ContentType.Cert));
            }
            catch(Exception)
            {
            }
            //MoveDiscoveryServerCertificateToServerFolder
            CopyLDSToServerTrustList();

        }
        /// <summary>
        /// Copies the LDS to server trust list.
        /// </summary>
        protected virtual void CopyLDSToServerTrustList()
        {
            // fName starts as the discovery certificate file name, and the loop below only
            // reassigns it while scanning.
            string fName = uServer.Constants.OPC_LDS_CERT;
            // An app setting can override the relative folder, and a blank or missing value falls
            // back to the default own-certs path.
            string folderName = System.Configuration.ConfigurationManager.AppSettings["DiscoveryOwnCertificatePath"];
            if (string.IsNullOrWhiteSpace(folderName))
                folderName = uServer.Constants.OPC_LDS_PKI_OWN_CERTPATH;
            // The parts are joined by plain concatenation, so a configured folder must begin with
            // a path separator, as both defaults do.
            string pkiPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + folderName;
            //PKI path for  the server trusted folder.
            string serverTrustedDirectory = GetServerTrustedPath();
            // When the first folder is absent, the discovery-specific own-certs folder is tried
            // instead, whether or not the first folder came from the setting.
            if (!Directory.Exists(pkiPath))
            {
                folderName = uServer.Constants.OPC_LDS_DISPKI_OWN_CERTPATH;
                pkiPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + folderName;
            }
            String ldsCert = Path.Combine(pkiPath, fName);
            string sourceFile = Path.Combine(serverTrustedDirectory, fName);
            // If neither folder exists, nothing is copied and no error is raised.
            if (Directory.Exists(pkiPath))
            {
                String[] files = Directory.GetFiles(pkiPath);
                // Files are matched by exact, case-sensitive name, and the first hit is copied
                // over any existing file of that name in the server trusted folder. A copy failure
                // here is not caught, so InitializeInstance catches it and returns false.
                foreach (var f in files)
                {
                    fName = Path.GetFileName(f);
                    if (fName == uServer.Constants.OPC_LDS_CERT)
                    {
                        sourceFile = Path.Combine(serverTrustedDirectory, fName);
                        File.Copy(f, sourceFile, true);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the server trusted path.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetServerTrustedPath()
        {
            // This hook gives the folder that receives the discovery server certificate.
            return string.Empty;
        }
        /// <summary>
        /// Gets the local certificate.
        /// </summary>
        /// <returns></returns>
        protected virtual X509Certificate2 GetLocalCertificate()
        {
            // This hook gives the certificate exported to the discovery server, and the base
            // provides none.
            return null ;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Updates the base address information.
        /// </summary>
        private void UpdateBaseAddressInfo()
        {           
            // The prefixes s1 and s2 bind the two configuration schema namespaces, which the XPath
            // below needs to match elements.
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(this.OpcuaConfigXml.NameTable);
            namespaceManager.AddNamespace("s1", "http://opcfoundation.org/UA/Sample/Configuration.xsd");
            namespaceManager.AddNamespace("s2", "http://opcfoundation.org/UA/SDK/Configuration.xsd");

            // This selects every ServerConfiguration under the SampleConfiguration root. Only the
            // first one that has a non-empty BaseAddresses element is rewritten.
            XmlNodeList serverNodesList = this.OpcuaConfigXml.SelectNodes("/s1:SampleConfiguration/s2:ServerConfiguration", namespaceManager);
            if (serverNodesList != null && serverNodesList.Count > 0)
            {
                bool updateSuccess = false;
                foreach (XmlNode serverNode in serverNodesList)
                {
                    // The loop stops once one server section has been updated.
                    if (updateSuccess)
                        break;

                    foreach (XmlNode childNode in serverNode.ChildNodes)
                    {
                        //updating the transport protocol address
                        if (childNode.Name == "BaseAddresses" && !string.IsNullOrEmpty(childNode.InnerText))
                        {
                            foreach (var transportProtocol in childNode.ChildNodes)
                            {
                                string[] address = ((XmlNode)transportProtocol).InnerText.Split(':');
                                string host = address[2];
                                string hostAddress = address[1].Replace("//", string.Empty);
                                string[] port = host.Split('/');
                                string protocolName = address[0];
                                if (protocolName.Equals("https") || protocolName.Equals("http") || protocolName.Equals("opc.tcp"))
                                {
                                    // The address is resolved once per entry, and the call throws
                                    // if the host has no IPv4 address.
                                    string ipaddress = GetLocalIP();
                                    string portNumber = port[0];
                                    string protocol = protocolName;
                                    string incrementedBaseEndPointUri = string.Format("{0}://{1}:{2}", protocol, ipaddress, portNumber);
                                    UrlList baseUrlList = new UrlList();
                                    baseUrlList.Url = incrementedBaseEndPointUri;
                                    this.TransportProtocolList.Add(baseUrlList);
                                }
                            }

                            // RemoveAll clears both the child elements and the attributes of
                            // BaseAddresses before the rebuilt list is written.
                            childNode.RemoveAll();

                            // Every entry in TransportProtocolList is written, including entries
                            // added by earlier calls, because the list is never cleared here.
                            foreach (var transportProtocol in this.TransportProtocolList)
                            {
                                // Each address becomes a ua:String element in the OPC UA types
                                // namespace.
                                XmlElement xmlElement = this.OpcuaConfigXml.CreateElement("ua", "String", Namespaces.OpcUaXsd);
                                xmlElement.InnerText = transportProtocol.Url;
                                childNode.AppendChild(xmlElement);
                            }

                            updateSuccess = true;
                            break;
                        }
                    }
                }

                // The file is saved to _ServerConfigPath, which InitializeInstance sets, whenever
                // at least one server section matched, even if nothing changed.
                this.OpcuaConfigXml.Save(this._ServerConfigPath);
            }
        }
        /// <summary>
        /// Gets the local ip.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception">Local IP Address Not Found!</exception>
        private string GetLocalIP()
        {
            // This returns the first IPv4 address that the DNS lookup of the machine name lists,
            // so the result follows the resolver's ordering.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("Local IP Address Not Found!");
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <returns></returns>
        public bool InitializeInstance()
        {
            //Get the .Exe Location of the OPC UA Server.
            string serverExePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            // CodeBase is a file URI, and after GetDirectoryName it looks like file:\C:\App, so
            // the prefix is stripped to leave a local path such as C:\App.
            if (serverExePath.Contains(@"file:\"))
            {
                serverExePath = serverExePath.Replace(@"file:\", "");
            }

            // ConfigSectionName selects the configuration section that
            // LoadApplicationConfiguration reads.
            this.ApplicationInstance = new ApplicationInstance
            {
                ApplicationType = ApplicationType.Server,
                ConfigSectionName = "OPC.UA.UServer"
            };
            try
            {
                //Configuration path
                if (serverExePath.Contains(@"file:\"))
                {
                    serverExePath = serverExePath.Replace(@"file:\", "");
                }
                // The configuration file is expected to sit beside the executable.
                this._ServerConfigPath = serverExePath + @"\OPC.UA.UServer.Config.xml";
                //Check if the path is set.
                if(string.IsNullOrEmpty(this._ServerConfigPath))
                {
                    return false;
                }
                this.OpcuaConfigXml = new XmlDocument();
                Console.WriteLine("Updating base address information");

                // load the application configuration.
                ApplicationInstance.LoadApplicationConfiguration(false).Wait();

                // check the application certificate.
                ApplicationInstance.CheckApplicationInstanceCertificate(true, 0, 12).Wait();
                Console.WriteLine("Application instance loaded and generated the certificate successfully");
                // The exchange runs only after the certificate check succeeds, and any exception
                // from it lands in the catch below.
                ExchangeCertificateLDS();
                Console.WriteLine("Exchange certificate to LDS done");
            }
            catch (Exception e)
            {
                // Every failure, including those that Wait wraps in an AggregateException, is
                // traced and reported as false instead of being thrown.
                Utils.Trace("OPCServer::InitializeInstance:Exception Occured " + e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="isDisposable">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // This only drops references; nothing held here is disposed.
            if (isDisposable)
            {
                this.ApplicationInstance = null;
                this.TransportProtocolList = null;
                this.OpcuaConfigXml = null;
            }
        }
        #endregion

    }
    /// <summary>
    /// Holds the list of the transport protocol.
    /// </summary>
    public class UrlList
    {
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>The URL.</value>
        public string Url { get; set; } = string.Empty;
    }
}

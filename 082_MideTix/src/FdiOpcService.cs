/*
 * Prepares the OPC UA application instance and tells the base OPCServer where its certificate
 * lives. InitializeInstance must run before ApplicationInstance is used. It creates the instance,
 * loads its configuration, checks its certificate and runs ExchangeCertificateLDS, and it reports
 * any failure by returning false rather than throwing. GetLocalCertificate and
 * GetServerTrustedPath build the same folder from the common application data directory and the
 * constant trusted path, so the server certificate is looked up inside the trusted store itself.
 */
namespace MideTix
{
    using System;
    using System.IO;
    using Opc.Ua.Server.UServer;
    using System.Reflection;
    using Opc.Ua;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
   
    public class FdiOpcService : OPCServer
    {
        /// <summary>
        /// Null until InitializeInstance runs; it stays set even when a later step of
        /// InitializeInstance fails.
        /// </summary>
        public CustomApplicationInstance ApplicationInstance
        {
            get;
            private set;
        }

        public bool InitializeInstance()
        {
            // A directory taken from a CodeBase URI can start with file:\, which is removed below
            // to leave a plain path.
            string AppPath = Assembly.GetExecutingAssembly().GetName().CodeBase;
            string ApplicationDirectory = Path.GetDirectoryName(AppPath);
            if (ApplicationDirectory.Contains(@"file:\"))
            {
                ApplicationDirectory = ApplicationDirectory.Replace(@"file:\", "");
            }

            ApplicationInstance = new CustomApplicationInstance()
            {
                ApplicationType = ApplicationType.Server,
                ConfigSectionName = "OPC.UA.UServer"
            };

            try
            {
                if (ApplicationDirectory.Contains(@"file:\"))
                {
                    ApplicationDirectory = ApplicationDirectory.Replace(@"file:\", "");
                }

                Console.WriteLine("Updating base address information");

                // Wait blocks until the task finishes. A failure surfaces as an
                // AggregateException, which the catch below traces before returning false.
                ApplicationInstance.LoadApplicationConfiguration(false).Wait();
                
                ApplicationInstance.CheckApplicationInstanceCertificate(true, 0, 12).Wait();
                
                Console.WriteLine("Application instance loaded and generated the certificate successfully");

                ExchangeCertificateLDS();
                Console.WriteLine("Exchange certificate to LDS done");
            }
            catch (Exception ex)
            {
                Utils.Trace("OPCServer::InitializeInstance:Exception Occured " + ex.ToString());
                return false;
            }
            return true;
        }

        protected override X509Certificate2 GetLocalCertificate()
        {
            X509Certificate2 serverCertificate = null;

            // The server certificate is kept in the "ProgramData" folder.
            #region Bug Fix
            var serverCertPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                + Constants.SERVER_CERT_TRUSTED_PATH;
                      
            if (Directory.Exists(serverCertPath))
            {
                // Files are tried in the order GetFiles returns them. The first one whose common
                // name matches is used, and the remaining files are not read.
                List<string> certFiles = Directory.GetFiles(serverCertPath).ToList();

                foreach (string certFile in certFiles)
                {
                    try
                    {
                        X509Certificate2 svrcert = new X509Certificate2(certFile);
                        // Takes the first comma-separated part of the subject and drops its first
                        // three characters, so "CN=ModbusCommServer, O=Example" gives
                        // "ModbusCommServer". A subject whose first part is not CN= does not
                        // match. A first part shorter than three characters throws, and the catch
                        // skips that file.
                        string commonName = svrcert.Subject.Split(',')[0].Remove(0, 3);

                        if (commonName == Constants.SERVER_CERT_NAME)
                        {
                            serverCertificate = svrcert;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any file that cannot be loaded as a certificate is skipped, so a later
                        // file can still match.
                        continue;
                    }
                }
            } 

            #endregion

            // Null when the folder is missing or no file matches.
            return serverCertificate;
        }

        protected override string GetServerTrustedPath()
        {
            #region Bug Fix
            var serverCertPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                + Constants.SERVER_CERT_TRUSTED_PATH; 
            #endregion
            // Returns the same folder GetLocalCertificate searches, so the server certificate and
            // the trusted certificates share one location.
            return serverCertPath;
        }

    }
}

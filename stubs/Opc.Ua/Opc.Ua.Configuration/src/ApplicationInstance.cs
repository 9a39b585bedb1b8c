// Stand-in for the OPC UA .NET SDK (Opc.Ua.Configuration): the application instance that loads the configuration,
// finds or creates the application certificate and starts a server.
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        protected ApplicationConfiguration m_applicationConfiguration;
        private ServerBase m_server;

        public ApplicationInstance() { }

        /// <summary>The application's configuration (set by a client that builds it in code).</summary>
        public ApplicationConfiguration ApplicationConfiguration
        {
            get { return m_applicationConfiguration; }
            set { m_applicationConfiguration = value; }
        }

        public ApplicationType ApplicationType { get; set; }
        public string ApplicationName { get; set; }
        public string ConfigSectionName { get; set; }
        public Type ConfigurationType { get; set; }

        /// <summary>Loads the configuration file named in the app.config section ConfigSectionName.</summary>
        public async Task<ApplicationConfiguration> LoadApplicationConfiguration(bool silent)
        {
            string filePath = ApplicationConfiguration.GetFilePathFromAppConfig(ConfigSectionName);
            ApplicationConfiguration configuration = await LoadAppConfig(silent, filePath, ApplicationType, ConfigurationType, true);
            if (configuration == null)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "Could not load configuration file.");
            }
            configuration.CertificateValidator = new CertificateValidator();
            await configuration.CertificateValidator.Update(configuration.SecurityConfiguration);
            m_applicationConfiguration = FixupAppConfig(configuration);
            return m_applicationConfiguration;
        }

        /// <summary>Reads the configuration file; null when there is no file (silent) and an exception otherwise.</summary>
        public static Task<ApplicationConfiguration> LoadAppConfig(bool silent, string filePath, ApplicationType applicationType, Type configurationType, bool applyTraceSettings)
        {
            if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
            {
                Utils.Trace(Utils.TraceMasks.Error, "Configuration file {0} not found.", filePath);
                if (silent) return Task.FromResult<ApplicationConfiguration>(null);
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "Configuration file {0} not found.", filePath);
            }
            return Task.FromResult(ApplicationConfiguration.Load(filePath, applicationType));
        }

        /// <summary>Fills values the file left out: the application name and a validator.</summary>
        public static ApplicationConfiguration FixupAppConfig(ApplicationConfiguration configuration)
        {
            if (string.IsNullOrEmpty(configuration.ApplicationName)) configuration.ApplicationName = configuration.ApplicationUri;
            if (configuration.CertificateValidator == null)
            {
                configuration.CertificateValidator = new CertificateValidator();
                configuration.CertificateValidator.Update(configuration.SecurityConfiguration).Wait();
            }
            return configuration;
        }

        /// <summary>
        /// Finds the application certificate in its store; when it is missing or expired a self-signed one is created
        /// there and its public part is added to the trusted peer store.
        /// </summary>
        public async Task<bool> CheckApplicationInstanceCertificate(bool silent, ushort minimumKeySize, ushort lifeTimeInMonths)
        {
            if (m_applicationConfiguration == null)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "The configuration is not loaded.");
            }
            SecurityConfiguration security = m_applicationConfiguration.SecurityConfiguration;
            CertificateIdentifier id = security.ApplicationCertificate;
            if (string.IsNullOrEmpty(id.StorePath))
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "The configuration names no certificate store.");
            }
            X509Certificate2 certificate = await id.Find(true);
            if (certificate != null && certificate.NotAfter > DateTime.Now)
            {
                return true;
            }
            Utils.Trace("Creating the application certificate {0}.", id.SubjectName);
            certificate = CertificateFactory.CreateCertificate(m_applicationConfiguration.ApplicationUri, m_applicationConfiguration.ApplicationName, id.SubjectName, Math.Max(minimumKeySize, (ushort)2048), lifeTimeInMonths);
            id.AddWithPrivateKey(certificate);
            if (!string.IsNullOrEmpty(security.TrustedPeerCertificates.StorePath) && !security.TrustedPeerCertificates.Enumerate().Cast<X509Certificate2>().Any(c => c.Thumbprint == certificate.Thumbprint))
            {
                security.TrustedPeerCertificates.Add(certificate);
            }
            return true;
        }

        /// <summary>Finds or creates the application certificate, at least of the configuration's minimum key size.</summary>
        public Task<bool> CheckApplicationInstanceCertificates(bool silent)
        {
            SecurityConfiguration security = m_applicationConfiguration != null ? m_applicationConfiguration.SecurityConfiguration : null;
            return CheckApplicationInstanceCertificate(silent, security != null ? security.MinimumCertificateKeySize : (ushort)0, 0);
        }

        public Task Start(ServerBase server)
        {
            m_server = server;
            if (m_applicationConfiguration == null)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "The configuration is not loaded.");
            }
            server.Start(m_applicationConfiguration);
            return Task.CompletedTask;
        }

        public void Stop()
        {
            if (m_server != null) m_server.Stop();
            m_server = null;
        }
    }
}

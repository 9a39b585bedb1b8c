// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): the application configuration file and its app.config section.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Opc.Ua
{
    /// <summary>The server part of the application configuration.</summary>
    public class ServerConfiguration
    {
        public StringCollection BaseAddresses { get; set; } = new StringCollection();
        public UserTokenPolicyCollection UserTokenPolicies { get; set; } = new UserTokenPolicyCollection();
    }

    /// <summary>Where the application configuration file is, as named by an app.config section.</summary>
    public class ConfigurationLocation
    {
        public string FilePath { get; set; }
    }

    /// <summary>Reads an app.config section holding &lt;ConfigurationLocation&gt;&lt;FilePath&gt;.</summary>
    public class ApplicationConfigurationSection : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            XmlNode filePath = section.SelectSingleNode("//*[local-name()='FilePath']");
            return filePath != null ? new ConfigurationLocation { FilePath = filePath.InnerText.Trim() } : null;
        }
    }

    /// <summary>The application configuration, read from its XML file.</summary>
    public class ApplicationConfiguration
    {
        private readonly List<XmlElement> m_extensions = new List<XmlElement>();

        public string ApplicationName { get; set; }
        public string ApplicationUri { get; set; }
        public string ProductUri { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public SecurityConfiguration SecurityConfiguration { get; set; } = new SecurityConfiguration();
        public ServerConfiguration ServerConfiguration { get; set; } = new ServerConfiguration();
        public CertificateValidator CertificateValidator { get; set; }
        public bool DisableHiResClock { get; set; }
        public TransportConfigurationCollection TransportConfigurations { get; set; } = new TransportConfigurationCollection();
        public TransportQuotas TransportQuotas { get; set; } = new TransportQuotas();
        public ClientConfiguration ClientConfiguration { get; set; }

        /// <summary>
        /// Checks a configuration built in code: it needs an application name and the stores of a security configuration;
        /// a certificate validator for those stores is made when there is none.
        /// </summary>
        public Task Validate(ApplicationType applicationType)
        {
            if (string.IsNullOrEmpty(ApplicationName) || SecurityConfiguration == null || SecurityConfiguration.ApplicationCertificate == null)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "The {0} configuration needs an application name and a security configuration.", applicationType);
            }
            if (CertificateValidator == null)
            {
                CertificateValidator = new CertificateValidator();
                CertificateValidator.Update(SecurityConfiguration).Wait();
            }
            return Task.CompletedTask;
        }
        public IList<XmlElement> Extensions { get { return m_extensions; } }

        /// <summary>
        /// The full path of the configuration file named in the app.config section, or null when the section is
        /// missing. A relative path is taken from the current folder, then from the program's folder.
        /// </summary>
        public static string GetFilePathFromAppConfig(string sectionName)
        {
            ConfigurationLocation location = ConfigurationManager.GetSection(sectionName) as ConfigurationLocation;
            if (location == null || string.IsNullOrEmpty(location.FilePath))
            {
                Utils.Trace(Utils.TraceMasks.Error, "Section {0} is missing from the app configuration.", sectionName);
                return null;
            }
            string path = Utils.ReplaceSpecialFolderNames(location.FilePath);
            if (Path.IsPathRooted(path)) return path;
            string inCurrent = Path.GetFullPath(path);
            return File.Exists(inCurrent) ? inCurrent : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>Reads a configuration file; the file's ApplicationType must match the one expected.</summary>
        public static ApplicationConfiguration Load(string filePath, ApplicationType applicationType)
        {
            var document = new XmlDocument();
            document.Load(filePath);
            XmlElement root = document.DocumentElement;
            // Only the application name, URIs and type, the security stores, the server base
            // addresses, the user token policies and the extensions are read here. Transport
            // quotas, transport and client settings and DisableHiResClock keep their defaults or
            // stay null, unlike the SDK, which deserializes the whole file into the configuration.
            var configuration = new ApplicationConfiguration
            {
                ApplicationName = Text(root, "ApplicationName"),
                ApplicationUri = Text(root, "ApplicationUri"),
                ProductUri = Text(root, "ProductUri"),
                ApplicationType = ParseEnum<ApplicationType>(Text(root, "ApplicationType"))
            };
            if (configuration.ApplicationType != applicationType && configuration.ApplicationType != ApplicationType.ClientAndServer)
            {
                throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "The file {0} configures a {1}, not a {2}.", filePath, configuration.ApplicationType, applicationType);
            }

            XmlElement security = Child(root, "SecurityConfiguration");
            if (security != null)
            {
                configuration.SecurityConfiguration.ApplicationCertificate = Store(Child(security, "ApplicationCertificate"), new CertificateIdentifier());
                configuration.SecurityConfiguration.ApplicationCertificate.SubjectName = Text(Child(security, "ApplicationCertificate"), "SubjectName");
                configuration.SecurityConfiguration.TrustedIssuerCertificates = Store(Child(security, "TrustedIssuerCertificates"), new CertificateTrustList());
                configuration.SecurityConfiguration.TrustedPeerCertificates = Store(Child(security, "TrustedPeerCertificates"), new CertificateTrustList());
                configuration.SecurityConfiguration.RejectedCertificateStore = Store(Child(security, "RejectedCertificateStore"), new CertificateStoreIdentifier());
                configuration.SecurityConfiguration.AutoAcceptUntrustedCertificates = string.Equals(Text(security, "AutoAcceptUntrustedCertificates"), "true", StringComparison.OrdinalIgnoreCase);
            }

            XmlElement server = Child(root, "ServerConfiguration");
            if (server != null)
            {
                XmlElement addresses = Child(server, "BaseAddresses");
                if (addresses != null)
                {
                    configuration.ServerConfiguration.BaseAddresses.AddRange(addresses.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText.Trim()));
                }
                XmlElement policies = Child(server, "UserTokenPolicies");
                if (policies != null)
                {
                    foreach (XmlElement policy in policies.ChildNodes.OfType<XmlElement>())
                    {
                        configuration.ServerConfiguration.UserTokenPolicies.Add(new UserTokenPolicy(ParseEnum<UserTokenType>(Text(policy, "TokenType")))
                        {
                            PolicyId = Text(policy, "PolicyId")
                        });
                    }
                }
            }

            XmlElement extensions = Child(root, "Extensions");
            if (extensions != null)
            {
                configuration.m_extensions.AddRange(extensions.ChildNodes.OfType<XmlElement>());
            }
            return configuration;
        }

        /// <summary>Reads the extension element with the given name, or returns null when there is none.</summary>
        public T ParseExtension<T>(XmlQualifiedName elementName)
        {
            if (elementName == null)
            {
                elementName = new XmlQualifiedName(typeof(T).Name, Namespaces.OpcUaConfig);
            }
            XmlElement element = m_extensions.FirstOrDefault(e => e.LocalName == elementName.Name && e.NamespaceURI == elementName.Namespace);
            if (element == null)
            {
                return default(T);
            }
            var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(elementName.Name) { Namespace = elementName.Namespace });
            using (var reader = new XmlNodeReader(element))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        private static T Store<T>(XmlElement element, T store) where T : CertificateStoreIdentifier
        {
            if (element != null)
            {
                store.StoreType = Text(element, "StoreType") ?? store.StoreType;
                store.StorePath = Text(element, "StorePath");
            }
            return store;
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            return parent == null ? null : parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }

        private static string Text(XmlElement parent, string name)
        {
            XmlElement element = Child(parent, name);
            return element != null ? element.InnerText.Trim() : null;
        }

        /// <summary>Parses "Server_0" or "Server".</summary>
        private static T ParseEnum<T>(string text) where T : struct
        {
            if (string.IsNullOrEmpty(text)) return default(T);
            int underscore = text.LastIndexOf('_');
            return (T)Enum.Parse(typeof(T), underscore > 0 ? text.Substring(0, underscore) : text, true);
        }
    }

    /// <summary>The base of a server application: started with its configuration and stopped.</summary>
    public abstract class ServerBase : IDisposable
    {
        public abstract void Start(ApplicationConfiguration configuration);

        /// <summary>
        /// Stop and Dispose(bool) do nothing in this stub, unlike the SDK's ServerBase, which
        /// closes its transport listeners and releases its resources.
        /// </summary>
        public virtual void Stop()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): what a client builds its configuration and session from (transport
// quotas, client configuration, endpoint description and configuration, security modes and policies), the browse
// options, the Call response and the response checks of ClientBase.
using System.Collections;
using System.Collections.Generic;

namespace Opc.Ua
{
    public class TransportConfigurationCollection : List<object> { }

    /// <summary>Limits of a transport channel; the stand-in transport takes OperationTimeout as its receive timeout.</summary>
    public class TransportQuotas
    {
        public int OperationTimeout { get; set; } = 120000;
        public int MaxStringLength { get; set; }
        public int MaxByteStringLength { get; set; }
        public int MaxArrayLength { get; set; }
        public int MaxMessageSize { get; set; }
        public int MaxBufferSize { get; set; }
        public int ChannelLifetime { get; set; }
        public int SecurityTokenLifetime { get; set; }
    }

    /// <summary>The client part of the application configuration.</summary>
    public class ClientConfiguration
    {
        public int DefaultSessionTimeout { get; set; }
        public StringCollection WellKnownDiscoveryUrls { get; set; } = new StringCollection();
        public EndpointDescriptionCollection DiscoveryServers { get; set; } = new EndpointDescriptionCollection();
        public int MinSubscriptionLifetime { get; set; }
    }

    public enum MessageSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }

    /// <summary>Security policy URIs.</summary>
    public static class SecurityPolicies
    {
        public const string None = "http://opcfoundation.org/UA/SecurityPolicy#None";
        public const string Aes256_Sha256_RsaPss = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss";
    }

    /// <summary>Kinds of certificate store; the stand-in keeps every store in a folder.</summary>
    public static class CertificateStoreType
    {
        public const string Directory = "Directory";
    }

    /// <summary>An endpoint of a server: its URL and the security it asks for.</summary>
    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
        public string SecurityPolicyUri { get; set; }
        public byte[] ServerCertificate { get; set; }
    }

    public class EndpointDescriptionCollection : List<EndpointDescription> { }

    /// <summary>Transport settings of an endpoint, taken from the application's transport quotas.</summary>
    public class EndpointConfiguration
    {
        public int OperationTimeout { get; set; } = 120000;

        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration)
        {
            var configuration = new EndpointConfiguration();
            if (applicationConfiguration != null && applicationConfiguration.TransportQuotas != null)
            {
                configuration.OperationTimeout = applicationConfiguration.TransportQuotas.OperationTimeout;
            }
            return configuration;
        }
    }

    public enum BrowseDirection
    {
        Forward = 0,
        Inverse = 1,
        Both = 2
    }

    public enum BrowseResultMask
    {
        None = 0,
        All = 63
    }

    /// <summary>A view to browse in; null browses the whole address space.</summary>
    public class ViewDescription { }

    public class ByteStringCollection : List<byte[]> { }

    /// <summary>The results of a Call.</summary>
    public class CallResponse
    {
        public ResponseHeader ResponseHeader { get; set; }
        public CallMethodResultCollection Results { get; set; }
        public DiagnosticInfoCollection DiagnosticInfos { get; set; }
    }

    /// <summary>Checks a client makes on a service response.</summary>
    public class ClientBase
    {
        /// <summary>Throws when the response has not one result for each request.</summary>
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || request == null || response.Count != request.Count)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server returned a list without the expected number of elements.");
            }
        }

        /// <summary>Throws when diagnostics were returned but not one for each request.</summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && (request == null || response.Count != request.Count))
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly.");
            }
        }
    }
}

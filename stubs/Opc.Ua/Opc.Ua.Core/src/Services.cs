// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): service request/response types, identity tokens, the secure channel
// context, the message context and Utils.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Opc.Ua
{
    public class RequestHeader
    {
        public NodeId AuthenticationToken { get; set; }
        public uint RequestHandle { get; set; }
    }

    public class ResponseHeader
    {
        public uint RequestHandle { get; set; }
        public StatusCode ServiceResult { get; set; }
        public DiagnosticInfo ServiceDiagnostics { get; set; }
        public StringCollection StringTable { get; set; } = new StringCollection();
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
        public string IndexRange { get; set; }
    }

    public class WriteValue
    {
        private string m_indexRange;

        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;

        public string IndexRange
        {
            get { return m_indexRange; }
            // In this stub, setting IndexRange parses it at once; in the SDK, ParsedIndexRange is
            // filled when the server validates the write request.
            set
            {
                m_indexRange = value;
                ParsedIndexRange = string.IsNullOrEmpty(value) ? NumericRange.Empty : NumericRange.Parse(value);
            }
        }

        public NumericRange ParsedIndexRange { get; set; } = NumericRange.Empty;
        public DataValue Value { get; set; }
        public bool Processed { get; set; }
    }

    public class CallMethodRequest
    {
        public NodeId ObjectId { get; set; }
        public NodeId MethodId { get; set; }
        public VariantCollection InputArguments { get; set; } = new VariantCollection();
        public bool Processed { get; set; }
    }

    public class CallMethodResult
    {
        public StatusCode StatusCode { get; set; }
        public StatusCodeCollection InputArgumentResults { get; set; } = new StatusCodeCollection();
        public VariantCollection OutputArguments { get; set; } = new VariantCollection();
    }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
    }

    public class ReferenceDescription
    {
        public NodeId ReferenceTypeId { get; set; }
        public bool IsForward { get; set; }
        public ExpandedNodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }

        public override string ToString() { return (DisplayName != null ? DisplayName.Text : null) + " " + NodeId; }
    }

    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public byte[] ContinuationPoint { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new ReferenceDescriptionCollection();
    }

    public class ReadValueIdCollection : List<ReadValueId> { }
    public class WriteValueCollection : List<WriteValue> { }
    public class CallMethodRequestCollection : List<CallMethodRequest> { }
    public class CallMethodResultCollection : List<CallMethodResult> { }
    public class BrowseDescriptionCollection : List<BrowseDescription> { }
    public class BrowseResultCollection : List<BrowseResult> { }
    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }

    /// <summary>
    /// This class is empty; the SDK's SignatureData carries an algorithm URI and the signature
    /// bytes.
    /// </summary>
    public class SignatureData
    {
    }

    /// <summary>
    /// This class is empty; the SDK class carries the certificate data and its signature.
    /// </summary>
    public class SignedSoftwareCertificate
    {
    }

    public class SignedSoftwareCertificateCollection : List<SignedSoftwareCertificate> { }

    /// <summary>The kinds of user identity token.</summary>
    public enum UserTokenType
    {
        Anonymous = 0,
        UserName = 1,
        Certificate = 2,
        IssuedToken = 3
    }

    /// <summary>A kind of user token the server accepts.</summary>
    public class UserTokenPolicy
    {
        public UserTokenPolicy() { }

        public UserTokenPolicy(UserTokenType tokenType) { TokenType = tokenType; }

        public UserTokenType TokenType { get; set; }
        public string PolicyId { get; set; }
    }

    public class UserTokenPolicyCollection : List<UserTokenPolicy> { }

    public class UserIdentityToken
    {
        public string PolicyId { get; set; }
    }

    public class AnonymousIdentityToken : UserIdentityToken { }

    /// <summary>A user name and a password, encrypted with the server certificate's key.</summary>
    public class UserNameIdentityToken : UserIdentityToken
    {
        public string UserName { get; set; }
        public byte[] Password { get; set; }
        public string EncryptionAlgorithm { get; set; }
        /// <summary>
        /// Here the plain password is set directly; the SDK's UserNameIdentityToken also has
        /// Encrypt and Decrypt methods that turn it into Password and back.
        /// </summary>
        public string DecryptedPassword { get; set; }
    }

    /// <summary>A user certificate.</summary>
    public class X509IdentityToken : UserIdentityToken
    {
        private X509Certificate2 m_certificate;

        public byte[] CertificateData { get; set; }

        /// <summary>The certificate; made from CertificateData when it was not set.</summary>
        public X509Certificate2 Certificate
        {
            get
            {
                if (m_certificate == null && CertificateData != null)
                {
                    m_certificate = new X509Certificate2(CertificateData);
                }
                return m_certificate;
            }
            set { m_certificate = value; }
        }
    }

    public class IssuedIdentityToken : UserIdentityToken
    {
    }

    public interface IUserIdentity
    {
        string DisplayName { get; }
        UserTokenType TokenType { get; }
        UserIdentityToken GetIdentityToken();
    }

    /// <summary>A user identity: anonymous, a user name or a certificate.</summary>
    public class UserIdentity : IUserIdentity
    {
        private readonly UserIdentityToken m_token;

        public UserIdentity()
        {
            m_token = new AnonymousIdentityToken();
            DisplayName = "Anonymous";
            TokenType = UserTokenType.Anonymous;
        }

        public UserIdentity(string userName, string password)
            : this(new UserNameIdentityToken { UserName = userName, DecryptedPassword = password }) { }

        public UserIdentity(UserNameIdentityToken token)
        {
            m_token = token;
            DisplayName = token.UserName;
            TokenType = UserTokenType.UserName;
        }

        public UserIdentity(X509IdentityToken token)
        {
            m_token = token;
            DisplayName = token.Certificate != null ? token.Certificate.Subject : null;
            TokenType = UserTokenType.Certificate;
        }

        public string DisplayName { get; private set; }
        public UserTokenType TokenType { get; private set; }

        public UserIdentityToken GetIdentityToken() { return m_token; }
    }

    /// <summary>The secure channel the current request came in on.</summary>
    public class SecureChannelContext
    {
        private static readonly AsyncLocal<SecureChannelContext> s_current = new AsyncLocal<SecureChannelContext>();

        public SecureChannelContext(string secureChannelId) { SecureChannelId = secureChannelId; }

        public string SecureChannelId { get; private set; }

        /// <summary>The context of the request being processed on this thread, or null.</summary>
        public static SecureChannelContext Current
        {
            get { return s_current.Value; }
            set { s_current.Value = value; }
        }
    }

    /// <summary>Knows the structure types an application exchanges.</summary>
    public class EncodeableFactory
    {
        private readonly Dictionary<string, Type> m_types = new Dictionary<string, Type>();

        /// <summary>Registers the public classes of an assembly by full name.</summary>
        public void AddEncodeableTypes(Assembly assembly)
        {
            // This stub keys every public, non-abstract class by its full name; the SDK factory
            // registers only types that implement IEncodeable, keyed by their type and encoding
            // ids.
            lock (m_types)
            {
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (type.IsClass && !type.IsAbstract)
                    {
                        m_types[type.FullName] = type;
                    }
                }
            }
        }
    }

    public class ServiceMessageContext
    {
        public ServiceMessageContext() { Factory = new EncodeableFactory(); NamespaceUris = new NamespaceTable(); }

        public EncodeableFactory Factory { get; private set; }
        public NamespaceTable NamespaceUris { get; set; }
    }

    /// <summary>Tracing and assembly information.</summary>
    public static class Utils
    {
        public static class TraceMasks
        {
            public const int Error = 1;
            public const int Information = 2;
        }

        public static void Trace(string message) { Trace(TraceMasks.Information, message); }

        public static void Trace(string format, params object[] args) { Trace(TraceMasks.Information, format, args); }

        /// <summary>Writes a line to the diagnostics trace listeners; format arguments are applied when given.</summary>
        public static void Trace(int traceMask, string format, params object[] args)
        {
            // The mask here only picks the listener category and nothing is filtered out; the SDK
            // checks the mask against the configured trace mask and can also write to a log file.
            string text = format;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(format, args);
                }
                catch (FormatException)
                {
                    text = format + " " + string.Join(" ", args);
                }
            }
            System.Diagnostics.Trace.WriteLine(string.Format("{0:HH:mm:ss.fff} {1}", DateTime.Now, text), traceMask == TraceMasks.Error ? "Error" : "Opc.Ua");
        }

        private static Assembly MainAssembly { get { return Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly(); } }

        /// <summary>The file version of the program, without its build number.</summary>
        public static string GetAssemblySoftwareVersion()
        {
            Version version = MainAssembly.GetName().Version;
            return version.Major + "." + version.Minor + "." + Math.Max(version.Build, 0);
        }

        public static string GetAssemblyBuildNumber()
        {
            return Math.Max(MainAssembly.GetName().Version.Revision, 0).ToString();
        }

        /// <summary>The time the program file was written.</summary>
        public static DateTime GetAssemblyTimestamp()
        {
            string location = MainAssembly.Location;
            return string.IsNullOrEmpty(location) ? DateTime.MinValue : File.GetLastWriteTimeUtc(location);
        }

        /// <summary>Replaces %CommonApplicationData%, %LocalApplicationData% and the like with their folders.</summary>
        public static string ReplaceSpecialFolderNames(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("%", StringComparison.Ordinal)) return path;
            int end = path.IndexOf('%', 1);
            if (end < 0) return path;
            Environment.SpecialFolder folder;
            if (!Enum.TryParse(path.Substring(1, end - 1), true, out folder)) return path;
            return Environment.GetFolderPath(folder) + path.Substring(end + 1);
        }

        public static void SilentDispose(object value)
        {
            try
            {
                IDisposable disposable = value as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}

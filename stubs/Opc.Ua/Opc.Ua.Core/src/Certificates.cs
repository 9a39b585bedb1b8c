// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): application certificates in folder stores, the security
// configuration and the certificate validator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Opc.Ua
{
    /// <summary>
    /// Creates self-signed application certificates. The certificate is written as DER here (the runtime offers no
    /// certificate builder); its RSA key is kept beside it in the store's private folder.
    /// </summary>
    public static class CertificateFactory
    {
        private static readonly Dictionary<string, RSA> s_keys = new Dictionary<string, RSA>();

        /// <summary>Creates a self-signed certificate with the given subject ("CN=Name, O=Org") and application URI.</summary>
        public static X509Certificate2 CreateCertificate(string applicationUri, string applicationName, string subjectName, ushort keySize, ushort lifetimeInMonths)
        {
            if (string.IsNullOrEmpty(subjectName)) subjectName = "CN=" + applicationName;
            if (!subjectName.Contains("=")) subjectName = "CN=" + subjectName;
            var rsa = new RSACryptoServiceProvider(keySize < 1024 ? 2048 : keySize);
            RSAParameters key = rsa.ExportParameters(false);
            byte[] name = EncodeName(subjectName);
            DateTime notBefore = DateTime.UtcNow.Date.AddDays(-1);
            DateTime notAfter = notBefore.AddMonths(lifetimeInMonths == 0 ? 12 : lifetimeInMonths);
            byte[] serial = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(serial);
            serial[0] &= 0x7F;
            byte[] algorithm = Seq(Oid("1.2.840.113549.1.1.11"), new byte[] { 0x05, 0x00 });
            var extensions = new List<byte[]>();
            if (!string.IsNullOrEmpty(applicationUri))
            {
                extensions.Add(Seq(Oid("2.5.29.17"), Tlv(0x04, Seq(Tlv(0x86, Encoding.ASCII.GetBytes(applicationUri))))));
            }
            extensions.Add(Seq(Oid("2.5.29.19"), Tlv(0x04, Seq())));
            byte[] tbs = Seq(
                Tlv(0xA0, Tlv(0x02, new byte[] { 2 })),
                Tlv(0x02, serial),
                algorithm,
                name,
                Seq(Time(notBefore), Time(notAfter)),
                name,
                Seq(Seq(Oid("1.2.840.113549.1.1.1"), new byte[] { 0x05, 0x00 }),
                    Tlv(0x03, Concat(new byte[] { 0 }, Seq(Integer(key.Modulus), Integer(key.Exponent))))),
                Tlv(0xA3, Seq(extensions.ToArray())));
            byte[] signature = rsa.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            byte[] der = Seq(tbs, algorithm, Tlv(0x03, Concat(new byte[] { 0 }, signature)));
            var certificate = new X509Certificate2(der);
            // The certificate built here carries no private key of its own. Its RSA key is
            // reachable only through GetPrivateKey, from this process's table. Certificates
            // created by the SDK, by contrast, come back with their private key attached.
            lock (s_keys) s_keys[certificate.Thumbprint] = rsa;
            return certificate;
        }

        /// <summary>The private key of a certificate created or loaded by this process, or null.</summary>
        public static RSA GetPrivateKey(X509Certificate2 certificate)
        {
            if (certificate == null) return null;
            lock (s_keys)
            {
                RSA key;
                return s_keys.TryGetValue(certificate.Thumbprint, out key) ? key : null;
            }
        }

        internal static void SetPrivateKey(X509Certificate2 certificate, RSA key)
        {
            lock (s_keys) s_keys[certificate.Thumbprint] = key;
        }

        private static byte[] EncodeName(string subjectName)
        {
            var rdns = new List<byte[]>();
            foreach (string part in subjectName.Split(',').Reverse())
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                if (pair.Length != 2) continue;
                string oid;
                switch (pair[0].Trim().ToUpperInvariant())
                {
                    case "CN": oid = "2.5.4.3"; break;
                    case "O": oid = "2.5.4.10"; break;
                    case "OU": oid = "2.5.4.11"; break;
                    case "C": oid = "2.5.4.6"; break;
                    case "DC": oid = "0.9.2342.19200300.100.1.25"; break;
                    default: continue;
                }
                rdns.Add(Tlv(0x31, Seq(Oid(oid), Tlv(0x0C, Encoding.UTF8.GetBytes(pair[1].Trim())))));
            }
            return Seq(rdns.ToArray());
        }

        private static byte[] Time(DateTime time) { return Tlv(0x17, Encoding.ASCII.GetBytes(time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z")); }

        private static byte[] Integer(byte[] value)
        {
            int start = 0;
            while (start < value.Length - 1 && value[start] == 0) start++;
            byte[] trimmed = value.Skip(start).ToArray();
            return Tlv(0x02, (trimmed[0] & 0x80) != 0 ? Concat(new byte[] { 0 }, trimmed) : trimmed);
        }

        private static byte[] Oid(string oid)
        {
            int[] parts = oid.Split('.').Select(int.Parse).ToArray();
            var bytes = new List<byte> { (byte)(parts[0] * 40 + parts[1]) };
            for (int i = 2; i < parts.Length; i++)
            {
                var chunk = new Stack<byte>();
                int value = parts[i];
                chunk.Push((byte)(value & 0x7F));
                while ((value >>= 7) > 0) chunk.Push((byte)(0x80 | (value & 0x7F)));
                bytes.AddRange(chunk);
            }
            return Tlv(0x06, bytes.ToArray());
        }

        private static byte[] Seq(params byte[][] items) { return Tlv(0x30, Concat(items)); }

        private static byte[] Tlv(byte tag, byte[] content)
        {
            var bytes = new List<byte> { tag };
            if (content.Length < 0x80)
            {
                bytes.Add((byte)content.Length);
            }
            else
            {
                byte[] length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                bytes.Add((byte)(0x80 | length.Length));
                bytes.AddRange(length);
            }
            bytes.AddRange(content);
            return bytes.ToArray();
        }

        private static byte[] Concat(params byte[][] items) { return items.SelectMany(b => b).ToArray(); }
    }

    /// <summary>A folder of certificates: public parts in "certs", keys in "private".</summary>
    public class CertificateStoreIdentifier
    {
        public string StoreType { get; set; } = "Directory";
        public string StorePath { get; set; }

        /// <summary>The store folder with special folder names replaced.</summary>
        public string ResolvedPath { get { return Utils.ReplaceSpecialFolderNames(StorePath); } }

        public string CertsPath { get { return Path.Combine(ResolvedPath, "certs"); } }
        public string PrivatePath { get { return Path.Combine(ResolvedPath, "private"); } }

        /// <summary>The certificates in the store; files that can't be read are skipped.</summary>
        public X509Certificate2Collection Enumerate()
        {
            var result = new X509Certificate2Collection();
            if (string.IsNullOrEmpty(StorePath) || !Directory.Exists(CertsPath)) return result;
            foreach (string file in Directory.GetFiles(CertsPath))
            {
                try
                {
                    result.Add(new X509Certificate2(file));
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>Writes the public part of a certificate into the store.</summary>
        public void Add(X509Certificate2 certificate)
        {
            Directory.CreateDirectory(CertsPath);
            File.WriteAllBytes(Path.Combine(CertsPath, FileName(certificate) + ".der"), certificate.RawData);
        }

        internal static string FileName(X509Certificate2 certificate)
        {
            string name = certificate.GetNameInfo(X509NameType.SimpleName, false);
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name + " [" + certificate.Thumbprint + "]";
        }
    }

    public class CertificateTrustList : CertificateStoreIdentifier { }

    /// <summary>Names a certificate in a store by subject.</summary>
    public class CertificateIdentifier : CertificateStoreIdentifier
    {
        public string SubjectName { get; set; }
        public X509Certificate2 Certificate { get; set; }

        /// <summary>Finds the certificate in the store by subject; with needPrivateKey only one whose key is in the store.</summary>
        public Task<X509Certificate2> Find(bool needPrivateKey)
        {
            if (Certificate != null && (!needPrivateKey || CertificateFactory.GetPrivateKey(Certificate) != null))
            {
                return Task.FromResult(Certificate);
            }
            string subject = NormalizeSubject(SubjectName);
            foreach (X509Certificate2 certificate in Enumerate())
            {
                if (subject != null && NormalizeSubject(certificate.Subject) != subject) continue;
                if (needPrivateKey)
                {
                    string keyFile = Path.Combine(PrivatePath, certificate.Thumbprint + ".xml");
                    if (!File.Exists(keyFile)) continue;
                    var rsa = new RSACryptoServiceProvider();
                    rsa.FromXmlString(File.ReadAllText(keyFile));
                    CertificateFactory.SetPrivateKey(certificate, rsa);
                }
                Certificate = certificate;
                return Task.FromResult(certificate);
            }
            return Task.FromResult<X509Certificate2>(null);
        }

        /// <summary>Writes the certificate and its private key into the store.</summary>
        public void AddWithPrivateKey(X509Certificate2 certificate)
        {
            Add(certificate);
            RSA key = CertificateFactory.GetPrivateKey(certificate);
            if (key != null)
            {
                Directory.CreateDirectory(PrivatePath);
                File.WriteAllText(Path.Combine(PrivatePath, certificate.Thumbprint + ".xml"), key.ToXmlString(true));
            }
            Certificate = certificate;
        }

        private static string NormalizeSubject(string subject)
        {
            if (string.IsNullOrEmpty(subject)) return null;
            if (!subject.Contains("=")) subject = "CN=" + subject;
            return string.Join(",", subject.Split(',').Select(p => p.Trim()).OrderBy(p => p, StringComparer.Ordinal));
        }
    }

    /// <summary>The security part of the application configuration.</summary>
    public class SecurityConfiguration
    {
        public CertificateIdentifier ApplicationCertificate { get; set; } = new CertificateIdentifier();
        public CertificateTrustList TrustedIssuerCertificates { get; set; } = new CertificateTrustList();
        public CertificateTrustList TrustedPeerCertificates { get; set; } = new CertificateTrustList();
        public CertificateStoreIdentifier RejectedCertificateStore { get; set; } = new CertificateStoreIdentifier();
        public bool AutoAcceptUntrustedCertificates { get; set; }
        public int NonceLength { get; set; }
        public bool RejectSHA1SignedCertificates { get; set; }
        public ushort MinimumCertificateKeySize { get; set; }
    }

    public delegate void CertificateValidationEventHandler(CertificateValidator sender, CertificateValidationEventArgs e);

    public class CertificateValidationEventArgs : EventArgs
    {
        public CertificateValidationEventArgs(ServiceResult error, X509Certificate2 certificate)
        {
            Error = error;
            Certificate = certificate;
        }

        public ServiceResult Error { get; private set; }
        public X509Certificate2 Certificate { get; private set; }
        public bool Accept { get; set; }

        /// <summary>Accepts the certificate whatever its errors.</summary>
        public bool AcceptAll { get; set; }
    }

    /// <summary>
    /// Validates certificates: the validity period, then trust (a certificate in the trusted peer store, or one
    /// already validated). Failing certificates go to the rejected store.
    /// </summary>
    public class CertificateValidator
    {
        protected readonly object m_lock = new object();
        protected readonly object m_callbackLock = new object();
        protected Dictionary<string, X509Certificate2> m_validatedCertificates = new Dictionary<string, X509Certificate2>();
        private SecurityConfiguration m_configuration;

        public CertificateValidator() { }

        public bool AutoAcceptUntrustedCertificates { get; set; }

        /// <summary>Raised for a certificate that failed validation, after the auto-accept rule; a handler may accept it.</summary>
        public event CertificateValidationEventHandler CertificateValidation;

        /// <summary>Takes the stores and the auto-accept setting from the configuration.</summary>
        public virtual Task Update(SecurityConfiguration configuration)
        {
            lock (m_lock)
            {
                m_configuration = configuration;
                AutoAcceptUntrustedCertificates = configuration != null && configuration.AutoAcceptUntrustedCertificates;
                m_validatedCertificates.Clear();
            }
            return Task.CompletedTask;
        }

        public void Validate(X509Certificate2 certificate)
        {
            var chain = new X509Certificate2Collection();
            chain.Add(certificate);
            Validate(chain);
        }

        /// <summary>Throws a ServiceResultException when the first certificate of the chain is not accepted.</summary>
        public virtual void Validate(X509Certificate2Collection chain)
        {
            X509Certificate2 certificate = chain[0];
            try
            {
                lock (m_lock)
                {
                    InternalValidate(chain).GetAwaiter().GetResult();
                    m_validatedCertificates[certificate.Thumbprint] = new X509Certificate2(certificate.RawData);
                }
            }
            catch (ServiceResultException e)
            {
                var args = new CertificateValidationEventArgs(new ServiceResult(e), certificate);
                lock (m_callbackLock)
                {
                    OnCertificateValidation(this, args);
                    CertificateValidationEventHandler handler = CertificateValidation;
                    if (handler != null) handler(this, args);
                }
                if (!args.Accept && !args.AcceptAll)
                {
                    SaveCertificate(certificate);
                    throw new ServiceResultException(e, StatusCodes.BadSecurityChecksFailed);
                }
                lock (m_lock) m_validatedCertificates[certificate.Thumbprint] = new X509Certificate2(certificate.RawData);
            }
        }

        /// <summary>Checks the validity period and trust of the first certificate.</summary>
        protected Task InternalValidate(X509Certificate2Collection chain)
        {
            // This stub checks only the first certificate's validity period and whether its
            // thumbprint is already validated or in the trusted peer store. The SDK also builds
            // and checks the issuer chain against the trusted issuer store. It also applies the
            // SHA-1 rejection and minimum key size settings, which this stub ignores.
            X509Certificate2 certificate = chain[0];
            if (DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter)
            {
                throw ServiceResultException.Create(StatusCodes.BadCertificateTimeInvalid, "Certificate '{0}' is not valid at this time.", certificate.Subject);
            }
            X509Certificate2 known;
            if (m_validatedCertificates.TryGetValue(certificate.Thumbprint, out known))
            {
                return Task.CompletedTask;
            }
            if (m_configuration != null && m_configuration.TrustedPeerCertificates.Enumerate().Cast<X509Certificate2>().Any(c => c.Thumbprint == certificate.Thumbprint))
            {
                return Task.CompletedTask;
            }
            throw ServiceResultException.Create(StatusCodes.BadCertificateUntrusted, "Certificate '{0}' is not trusted.", certificate.Subject);
        }

        /// <summary>Decides on a failed certificate: with AutoAcceptUntrustedCertificates an untrusted certificate is accepted.</summary>
        protected void OnCertificateValidation(object sender, CertificateValidationEventArgs e)
        {
            if (AutoAcceptUntrustedCertificates && e.Error != null && e.Error.StatusCode == StatusCodes.BadCertificateUntrusted)
            {
                e.Accept = true;
            }
        }

        /// <summary>Writes a rejected certificate into the rejected store, if one is configured.</summary>
        protected void SaveCertificate(X509Certificate2 certificate)
        {
            try
            {
                if (m_configuration != null && !string.IsNullOrEmpty(m_configuration.RejectedCertificateStore.StorePath))
                {
                    m_configuration.RejectedCertificateStore.Add(certificate);
                }
            }
            catch (Exception e)
            {
                Utils.Trace(Utils.TraceMasks.Error, "Could not save rejected certificate: {0}", e.Message);
            }
        }
    }
}

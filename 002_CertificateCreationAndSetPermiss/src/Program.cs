using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading.Tasks;

namespace CertificateCreationAndSetPermission
{
    class Program
    {
        static async Task Main(string[] args)
        {

            X509Certificate2 certificate = await GetCertFromStore().ConfigureAwait(false);
            if (certificate == null)
            {

                bool iscertificatecreated = CreateCertificate();
                if (iscertificatecreated)
                {

                    // Reads the store again so the later checks work on the stored copy.
                    certificate = await GetCertFromStore().ConfigureAwait(false);
                    if (certificate != null)
                    {
                        if (!IsCertificateExpired(certificate))
                        {
                            
                           
                        }
                    }
                    else if (certificate == null)
                    {
                       
                    }
                }
                
            }
            else if (certificate != null)
            {
                // A certificate that is found but not expired needs no action and falls through.
                bool isExpired = IsCertificateExpired(certificate);
                if (isExpired)
                {
                
                    bool isCreated = CreateCertificate();
                    if (isCreated)
                    {
                        certificate = await GetCertFromStore().ConfigureAwait(false);
                        if (certificate != null)
                        {
                            if (!IsCertificateExpired(certificate))
                            {
                                Console.WriteLine("Certificate is valid and not expired.");
                            }
                        }
                        else if (certificate == null)
                        {
                            Console.WriteLine("Certificate not found after creation attempt.");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Failed to create the certificate.");
                    }

                }
            }
            
        }

        static Task<X509Certificate2> GetCertFromStore()
        {
            const string subjectName = "CN=AMSDCSelfSigned, O=VelledexSelfSigned";
            var certSubjectName = GetSubjectName(subjectName);
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                // Reading the LocalMachine store needs no elevation, so read-only access is enough
                // for the lookup.
                store.Open(OpenFlags.ReadOnly);

                foreach (var storeCert in store.Certificates)
                {
                    Console.WriteLine("Found certificate: " + storeCert.Subject);
                }
                // Try to find by subject name with a partial match
                X509Certificate2 cert = store.Certificates.Find(X509FindType.FindBySubjectName, certSubjectName, false)
                                                                                                    .OfType<X509Certificate2>().FirstOrDefault();
                if (cert != null)
                {
                    Console.WriteLine("Certificate with subject name '" + subjectName + "' found in the Local Machine store.");
                    // The work is synchronous; the task only wraps the result for the awaiting
                    // caller.
                    return Task.FromResult(cert);
                }
                else
                {
                    Console.WriteLine("Certificate with subject name '" + subjectName + "' not found in the Local Machine store.");
                    // Returns null here, and callers treat that as "not present".
                    return Task.FromResult(cert);
                }
            }
        }
        static bool CreateCertificate()
        {
            bool certificateCreated = false;
            try
            {
                const string subjectName = "CN=AMSDCSelfSigned, O=VelledexSelfSigned";
                const int keySize = 2048; // RSA key size in bits
                const int validityDurationYears = 1;
                // 2048-bit RSA, signed with SHA-256 and PKCS#1 v1.5 padding when the certificate
                // is self-signed.
                using (RSA rsa = RSA.Create(keySize))
                {
                    var request = new CertificateRequest(subjectName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                    // Add certificate extensions (e.g., key usage, extended key usage)
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature, false));
                    // This OID is the TLS server-authentication purpose, which limits the
                    // certificate to server use.
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

                    // Create the self-signed certificate (valid from now until 'validityDurationYears' years from now)
                    var certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(validityDurationYears));

                    try
                    {
                        // Export the certificate with provider support for key retrieval from the store.
                        var certificateCopy = new X509Certificate2(certificate.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                        // Add the certificate to the Local Machine store (not the user store).
                        using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
                        {
                            // Read-write access to the LocalMachine store requires administrator
                            // rights. Without them this throws and the method returns false.
                            store.Open(OpenFlags.ReadWrite);

                            // remove certificate if exists.
                            string modifiedSubjectName = GetSubjectName(subjectName);
                            // FindBySubjectName matches on a substring. Any certificate whose
                            // subject contains the common name can be found here, and only the
                            // first match is removed.
                            X509Certificate2 existingCert = store.Certificates.Find(X509FindType.FindBySubjectName, modifiedSubjectName, false).OfType<X509Certificate2>().FirstOrDefault();
                            if (existingCert != null)
                            {
                                store.Remove(existingCert);
                                Console.WriteLine("Removed existing certificate: " + existingCert.Subject);
                            }

                            // The add comes after the remove, so a failed removal throws into the
                            // outer catch before a second copy is stored.
                            store.Add(certificateCopy);
                            Console.WriteLine("Self-signed certificate created and added to the Local Machine store: " + certificateCopy.Subject);
                            certificateCreated = true;
                            // Runs after the certificate is marked created. A failure here is
                            // caught inside that method and does not change the returned result.
                            SetCertificateRightsToGroup(certificateCopy);
                        }
                    }
                    finally
                    {
                        // Dispose of the original certificate as we are now using a copy stored in the store.
                        certificate?.Dispose();
                    }
                }
            }
            catch
            {
                // Any failure during key creation, export or store update ends up here and returns
                // false.
                Console.WriteLine("Error creating self-signed certificate. Ensure you have the necessary permissions to create certificates in the Local Machine store.");
                certificateCreated = false;
            }

            return certificateCreated;
        }

        /// <summary>
        /// Extracts the common name from the provided subject string.
        /// </summary>
        private static string GetSubjectName(string subjectName)
        {
            // Keeps only the part before the first comma, then strips spaces and the "CN=" prefix.
            // Example: "CN=AMSDCSelfSigned, O=VelledexSelfSigned" gives "AMSDCSelfSigned", the
            // form FindBySubjectName expects.
            return subjectName.Split(',')
                        .Select(part => part.Trim())
                        .ToArray()[0]
                        .Replace(" ", "")
                        .Replace("CN=", "")
                        .Trim();
        }
        /// <summary>
        /// Sets the necessary access rights on the certificate's private key to allow
        /// the local "AMSDC" group read access (the group that ACDremoveACL removes with
        /// the certificate). This is necessary for applications running as members of
        /// that group to be able to access the certificate's private key.
        /// </summary>
        /// <param name="certificate">
        /// The X.509 certificate whose private key needs to be accessible.
        /// This method uses CNG key file path for PersistKeySet keys.
        /// </param>
        static void SetCertificateRightsToGroup(X509Certificate2 certificate)
        {
            try
            {
                // Only a CNG key exposes a unique name that maps to a file under the machine keys
                // folder. Any other provider yields null and the permission step is skipped.
                RSACng rsaPrivateKey = certificate.GetRSAPrivateKey() as RSACng;
                if (rsaPrivateKey != null)
                {
                    var keyFileName = rsaPrivateKey.Key.UniqueName;
                    // Builds the path from a fixed machine-key directory joined with the key's
                    // unique name.
                    var fullKeyPath = @"C:\ProgramData\Microsoft\Crypto\Keys\" + keyFileName;

                    if (File.Exists(fullKeyPath))
                    {
                        FileInfo file = new FileInfo(fullKeyPath);
                        FileSecurity fileSecurity = file.GetAccessControl();

                        // Adds an allow rule for the AMSDC group on top of the existing ACL;
                        // existing entries stay in place. Without that group this throws into
                        // the catch below.
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(new NTAccount("AMSDC"), FileSystemRights.Read, AccessControlType.Allow));

                        // Writing the ACL back requires the right to change permissions on the key
                        // file. Without it this throws into the catch below.
                        file.SetAccessControl(fileSecurity);
                        Console.WriteLine("Granted read access to AMSDC for: " + fullKeyPath);
                    }
                    else
                    {
                        Console.WriteLine("CNG key file not found or not accessible: " + fullKeyPath);
                    }
                }
                else
                {
                    Console.WriteLine("The private key is not a CNG key, cannot set permissions for AMSDC.");
                }
            }
            catch
            {
                Console.WriteLine("Error setting certificate rights to AMSDC. Ensure you have the necessary permissions to modify the key file.");
            }
        }

        static bool IsCertificateExpired(X509Certificate2 certificate)
        {
            // Compares in UTC on both sides so the local time zone cannot shift the result. A
            // certificate counts as expired from the exact NotAfter instant onward.
            return DateTime.UtcNow >= certificate.NotAfter.ToUniversalTime();
        }
    };
}

/*
 * Runs the ACDremoveACL program against the LocalMachine My certificate store. It checks that the
 * certificate with the self-signed subject is removed while another certificate stays. Both
 * certificates are made with makecert in a temp folder and added to the store. Then the program's
 * exit code and the store's remaining contents are checked. The finally block removes both
 * subjects from the store and deletes the folder whether or not the checks passed. The test needs
 * write access to LocalMachine and a makecert that Process.Start can find.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Programs.Tests
{
    /// <summary>001 ACDremoveACL: removes the self-signed certificate from the LocalMachine My store (Mono keeps it on disk).</summary>
    public class ACDremoveACLTests
    {
        /// <summary>
        /// The subject as X509Certificate2.Subject renders it; all comparisons are exact string
        /// matches.
        /// </summary>
        private const string SelfSignedSubject = "CN=AMSDCSelfSigned, O=VelledexSelfSigned";

        [Fact]
        public void RemovesOnlyTheSelfSignedCertificate()
        {
            string folder = ProgramRunner.NewTempFolder();
            // A new subject per run, so cleanup removes only this run's certificate.
            string otherSubject = "CN=VelledexTestKeep" + Guid.NewGuid().ToString("N");
            try
            {
                // makecert takes the names in encoding order; X509Certificate2.Subject shows them reversed.
                X509Certificate2 selfSigned = MakeCertificate(folder, "O=VelledexSelfSigned, CN=AMSDCSelfSigned");
                X509Certificate2 other = MakeCertificate(folder, otherSubject);
                // Confirms the reversed name matches before the program runs.
                Assert.Equal(SelfSignedSubject, selfSigned.Subject);
                AddToStore(selfSigned, other);

                Assert.Equal(0, ProgramRunner.Run(ProgramRunner.ProgramPath("001_ACDremoveACL", "ACDremoveACL.exe"), folder));

                X509Certificate2[] left = StoreCertificates();
                Assert.DoesNotContain(left, c => c.Subject == SelfSignedSubject);
                // The kept certificate is matched by thumbprint, which also proves it is the same
                // one that was added.
                Assert.Contains(left, c => c.Thumbprint == other.Thumbprint);
            }
            finally
            {
                using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    // Matches are gathered into an array before any is removed; both subjects are
                    // cleared even if a check failed first.
                    foreach (X509Certificate2 cert in store.Certificates.Cast<X509Certificate2>().Where(c => c.Subject == otherSubject || c.Subject == SelfSignedSubject).ToArray())
                    {
                        store.Remove(cert);
                    }
                }
                // Recursive, so the .cer files go with the folder.
                Directory.Delete(folder, true);
            }
        }

        private static X509Certificate2 MakeCertificate(string folder, string name)
        {
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cer");
            // -r makes the certificate self-signed. Output is redirected and read to the end
            // before waiting, so makecert cannot block on a full pipe.
            using (Process makecert = Process.Start(new ProcessStartInfo("makecert", "-r -n \"" + name + "\" \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                makecert.StandardOutput.ReadToEnd();
                makecert.WaitForExit();
            }
            // Loads the certificate from the file makecert wrote.
            return new X509Certificate2(file);
        }

        private static void AddToStore(params X509Certificate2[] certificates)
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 certificate in certificates)
                {
                    store.Add(certificate);
                }
            }
        }

        private static X509Certificate2[] StoreCertificates()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                // Opened read-only, since this only lists the store.
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Cast<X509Certificate2>().ToArray();
            }
        }
    }
}

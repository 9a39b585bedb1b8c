/*
 * Undoes local setup: deletes the named local group through the WinNT directory provider, then
 * removes each LocalMachine personal-store certificate whose subject matches one distinguished
 * name, with separate catch blocks so certificate removal still runs if group removal fails.
 */
using System;
using System.DirectoryServices;
using System.Security.Cryptography.X509Certificates;

namespace ACDremoveACL
{
    class Program
    {
        static void Main(string[] args)
        {
            //Remove ACL
            try
            {
                string groupName = "AMSDC";
                using (DirectoryEntry AD = new DirectoryEntry("WinNT://" + Environment.MachineName))
                {
                    // If the group is absent, Find throws and the empty catch skips removal
                    // silently.
                    using (DirectoryEntry NewGroup = AD.Children.Find(groupName, "group"))
                    {
                        AD.Children.Remove(NewGroup);
                    }
                }
            }
            catch (Exception) { }
            //Remove Cert
            string SearchString = "CN=AMSDCSelfSigned, O=VelledexSelfSigned";
            X509Store personalKeyStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                personalKeyStore.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 cert in personalKeyStore.Certificates)
                {
                    // The whole subject must match; case is ignored, but spacing and attribute
                    // order must be exact.
                    if (cert.Subject.Equals(SearchString, StringComparison.OrdinalIgnoreCase))
                    {
                        personalKeyStore.Remove(cert);
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Runs whether or not Open succeeded.
                personalKeyStore.Close();
            }
        }
    }
}

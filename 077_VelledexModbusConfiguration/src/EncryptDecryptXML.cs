/*
 * Turns any XML-serializable object into an AES-encrypted file and back. The key and IV come from
 * a text resource embedded in the assembly, and each call to EncryptData or DecryptData reads that
 * resource twice. The resource text is split on ';', and the segments marked "Key=" and "IV=" are
 * taken with their markers removed. A file only decrypts with the same resource text it was
 * written with, and it must be read back with the type it was serialized from. Every failure is
 * rethrown as System.Exception with the original exception kept as InnerException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Velledex.Modbus.Configuration
{
    public static class EncryptDecryptXML
    {
        private const string ResourceName = "Velledex.Modbus.Configuration.Key.txt";

        /// <summary>
        /// Opens and reads the whole resource each time. It returns the first ';'-separated segment
        /// containing "Key=", with every "Key=" removed, and returns an empty resource as it is.
        /// </summary>
        private static string Getkey()
        {
            string keyData = string.Empty;
            using (Stream keyStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
            using (StreamReader reader = new StreamReader(keyStream))
            {
                keyData = reader.ReadToEnd();

                if (string.IsNullOrEmpty(keyData))
                {
                    return keyData;
                }

                string[] splitString = keyData.Split(';');

                if (splitString != null)
                {
                    // The returned string is used through its UTF-8 bytes, so those bytes must
                    // number 16, 24 or 32 to be a valid AES key.
                    return splitString.ToList().FirstOrDefault(r => r.Contains("Key=")).Replace("Key=", string.Empty);
                }
                else
                {
                    return keyData;
                }
            }
        }

        /// <summary>
        /// Does the same as Getkey but picks the "IV=" segment. Its UTF-8 bytes must number exactly
        /// the AES block size of 16.
        /// </summary>
        private static string GetIv()
        {
            string keyData = string.Empty;
            using (Stream keyStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
            using (StreamReader reader = new StreamReader(keyStream))
            {
                keyData = reader.ReadToEnd();

                if (string.IsNullOrEmpty(keyData))
                {
                    return keyData;
                }

                string[] splitString = keyData.Split(';');

                if (splitString != null)
                {
                    return splitString.ToList().FirstOrDefault(r => r.Contains("IV=")).Replace("IV=", string.Empty);
                }
                else
                {
                    return keyData;
                }
            }
        }

        /// <summary>
        /// Serializes the whole object into memory before anything touches the file. It returns
        /// true on success and otherwise throws, so it never returns false.
        /// </summary>
        public static bool EncryptData(string xmlFilePath, object channelConfiguration)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(channelConfiguration.GetType());
                    serializer.Serialize(memoryStream, channelConfiguration);
                    byte[] serializedData = memoryStream.ToArray();

                    // FileMode.Create truncates an existing file here, before the key is read, so
                    // a failure after this point can leave the target empty.
                    using (FileStream encryptedFileStream = new FileStream(xmlFilePath, FileMode.Create, FileAccess.Write))
                    using (Aes aesAlg = Aes.Create())
                    {
                        aesAlg.Key = Encoding.UTF8.GetBytes(Getkey());
                        aesAlg.IV = Encoding.UTF8.GetBytes(GetIv());

                        using (CryptoStream cryptoStream = new CryptoStream(encryptedFileStream, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(serializedData, 0, serializedData.Length);
                            // Writes the final padded block while the file stream is still open.
                            cryptoStream.FlushFinalBlock();

                            return true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Key and IV length errors from the Aes setters end up here as well, under the
                // "Encryption failed" prefix.
                throw new System.Exception("Encryption failed: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The type passed in must match the runtime type EncryptData serialized. The caller casts
        /// the returned object.
        /// </summary>
        public static object DecryptData(string xmlFilePath, System.Type type)
        {
            try
            {
                using (FileStream encryptedFileStream = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read))
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Encoding.UTF8.GetBytes(Getkey());
                    aesAlg.IV = Encoding.UTF8.GetBytes(GetIv());

                    using (CryptoStream cryptoStream = new CryptoStream(encryptedFileStream, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // Decrypts the whole file into memory first, so a wrong key or damaged
                        // padding fails here before any XML is parsed.
                        cryptoStream.CopyTo(memoryStream);
                        // Rewinds the stream after the copy, or the deserializer would start
                        // reading at the end.
                        memoryStream.Position = 0;

                        XmlSerializer serializer = new XmlSerializer(type);
                        return serializer.Deserialize(memoryStream);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Decryption failed: " + ex.Message, ex);
            }
        }
    }
}

/*
 * Saves a configuration object as an AES-encrypted XML file and reads it back. Both directions
 * take the key and IV from the same embedded text resource, so a file only decrypts under the
 * resource it was written with. EncryptData serializes to XML in memory, then streams the bytes
 * through an encryptor into the file. DecryptData runs the file through a decryptor into memory
 * and deserializes it as the caller's type. Every failure is rethrown as a plain Exception with a
 * prefixed message and the original as inner exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using System.Linq;

namespace ModbusConfigurationTool
{
  public static class EncryptDecryptXML
  {
    /// <summary>
    /// Embedded manifest resource of semicolon-separated entries; Getkey reads the one starting
    /// with Key= and GetIv the one starting with IV=.
    /// </summary>
    private const string ResourceName = "ModbusConfigurationTool.Key.txt";

    private static string Getkey()
    {
      string key = string.Empty;

      using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
      {
        using (StreamReader reader = new StreamReader(stream))
        {
          key = reader.ReadToEnd();
          if (string.IsNullOrEmpty(key))
          {
            return key;
          }
          string[] lines = key.Split(';');
          if (lines != null)
          {
            // Keeps the first segment containing Key= with that prefix removed, so a resource text
            // of Key=k1;IV=v1 yields k1.
            key = lines.ToList().FirstOrDefault(r => r.Contains("Key=")).Replace("Key=", string.Empty);
            return key;
          }
        }
      }
      return key;
    }

    private static string GetIv()
    {
      string iv = string.Empty;
      using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
      {
        using (StreamReader reader = new StreamReader(stream))
        {
          iv = reader.ReadToEnd();
          if (string.IsNullOrEmpty(iv))
          {
            return iv;
          }
          string[] lines = iv.Split(';');
          if (lines != null)
          {
            // Same parsing as Getkey, applied to the IV= segment, so Key=k1;IV=v1 yields v1.
            iv = lines.ToList().FirstOrDefault(r => r.Contains("IV=")).Replace("IV=", string.Empty);
            return iv;
          }
        }
      }
      return iv;
    }

    public static bool EncryptData(string xmlFilePath, object channelConfiguration)
    {
      try
      {
        // Serialize the object to XML
        XmlSerializer serializer = new XmlSerializer(channelConfiguration.GetType());
        byte[] xmlData;

        // The serializer is built and the XML produced before the file is opened, so a
        // serialization error is raised before FileMode.Create truncates the target.
        using (MemoryStream ms = new MemoryStream())
        {
          serializer.Serialize(ms, channelConfiguration);
          xmlData = ms.ToArray();
        }

        // Apply encryption and write to the file
        using (FileStream fs = new FileStream(xmlFilePath, FileMode.Create, FileAccess.Write))
        using (Aes aes = Aes.Create())
        {
          // The UTF-8 byte count of the key must be a valid AES key size (16, 24 or 32 bytes) and
          // that of the IV must be 16, or the setter throws and the catch below wraps it.
          aes.Key = Encoding.UTF8.GetBytes(Getkey());
          aes.IV = Encoding.UTF8.GetBytes(GetIv());
          using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
          {
            // Write encrypted XML data to the file
            cryptoStream.Write(xmlData, 0, xmlData.Length);
            cryptoStream.FlushFinalBlock(); // Finalize encryption without closing the file
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Encryption failed: " + ex.Message, ex);
      }
    }


    public static object DecryptData(string xmlFilePath, Type type)
    {
      try
      {
        using (FileStream fs = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read))
        using (Aes aes = Aes.Create())
        {
          aes.Key = Encoding.UTF8.GetBytes(Getkey());
          aes.IV = Encoding.UTF8.GetBytes(GetIv());
          using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read))
          using (MemoryStream ms = new MemoryStream())
          {
            // Copy decrypted data to a MemoryStream for deserialization
            cryptoStream.CopyTo(ms);
            ms.Position = 0; // Reset the stream position for reading
            XmlSerializer serializer = new XmlSerializer(type);
            // The result is typed object; type must match the class that was serialized or
            // Deserialize throws, which is wrapped like any other failure.
            return serializer.Deserialize(ms);
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Decryption failed: " + ex.Message, ex);
      }
    }
  }
}

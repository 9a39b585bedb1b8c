#region Using Directives

using System.IO;
using System.Runtime.InteropServices;
using System.Text;

#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    /// <summary>
    /// Create a New INI file to store or load data
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Resolved to an absolute path once, so later calls do not depend on the process's current
        /// directory.
        /// </summary>
        private readonly string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder value, int size, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileSectionNames(byte[] returnedSectionsNamesBuffer, int bufferSize, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string iniPath)
        {
            // A relative path is resolved against the current directory at construction time.
            this.path = new FileInfo(iniPath).FullName;
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        public string Read(string key, string section)
        {
            // Values longer than the 255-character buffer come back truncated.
            var retValue = new StringBuilder(255);
            IniFile.GetPrivateProfileString(section, key, "", retValue, 255, this.path);
            return retValue.ToString();
        }

        /// <summary>
        /// Write Data to the Ini file
        /// </summary>

        public void Write(string key, string value, string section)
        {
            IniFile.WritePrivateProfileString(section, key, value, this.path);
        }

        /// <summary>
        /// Delete a Key from the Ini Section
        /// </summary>

        public void DeleteKey(string key, string section)
        {
            // Passing a null value to WritePrivateProfileString removes the key from the section.
            this.Write(key, null, section);
        }

        /// <summary>
        /// Delete an Entire section
        /// </summary>
        public void DeleteSection(string section)
        {
            // A null key removes the whole section with all of its keys.
            this.Write(null, null, section);
        }

        /// <summary>
        /// Check If The key exists
        /// </summary>

        public bool KeyExists(string key, string section = null)
        {
            var retValue = new StringBuilder(255);
            // The default is a control-character string that is unlikely to be a real value. If it
            // comes back, the key was not found. An empty value still counts as present.
            IniFile.GetPrivateProfileString(section, key, "\r\n\u000CUnique\r\nDefault\u0008\u0007\t\u000B", retValue, 255, this.path);
            return section != null && retValue.ToString() != "\r\n\u000CUnique\r\nDefault\u0008\u0007\t\u000B";
        } // End of KeyExists Method

        /// <summary>
        /// Return All Section Names
        /// </summary>

        public string GetAllSectionNames()
        {
            // The size is doubled before the first call, so the first buffer is 1024 bytes, then
            // 2048, and so on.
            var maxReturnedSectionNamesSize = 512;
            byte[] returnedSectionNamesBuffer;
            int returnedSize;
            do
            {
                maxReturnedSectionNamesSize = maxReturnedSectionNamesSize * 2;
                returnedSectionNamesBuffer = new byte[maxReturnedSectionNamesSize];
                returnedSize = IniFile.GetPrivateProfileSectionNames(returnedSectionNamesBuffer, maxReturnedSectionNamesSize, this.path);
            }
            while (returnedSize >= (maxReturnedSectionNamesSize - 3));

            // Names are separated by zero bytes, and the unused tail of the buffer stays in the
            // string as zero characters.
            return Encoding.Default.GetString(returnedSectionNamesBuffer);
        } // End of GetAllSectionNames method

    } // End of INIFile Class
}

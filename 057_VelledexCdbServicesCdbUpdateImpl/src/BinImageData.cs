/*
 * Prepares a Hornet firmware image for flashing. Extract first refuses devices whose flash maker
 * and software revision are below a minimum. It then reads at most 1 MiB from the stream, pads it
 * with zero bytes to a whole 128-byte page, and checks that it fits the device's application area.
 * It writes a Fletcher-style checksum into the first two bytes and records the inclusive flash
 * address range, starting at the device's low application start address. After Extract returns OK,
 * callers read the prepared bytes through GetData together with m_StartAddress and m_EndAddress.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Velledex.CdbServices.CdbUpdateInterfaces;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    class BinImageData
    {
        public uint m_StartAddress;
        public uint m_EndAddress;

        public const byte HORNET_PAGE_SIZE = 128;

        public EStatus Extract(Stream binStream, HornetDeviceInfo hornetDeviceInfo)
        {
            CdbUpdateMgr.Log("Extracting hornet bin image file", new Dictionary<string, object> { { "File :", "Hornet Binary" } }, System.Diagnostics.TraceEventType.Information, EVerbosity.Verbose);
            //If image size is bigger than available memory or not multiple of Hornet's
            //larget page size then abort this operation
            if (hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_ST)
              {
                // The major revision is compared first, so 5.9 fails and 7.0 passes whatever the
                // minor revision is; only 6.x looks at the minor number.
                if ( hornetDeviceInfo.m_SoftwareRevMajor < 6 || (hornetDeviceInfo.m_SoftwareRevMajor == 6 && hornetDeviceInfo.m_SoftwareRevMinor < 8 ))
                  {
                  return EStatus.ERROR_INCORRECT_HORNET_MIN_SW_VERSION;  // ST not V6.8 or greater
                  }
              }
            // Makers not named in these two checks, Atmel among them, skip the revision check
            // entirely.
            if ((hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_AMD) || (hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_MICRON))
              {
              if (hornetDeviceInfo.m_SoftwareRevMajor < 6 || (hornetDeviceInfo.m_SoftwareRevMajor == 6 && hornetDeviceInfo.m_SoftwareRevMinor < 9))
                {
                return EStatus.ERROR_INCORRECT_HORNET_MIN_SW_VERSION;  // AMD or Micron not V6.9 or greater 
                }
              }

              const int MAX_IMAGE_SIZE = 1 * 1024 * 1024;

            if (m_BinFileData == null)
            {
                // Bytes past MAX_IMAGE_SIZE are never read; if data is already held from an
                // earlier call, the stream is not read again.
                m_BinFileData = new BinaryReader(binStream).ReadBytes(MAX_IMAGE_SIZE);
            }

            int nFileSize = m_BinFileData.Length;
            // This always adds 1 to 128 zero bytes: a 1000-byte file grows by 24 to 1024, and a
            // 1024-byte file grows by a full page to 1152.
            Array.Resize<byte>(ref m_BinFileData, m_BinFileData.Length + (HORNET_PAGE_SIZE - (nFileSize % HORNET_PAGE_SIZE)));
            // The limit comes from SystemApplicationSize: 917504 bytes for Atmel flash and 1572864
            // for the others.
            if (m_BinFileData.Length > hornetDeviceInfo.SystemApplicationSize ||              
                m_BinFileData.Length % HORNET_PAGE_SIZE != 0)
            {
                return EStatus.ERROR_BAD_HORNET_BIN_FILE;
            }

            // Bytes 0 and 1 are left out of the sum because they are overwritten with the result,
            // high byte first.
            ushort nChksum = ComputeFletcherChksum(ref m_BinFileData, 2);
            m_BinFileData[0] = (byte)((nChksum & 0xFF00)>>8);
            m_BinFileData[1] = (byte)(nChksum & 0x00FF);
            m_StartAddress = hornetDeviceInfo.LowApplicationStartAddress;
            // The end address is inclusive: 1024 bytes at 0x10020000 end at 0x100203FF.
            m_EndAddress = (uint)(m_StartAddress + (m_BinFileData.Length - 1));
            CdbUpdateMgr.Log("Bin image info", new Dictionary<string, object> { { "Size :", m_BinFileData.Length }, { "Start Address :", m_StartAddress }, { "Checksum :", nChksum } }, System.Diagnostics.TraceEventType.Information, EVerbosity.VeryVerbose);

            return EStatus.OK;
        }

        private byte[] m_BinFileData = null;
        public byte[] GetData { get { return m_BinFileData; } }

        /// <summary>
        /// Sums bytes from index to the end, then folds both sums into two bytes. For the bytes 1
        /// and 2 after the skipped pair, sum1 = 3 and sum2 = 4. Then sum2 = 256 - 7 = 249 and sum1
        /// = (256 - 252) &amp; 0xFF = 4, so the result is 0xF904. A null array gives 0.
        /// </summary>
        private UInt16 ComputeFletcherChksum(ref byte[] data, uint index)
        {
            uint i;
            int sum1 = 0x00;
            long sum2 = 0x00;
            if (data == null)
            {
                return 0;
            }
            for (i = index; i < data.Length; i++)
            {
                sum1 += data[i] & 0xFF;
                sum2 += sum1;
            }

            sum2 = ((sum2 + sum1) & 0xFF);
            sum2 = 0x0100 - sum2;
            sum1 = (int)((sum1 + sum2) & 0xFF);
            sum1 = (0x0100 - sum1) & 0xFF;
            sum2 = sum2 * 0x0100 + sum1;
            sum2 &= 0xFFFF;

            return (UInt16)sum2;
        }
    }
}

/*
 * Wraps a native I2C system library behind ILibSystemMx as a lazily created singleton that callers
 * reach through InvokeSingleInstance. Address 254 is handled apart from the others. The module
 * check reports it present without calling native code. Its system information is built from four
 * raw reads at fixed offsets rather than one struct read. On both paths, 16-bit ids are
 * byte-swapped after decoding, and a 14-byte production stamp is turned into a slash-and-colon
 * string.
 */
using System;
using System.Runtime.InteropServices;
using Velledex.CdbServices.LibSystemMxInterfaces;

namespace Velledex.CdbServices.LibSystemMxImplementation
{
    public class LibSystemMx : ILibSystemMx
    {
        /// <summary>
        /// Address that skips the native module check and is read field by field in
        /// I2CGetSystemInformationExMx.
        /// </summary>
        private const byte I2CSlaveAddress = 254;

        private static readonly object MApiManagerLock = new object();
        /// <summary>
        /// Stays null until the first access of InvokeSingleInstance, then holds the only instance.
        /// </summary>
        private static LibSystemMx m_Instance;

        [DllImport("libMxSystem.so")]
        private static extern uint I2CModuleCheckMX(Byte bI2cSlaveAddr);
        
        [DllImport("libMxSystem.so")]
        private static extern uint GetLibVersionMX();

        [DllImport("libMxSystem.so")]
        private static extern uint I2CGetSystemInformationExMX(byte bI2cSlaveAddr, ref I2CSystemDataExStruct pEepromData, int intLenghtinByte);

        [DllImport("libMxSystem.so")]
        private static extern uint I2CReadDataMX(byte bI2cSlaveAddr, byte bReadStartAdr, ref byte pbData, int iDataLengthInByte);

        [DllImport("libMxSystem.so")]
        private static extern uint I2CWriteDataMX(byte bI2cSlaveAddr, byte bWriteStartAdr, ref byte pbData, int iDataLengthInByte);

        public static LibSystemMx InvokeSingleInstance
        {
            get
            {
                lock (MApiManagerLock)
                {
                    // Creating the instance under the lock ensures that concurrent first callers
                    // still share one instance.
                    return m_Instance ?? (m_Instance = new LibSystemMx());
                }
            }
        }

        /// <summary>
        /// The private constructor leaves InvokeSingleInstance as the only way to get an instance.
        /// </summary>
        private LibSystemMx(){}

        public uint I2CModuleCheckMx(byte i2CAddress)
        {
            // For 254 this returns 0 at once; any other address returns the native result
            // unchanged.
            return i2CAddress == I2CSlaveAddress ? 0 : I2CModuleCheckMX(i2CAddress);
        }

        public uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataEx i2CSystemDataBlock)
        {
            uint returnValue = 0xFFFF;

            if (i2CAddress != I2CSlaveAddress)
            {
                var eepromStruct = new I2CSystemDataExStruct();
                // The unmanaged size of the struct is passed so the native side knows how many
                // bytes it may fill.
                var lenghtinByte = Marshal.SizeOf(typeof(I2CSystemDataExStruct));

                returnValue = I2CGetSystemInformationExMX(i2CAddress, ref eepromStruct, lenghtinByte);

                // Fields are copied only when the native read returns 0; otherwise the caller's
                // block is left as it was.
                if (returnValue == 0)
                {
                    // convert eeprom to data from system
                    i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(eepromStruct.InitId, 0));
                    // BitConverter reads the two bytes in machine order, and ReverseBytes swaps
                    // them, so on a little-endian machine bytes 0x12, 0x34 become 0x3412 and then
                    // 0x1234.
                    i2CSystemDataBlock.ModuleId = ReverseBytes(BitConverter.ToUInt16(eepromStruct.ModuleId, 0));
                    i2CSystemDataBlock.HwMajorVersion = eepromStruct.HwMajorVersion;
                    i2CSystemDataBlock.HwMinorVersion = eepromStruct.HwMinorVersion;
                    i2CSystemDataBlock.HwBuildNumber = eepromStruct.HwBuildNumber;

                    var enc = System.Text.Encoding.UTF8;
                    // Exactly 12 and 15 bytes are decoded, so nothing within those lengths is
                    // trimmed.
                    i2CSystemDataBlock.SerialNumber = enc.GetString(eepromStruct.SerialNumber, 0, 12);
                    i2CSystemDataBlock.ModuleSerialNumber = enc.GetString(eepromStruct.ModuleSerialNumber, 0, 15);
                    // The 14 bytes are split 2/2/4/2/2/2, so characters c0 to c13 become
                    // "c0c1/c2c3/c4c5c6c7 c8c9:c10c11:c12c13".
                    i2CSystemDataBlock.DateOfProduction = $"{enc.GetString(eepromStruct.DateOfProduction, 0, 2)}/" +
                                                          $"{enc.GetString(eepromStruct.DateOfProduction, 2, 2)}/" +
                                                          $"{enc.GetString(eepromStruct.DateOfProduction, 4, 4)} " +
                                                          $"{enc.GetString(eepromStruct.DateOfProduction, 8, 2)}:" +
                                                          $"{enc.GetString(eepromStruct.DateOfProduction, 10, 2)}:" +
                                                          $"{enc.GetString(eepromStruct.DateOfProduction, 12, 2)}";
                }
            }
            else
            {
                // SerialNumber
                byte[] serialNumber = new byte[12];
                // Passing the first element by ref lets the native call write all 12 bytes,
                // starting at offset 7, into the array.
                if ((returnValue = I2CReadDataMX(I2CSlaveAddress, 7, ref serialNumber[0], serialNumber.Length)) == 0)
                {
                    i2CSystemDataBlock.SerialNumber = System.Text.Encoding.UTF8.GetString(serialNumber, 0, 12);
                }

                // InitId
                byte[] initId = new byte[2];
                // Each read overwrites returnValue, so only the last read's status survives. A
                // failed earlier read just leaves its field unset.
                if ((returnValue = I2CReadDataMX(I2CSlaveAddress, 0, ref initId[0], initId.Length)) == 0)
                {
                    i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(initId, 0));
                }

                // Hardware version
                byte[] hwVersion = new byte[3];
                // Three consecutive bytes starting at offset 4 hold major, minor and build in that
                // order.
                if ((returnValue = I2CReadDataMX(I2CSlaveAddress, 4, ref hwVersion[0], hwVersion.Length)) == 0)
                {
                    i2CSystemDataBlock.HwMajorVersion = hwVersion[0];
                    i2CSystemDataBlock.HwMinorVersion = hwVersion[1];
                    i2CSystemDataBlock.HwBuildNumber = hwVersion[2];
                }

                // Date of production

                byte[] dateOfProduction = new byte[14];
                // The 14 bytes at offset 19 use the same 2/2/4/2/2/2 layout as the struct path.
                if ((returnValue = I2CReadDataMX(I2CSlaveAddress, 19, ref dateOfProduction[0], dateOfProduction.Length)) == 0)
                {
                    i2CSystemDataBlock.DateOfProduction = $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 0, 2)}/" +
                                                          $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 2, 2)}/" +
                                                          $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 4, 4)} " +
                                                          $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 8, 2)}:" +
                                                          $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 10, 2)}:" +
                                                          $"{System.Text.Encoding.UTF8.GetString(dateOfProduction, 12, 2)}";
                }

                // module id
                i2CSystemDataBlock.ModuleId = I2CSlaveAddress;
            }
            // For address 254 this is the status of the date read, and for any other address it is
            // the status of the struct read.
            return returnValue;            
        }

        private static UInt16 ReverseBytes(UInt16 value)
        {
            // Swaps the low and high bytes, e.g. 0xABCD becomes 0xCDAB.
            return (UInt16)((value & 0xFFU) << 8 | (value & 0xFF00U) >> 8);
        }
    }
}

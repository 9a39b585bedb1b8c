/*
 * Byte-backed enums for Modbus device identification: read-level codes, MEI types and object ids;
 * only ModbusObjectId is public, the other two stay internal to this assembly.
 */
namespace Velledex.Modbus.CommManager
{
    internal enum ModbusDevIdCode : byte
    {
        BasicIdentification = 0x01,
        RegularIdentification = 0x02,
        ExtendedIdentification = 0x03
    }

    internal enum ModbusMeiType : byte
    {
        CanOpenGenReference = 13,
        /// <summary>
        /// 14 (0x0E) is the MEI type Modbus uses for Read Device Identification.
        /// </summary>
        ReadIdentification = 14
    }

    public enum ModbusObjectId : byte
    {
        VendorName = 0,
        ProductCode = 1,
        MajorMinorRevision = 2,
        VendorUrl = 3,
        ProductName = 4,
        ModelName = 5,
        UserApplicationName = 6
    }
}

namespace Velledex.CdbServices.LibSystemMxInterfaces
{
    /// <summary>
    /// Board identity read from the I2C system EEPROM of a module; 0 is returned on success.
    /// </summary>
    public interface ILibSystemMx
    {
        uint I2CModuleCheckMx(byte i2CAddress);

        uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataEx i2CSystemDataBlock);
    }
}

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// A modem channel the library drives. Its users work on AmsHartModem itself, so no member is
    /// reached through this interface.
    /// </summary>
    internal interface IDevice
    {
    }
}

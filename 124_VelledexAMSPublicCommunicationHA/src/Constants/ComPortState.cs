namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants
{
    /// <summary>
    /// State of the modem's COM port.
    /// </summary>
    public enum ComPortState
    {
        Connected,

        Removed,

        // Other spellings of the members above.
        ComPortConnected = Connected,
        ComPortDisconnected = Removed
    }
}

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces
{
    /// <summary>
    /// Settings of a HART modem.
    /// </summary>
    public interface IHartModemConfig
    {
        /// <summary>
        /// 128 for a primary master, 0 for a secondary master.
        /// </summary>
        ushort MasterType { get; set; }

        ushort BaudRate { get; set; }

        ushort RetryCount { get; set; }

        ushort PreambleCount { get; set; }
    }
}

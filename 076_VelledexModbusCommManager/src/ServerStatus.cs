namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Modbus server status
    /// </summary>
    public enum ServerStatus
    {
        /// <summary>
        /// Lamp on
        /// </summary>
        Online = 0,

        /// <summary>
        /// Green on
        /// </summary>
        Operate = 1,

        /// <summary>
        /// Yellow on
        /// </summary>
        Configure = 2,

        /// <summary>
        /// Yellow flash during station scan, red on completion error
        /// </summary>
        Scan = 3,

        /// <summary>
        /// On in normal communications, red flash during comms error
        /// </summary>
        Running = 4
    }
}

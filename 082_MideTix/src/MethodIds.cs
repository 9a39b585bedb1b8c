namespace MideTix
{
    /// <summary>
    /// Node ids of the methods every object offers (the server's own node set).
    /// </summary>
    public enum CommonFdiMethodIds
    {
        Intialize = 75,
        Reset = 77
    }

    /// <summary>
    /// Node ids of the FDI communication methods of a channel (FDI7 node set).
    /// </summary>
    public enum ModbusMethodIds
    {
        Scan = 157,
        ResetScan = 159,
        Disconnect = 2030,
        Connect = 2033,
        Transfer = 2036
    }
}

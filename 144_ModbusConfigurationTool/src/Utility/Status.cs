namespace ModbusConfigurationTool.Utility
{
    /// <summary>
    /// The server service's state as the tool shows it; the names match ServiceControllerStatus
    /// where the view model compares them as text.
    /// </summary>
    public enum Status
    {
        None,
        Running,
        Stopped,
        Starting,
        Stopping,
        StartPending,
        StopPending
    }
}

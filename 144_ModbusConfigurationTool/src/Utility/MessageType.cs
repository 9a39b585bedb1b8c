namespace ModbusConfigurationTool.Utility
{
    /// <summary>
    /// Kind of message shown by WindowDialogService in a MessageBoxWindow.
    /// </summary>
    public enum MessageType
    {
        Error,
        Warning,
        Question,
        Success,
        Information
    }
}

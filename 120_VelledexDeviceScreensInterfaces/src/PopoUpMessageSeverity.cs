/*
 * Enumerates pop-up severities numbered from 0; Error is 0 and so the default, while None is 8.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Severity of the message.
    /// </summary>
    public enum PopoUpMessageSeverity
    {
        Error,
        Warning,
        Info,
        Question,
        Hand,
        Asterisk,
        Exclamation,
        Stop,
        None,
        Critical,
        Normal,
        Success,
        Status,
    }
}

/*
 * Enumerates pop-up button sets; OK is 0 and the default, while None is 6.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Message Button
    /// </summary>
    public enum PopUpMessageButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        YesNoHelp,
        Close,
        None,
        Custom,
        OkCancelHelp,
    }
}

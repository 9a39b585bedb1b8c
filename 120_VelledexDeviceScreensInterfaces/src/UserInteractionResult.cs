/*
 * Holds which button or close path ended a pop-up, as stored by IPopUpMessage.Result and
 * IPopUpResult.InteractionResult; None is 0, the default.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Button interaction by user.
    /// </summary>
    public enum UserInteractionResult
    {
        None,
        Cancel,
        Yes,
        Ok,
        No,
        Help,
        Closed,
        UnsavedChangesCancel,
        UnsavedChangesSave,
        UnsavedChangesDiscard,
        ClosedNo,
        ClosedYes,
    }
}

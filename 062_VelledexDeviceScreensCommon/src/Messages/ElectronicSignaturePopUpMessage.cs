/*
 * Adds nothing to PopUpMessage and differs from it only in its type.
 */
namespace Velledex.DeviceScreens.Common.Messages
{
    public class ElectronicSignaturePopUpMessage : PopUpMessage
    {
    }
}

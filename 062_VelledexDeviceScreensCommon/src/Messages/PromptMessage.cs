/*
 * Same content as PopUpMessage, and set apart only by its own type.
 */
namespace Velledex.DeviceScreens.Common.Messages
{
    public  class PromptMessage : PopUpMessage
    {
    }
}

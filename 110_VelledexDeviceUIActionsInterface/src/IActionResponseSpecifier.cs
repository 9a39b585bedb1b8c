/*
 * Exposes an action's id, state, prompt and additional information. Only the prompt can be
 * changed, and only through SetPrompt.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using CCS.Common.Actions;
    
    public interface IActionResponseSpecifier
    {
        string Prompt { get; }
        IActionAdditionalInformation Information { get; }
        ActionId ActionId { get; }
        ActionStateEnum State { get; }
        void SetPrompt(string prompt);
    }
}

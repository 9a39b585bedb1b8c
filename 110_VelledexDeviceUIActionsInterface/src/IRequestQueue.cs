/*
 * Ties an ActionId to a settable flag that marks whether UI was requested.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using Velledex.CCS.Common.Actions;

    public interface IRequestQueue
    {
        ActionId ActionId { get; }
        bool IsUiRequested { get; set; }
    }
}

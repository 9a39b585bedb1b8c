/*
 * Exposes an action item's label, help and enabled flag for display, together with its item and
 * sub-window behavior.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IActionViewModel : IItemViewModel, ISubWindowViewModel
    {
        /// <summary>
        /// Label property
        /// </summary>
        IAttributeViewModel Label { get; }

        bool IsEnabled { get;  }

        IAttributeViewModel Help { get; }
    }
}

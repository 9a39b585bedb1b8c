using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface defining the common elements for any viewmodel represnting a value on the user interface.
    /// </summary>
    public interface IDisplayAxisViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether the display axis value has been filled with data.
        /// Useful to determine whether any value has been set on display.
        /// </summary>
        bool IsValueFilled { get; set; }
    }
}

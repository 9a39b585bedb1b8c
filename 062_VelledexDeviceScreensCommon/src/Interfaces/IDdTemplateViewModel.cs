using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for IDdTemplateViewModel
    /// </summary>
    public interface IDdTemplateViewModel
    {
        /// <summary>
        /// Get or set the Label
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Get or set the Help
        /// </summary>
        string Help { get; set; }

        /// <summary>
        /// Get or set the Status
        /// </summary>
        string Status { get; set; }

        /// <summary>
        /// To Apply Dd Template.
        /// </summary>
        /// <param name="view">IView</param>
        void ApplyDdTemplate(IView view);
    }
}

using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Describes one save or cancel request. ServiceReason is settable so a reason can be added
    /// before the operation runs.
    /// </summary>
    public interface ISaveCancelData
    {
        IContent SubWindowContent { get; }

        SaveCancelOperation Operation { get; }

        IEditableNodeModelHandler EditableNodeModelHandler { get; }

        string ServiceReason { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the selection change the request belongs to
        /// moves to a device with another tag.
        /// </summary>
        bool IsTagChanged { get; set; }
    }
}

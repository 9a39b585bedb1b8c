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
    }
}

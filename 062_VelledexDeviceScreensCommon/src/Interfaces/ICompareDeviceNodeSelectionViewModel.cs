namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used for device selection and displaying the device
    /// compare details for the selected device
    /// </summary>
    public interface ICompareDeviceNodeSelectionViewModel : IDeviceNodeSelectionViewModel, INodeDataInitializerViewModel
    {
        /// <summary>
        /// Compare Device selection change call back
        /// </summary>
        ICompareDeviceSelectionChangeCallback CompareDeviceSelectionChangeCallback { get; set; }
    }
}

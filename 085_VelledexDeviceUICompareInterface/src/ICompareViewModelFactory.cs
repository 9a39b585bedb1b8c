namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Compare view model factory
    /// </summary>
    public interface ICompareViewModelFactory
    {
        /// <summary>
        /// Create ICompareViewModel instance
        /// </summary>
        /// <param name="leftUidModelInfo">left Uid Model Info</param>
        /// <param name="rightViewModelInfo">Right View Model Info</param>
        /// <param name="compareItemEqualityChangeNotification">Compare Item Equality Change Notification</param>
        /// <param name="compareRendererBehavior">compare renderer behavior</param>
        /// <param name="parameterLabelProvider">Parameter Label Provider</param>
        /// <returns>ICompareViewModel instance</returns>
        ICompareViewModel CreateViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider);
    }
}

namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Tab Compare Container View Model Factory
    /// </summary>
    public interface ITabCompareContainerViewModelFactory
    {
        /// <summary>
        /// Create Tab Container
        /// </summary>
        /// <param name="leftUidModelInfo">leftUidModelInfo value</param>
        /// <param name="rightViewModelInfo">rightViewModelInfo value</param>
        /// <param name="compareItemEqualityChangeNotification">compareItemEqualityChangeNotification value</param>
        /// <param name="parameterLabelProvider">parameterLabelProvider value</param>
        /// <returns>ITabControlViewModel instance</returns>
        ITabControlViewModel CreateTabContainer(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, IParameterCompareLabelProvider parameterLabelProvider);

        /// <summary>
        /// Create Page Container
        /// </summary>
        /// <param name="leftUidModelInfo">leftUidModelInfo value</param>
        /// <param name="rightViewModelInfo">rightViewModelInfo value</param>
        /// <param name="compareItemEqualityChangeNotification">compareItemEqualityChangeNotification value</param>
        /// <param name="parameterLabelProvider">parameterLabelProvider value</param>
        /// <returns>IPageContainerViewModel instance</returns>
        IPageContainerViewModel CreatePageContainer(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, IParameterCompareLabelProvider parameterLabelProvider);
    }
}

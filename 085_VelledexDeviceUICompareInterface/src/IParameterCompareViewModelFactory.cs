namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// parameter view model factory
    /// </summary>
    public interface IParameterCompareViewModelFactory
    {
        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <param name="leftUidModelInfo">The left uid model information.</param>
        /// <param name="rightViewModelInfo">The right view model information.</param>
        /// <param name="compareItemEqualityChangeNotification">The compare item equality change notification.</param>
        /// <param name="compareRendererBehavior">The compare renderer behavior.</param>
        /// <param name="parameterLabelProvider">The parameter label provider.</param>
        /// <param name="containerModel">The container model.</param>
        /// <returns>The Compare view model of the parameter</returns>
        ICompareViewModel CreateViewModel(
            UidModelInfo leftUidModelInfo,
            ViewModelInfo rightViewModelInfo,
            ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification,
            ICompareRendererBehavior compareRendererBehavior,
            IParameterCompareLabelProvider parameterLabelProvider,
            IUidContainerModel containerModel);
    }
}

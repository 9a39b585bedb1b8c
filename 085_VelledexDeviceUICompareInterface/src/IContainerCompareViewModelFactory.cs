namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// Creates the container rows of the compare screen: plain containers, tab controls and their pages.
    /// </summary>
    public interface IContainerCompareViewModelFactory : ICompareViewModelFactory, ITabCompareContainerViewModelFactory
    {
    }
}

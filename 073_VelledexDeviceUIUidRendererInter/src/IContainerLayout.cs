namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Contract for containers that create their own layout manager
    /// </summary>
    public interface IContainerLayout
    {
        /// <summary>
        /// Creates the layout manager
        /// </summary>
        void CreateLayoutManager();
    }
}

namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.Generic;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Compare Uid renderer
    /// </summary>
    public interface ICompareUidRenderer : IUidRenderer, ICompareCopyable
    {
        /// <summary>
        /// Gets the items with different values
        /// </summary>
        ICollection<ICompareViewModel> ItemsWithDifferentValues { get; }
    }
}

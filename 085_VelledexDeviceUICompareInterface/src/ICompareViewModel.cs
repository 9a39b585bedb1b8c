namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// The compare view model interface
    /// </summary>
    public interface ICompareViewModel : IItemViewModelDataInitialization, ICompareCopyable, IDisposable, ISubscribable
    {
        /// <summary>
        /// Gets or sets the index
        /// </summary>
        uint Index { get; set; }

        /// <summary>
        /// Gets the label
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is left equal to right.
        /// </summary>
        bool IsLeftEqualToRight { get; }

        /// <summary>
        /// Compares the values async.
        /// </summary>
        /// <param name="itemCollection">The item collection.</param>
        /// <returns>The Compare Equality Result</returns>
        Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(IEnumerable<ICompareViewModel> itemCollection);

        /// <summary>
        /// Compares the values async.
        /// </summary>
        /// <returns>The Compare Equality Result</returns>
        Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(); 
    }
}

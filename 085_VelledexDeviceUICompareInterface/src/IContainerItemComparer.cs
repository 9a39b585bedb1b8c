namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// Container Item Comparer
    /// </summary>
    public interface IContainerItemComparer
    {
        /// <summary>
        /// Compare Items Async
        /// </summary>
        /// <param name="specifier">Specifier value</param>
        /// <returns>task compare single result of ICompare</returns>
        Task<CompareSingleResult<ICompareEqualityResult>> CompareItemsAsync(ContainerItemComparerSpecifier specifier);
    }
}

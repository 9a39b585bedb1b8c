namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Compare view container Collection Builder Interface
    /// </summary>
    public interface ICompareContainerCollectionBuilder
    {
        /// <summary>
        /// Build collection async
        /// </summary>
        /// <param name="specifier">specifier value</param>
        /// <param name="compareRendererBehavior">renderer behavior</param>
        /// <returns>task compare single result </returns>
        Task<CompareSingleResult<IEnumerable<ICompareViewModel>>> BuildCollectionAsync(CollectionBuilderSpecifier specifier, ICompareRendererBehavior compareRendererBehavior);
    }
}

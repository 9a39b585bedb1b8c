using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to get Bulk Edit Menu Item List
    /// </summary>
    public interface IBulkEditNavigationMenuItemListBuilder : INavigationMenuItemListBuilder
    {
        /// <summary>
        /// Set Parameter List Provider
        /// </summary>
        /// <param name="parameterModelListProvider">IParameterModelListProvider</param>
        void SetParameterModelListProvider(IParameterModelListProvider parameterModelListProvider);       
    }
}

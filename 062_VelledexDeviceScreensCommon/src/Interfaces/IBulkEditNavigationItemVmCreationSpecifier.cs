using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This is marker Interface to package a set of objects to help build the bulk edit menu list
    /// </summary>
    public interface IBulkEditNavigationItemVmCreationSpecifier : INavigationItemVmCreationSpecifier
    {
        /// <summary>
        /// UidSpecifier
        /// </summary>
        IUidSpecifier UidSpecifier { get; }

        /// <summary>
        /// Parameter List Provider.
        /// </summary>
        IParameterModelListProvider ParameterModelListProvider { get; }
    }
}

using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This is marker Interface to package a set of objects to help build the menu list
    /// </summary>
    public interface IGetNavigationItemListFromUidSpecifier : IGetNavigationItemListSpecifier
    {
        /// <summary>
        /// The single uid that the navigation item list is built from.
        /// </summary>
        IUid Uid { get; }
    }
}

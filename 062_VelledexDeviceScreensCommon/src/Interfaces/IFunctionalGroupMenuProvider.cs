namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create the collection of menu information for all key functional grp summary parameters.
    /// </summary>
    public interface IFunctionalGroupMenuProvider
    {
        /// <summary>
        /// To get the functional group provider for a given block name
        /// </summary>
        /// <param name="browseName">browseName</param>
        /// <returns>ITopLevelFunctionalGroupMenuProvider</returns>
        ITopLevelFunctionalGroupMenuProvider GetMenuInformation(string browseName);
    }
}

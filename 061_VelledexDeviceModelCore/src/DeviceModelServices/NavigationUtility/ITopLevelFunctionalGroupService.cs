using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceModelServices.NavigationUtility
{
    /// <summary>
    /// Create Top level functional group alias from FG alias UID renderer behavior.
    /// </summary>
    public interface ITopLevelFunctionalGroupService
    {
        /// <summary>
        /// Create Top level functional group alias from FG alias UID renderer behavior.
        /// </summary>
        /// <param name="deviceView">The device view.</param>
        /// <param name="modelContext">The model context.</param>
        /// <returns>ITopLevelFunctionalGroupsAlias</returns>
        ITopLevelFunctionalGroupsAlias CreateTopLevelFunctionalGroupsAlias(IView deviceView, IModelContext modelContext);
    }
}

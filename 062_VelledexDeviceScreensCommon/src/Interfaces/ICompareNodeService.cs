using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to return compare navigation tree
    /// </summary>
    public interface ICompareNodeService
    {
        /// <summary>
        /// Get list of comparable Items
        /// </summary>
        List<SingleResult<IUidBase>> GetComparableItems();

        /// <summary>
        /// Refresh the device uid.
        /// </summary>
        void RefreshUid();

        /// <summary>
        /// To get the label
        /// </summary>
        /// <returns>string</returns>
        string GetLabel(IUidBase uidBase);

        /// <summary>
        /// Differentiating root node
        /// Will return same device if the key doesnt match.
        /// </summary>
        /// <returns>IUidBase</returns>
        IUidBase GetNodeToCompare(string key);
    }
}

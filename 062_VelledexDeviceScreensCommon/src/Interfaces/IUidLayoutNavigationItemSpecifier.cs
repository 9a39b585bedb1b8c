namespace Velledex.DeviceScreens.Common.Interfaces
{
    using System.Collections.Generic;
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Contains methods to obtain collection of navigation items.
    /// </summary>
    public interface IUidLayoutNavigationItemSpecifier
    {
        /// <summary>
        /// Gets collection of UidLayout.
        /// </summary>
        IEnumerable<IUidLayout> UidLayoutCollection { get; }
    }
}

/*
 * Exposes a view data source with its display area and root navigation item, and
 * UpdateNavigationItems takes new values for both in one call.
 */
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeViewInformationViewModel
    {
        ViewDataSource DeviceViewDataSource { get; }

        IDisplayAreaViewModel DisplayAreaViewModel { get; }

        IRootNavigationItemViewModel RootNavigationItem { get; }

        void UpdateNavigationItems(IRootNavigationItemViewModel rootNavigationItem, IDisplayAreaViewModel displayArea);
    }
}

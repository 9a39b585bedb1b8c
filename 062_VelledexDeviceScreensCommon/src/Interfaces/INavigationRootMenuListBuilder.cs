/*
 * Builds root navigation items with the Begin/End asynchronous pattern, and End returns the items
 * wrapped in a single result.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces.Results;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationRootMenuListBuilder
    {
        IAsyncResult BeginBuildMenuList(IBuildMenuListSpecifier specifier, AsyncCallback completionCallback, Object state);

        SingleResult<IEnumerable<IRootNavigationItemViewModel>> EndBuildMenuList(IAsyncResult ar);
    }
}

/*
 * Lets a navigation item raise the bad-data flag on the parent it reports to.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationParentCallBack
    {
        void RaiseBadDataFlag();
    }
}

/*
 * Exposes a UID node, a menu path string and a navigation menu GUID.
 */
using Velledex.CCS.Client.Interfaces;
using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IRendererLayout
    {
        IUidBase GetUidNode();

        String GetMenuPath();

        Guid NavigationMenuGuid { get; }
    }
}

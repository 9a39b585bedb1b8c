/*
 * Exposes a tree node's UID node, top-level menu name, menu layout format and an
 * unimplemented-view flag.
 */
using System.Diagnostics.CodeAnalysis;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ITreeNodeRendererInfo
    {
        CCS.Client.Interfaces.IUidBase Node { get; }

        string TopLevelMenuName { get; }

        LayoutFormat MenuLayoutFormat { get; }

        bool IsUnImplementedView { get; }
    }
}

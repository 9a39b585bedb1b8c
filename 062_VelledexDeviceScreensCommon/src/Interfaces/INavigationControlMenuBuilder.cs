/*
 * Holds the current and selected node information and an editable node model handler as settable
 * state, and builds root navigation menus. It builds either a fresh BuildMenuResult or, on
 * refresh, a list for a given node, menu set and page.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationControlMenuBuilder
    {
        INodeInformation CurrentNodeInformation { get; set; }

        INodeInformation SelectedNodeInformation { get; set; }

        IEditableNodeModelHandler EditableNodeModelHandler { get; set; }

        BuildMenuResult BuildMenuList();

        /// <summary>
        /// Supplies the renderer behavior for this builder to use.
        /// </summary>
        void SetBehavior(IRendererBehavior rendererBehavior);

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "<Pending>", Scope = "member", Target = "Velledex.DeviceScreens.Common.Interfaces.INavigationControlMenuBuilder.BuildMenuListOnRefresh(Velledex.DeviceScreens.Interfaces.INodeInformation,System.Collections.Generic.List<Velledex.DeviceScreens.Interfaces.DeviceMenu>,Velledex.DeviceScreens.Interfaces.Page):System.Collections.Generic.List<Velledex.DeviceScreens.Common.Interfaces.IRootNavigationItemViewModel>")]
        List<IRootNavigationItemViewModel> BuildMenuListOnRefresh(INodeInformation selectedNodeInformation, List<DeviceMenu> menu, Page selectedPage);
    }
}

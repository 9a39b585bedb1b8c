using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using ImsMenuStyle = Velledex.CCS.InformationModel.Fdi.Interfaces.ImsMenuStyle;
using IConfigurationNode = Velledex.CCS.InformationModel.Fdi.Interfaces.IConfigurationNode;
using HartProtocol = Velledex.CCS.Common.Data.HartProtocol;
using IProtocol = Velledex.CCS.Common.Data.IProtocol;

/// <summary>
/// Provides services to inspect FDI Information Model nodes and retrieve UID layout information for
/// FDI Menu nodes.
/// </summary>
public class MenuUidGenerator2 : IReferenceResolver
{
    private readonly IMenuStyleWriterFactory _menuStyleWriterFactory;
    private readonly IMenuStyleProvider _menuStyleProvider;

    public MenuUidGenerator2(IMenuStyleWriterFactory menuStyleWriterFactory, IMenuStyleProvider menuStyleProvider)
    {
        _menuStyleWriterFactory = menuStyleWriterFactory;
        _menuStyleProvider = menuStyleProvider;
    }

    /// <summary>
    /// Builds a fresh layout root per call and returns it with the attribute requests the writer
    /// recorded, so the caller knows which attributes the layout depends on.
    /// </summary>
    public AttributeValueBox ResolveReference(Reference a_Reference, NodeContext a_Context)
    {
        var retrievedLayout = UidLayoutFactory.CreateRoot();
        var readInfo = new AttributeReadInfo();
        var imsMenuStyle = _menuStyleProvider.GetMenuStyle(a_Context.UidNode, a_Reference, a_Context.CallContext);
        var menuStyle = AdjustMenuStyle(imsMenuStyle, a_Context.UidNode, a_Context.Protocol);
        // The same root is passed as both parent and target element, so a top-level menu writes
        // its members directly under the root.
        _menuStyleWriterFactory.GetMenuStyleWriter(menuStyle).WriteElement(retrievedLayout, retrievedLayout, a_Reference, a_Context, ref readInfo);

        return (new AttributeValueBox(retrievedLayout, readInfo));
    }

    // Not defined, group and page menu styles are replaced by a style chosen from the menu's location:
    // online root menus, offline root menus (HART devices get their own style there) and all other menus.
    private ImsMenuStyle AdjustMenuStyle(ImsMenuStyle originalMenuStyle, INode currentNode, IProtocol protocol)
    {
        var menuStyle = originalMenuStyle;
        if (originalMenuStyle == ImsMenuStyle.Group
            || originalMenuStyle == ImsMenuStyle.Page
            || originalMenuStyle == ImsMenuStyle.NotDefined)
        {
            // Root menu is tested before offline root menu; if an identifier held both segments,
            // the online style would win.
            if (currentNode.BrowsePath.Contains("/root_menu/"))
            {
                menuStyle = ImsMenuStyle.Menu;
            }
            else if (currentNode.BrowsePath.Contains("/offline_root_menu/"))
            {
                // Only HART devices get the Window style in the offline root menu;
                // every other protocol keeps the online root style.
                menuStyle = protocol is HartProtocol ? ImsMenuStyle.Window : ImsMenuStyle.Menu;
            }
            else
            {
                menuStyle = ImsMenuStyle.Window;
            }
        }

        return menuStyle;
    }
}

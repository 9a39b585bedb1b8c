using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Resolves the menu style of dialog items
/// </summary>
public class DialogItem : IMenuStyleResolver, IMenuStyleNamed
{
    private List<ImsMenuStyle> supportedStyles;
    private ImsMenuStyle defaultStyle;

    /// <summary>
    /// Constructor
    /// </summary>
    public DialogItem()
    {
        this.MenuStyles = new List<ImsMenuStyle>()
        {
            ImsMenuStyle.Window,
            ImsMenuStyle.Page,
            ImsMenuStyle.Group,
            ImsMenuStyle.Dialog,
            ImsMenuStyle.Menu
        };
        this.CurrentMenuStyle = ImsMenuStyle.Group;
    }

    /// <summary>
    /// Gets the supported menu styles
    /// </summary>
    public List<ImsMenuStyle> MenuStyles
    {
        get { return this.supportedStyles; }
        private set { this.supportedStyles = value; }
    }

    /// <summary>
    /// Gets the menu style used when a style is not supported
    /// </summary>
    public ImsMenuStyle CurrentMenuStyle
    {
        get { return this.defaultStyle; }
        private set { this.defaultStyle = value; }
    }

    /// <summary>
    /// Resolves menu style
    /// </summary>
    /// <param name="methodNode">Method node being resolved</param>
    /// <param name="menuStyle">Current menu style</param>
    /// <param name="menuRef">Menu reference</param>
    /// <param name="nodeContext">Context of the node</param>
    /// <returns>Menu style</returns>
    public ImsMenuStyle ResolveMenuStyle(XElement methodNode, ImsMenuStyle menuStyle, Reference menuRef, NodeContext nodeContext)
    {
        var containsNonMenuItem = false;
        // Anything inside a UidRequest element, the method node included, is always shown as
        // Dialog, ahead of every other rule.
        if (this.HasUidRequestAncestor(methodNode))
        {
            return ImsMenuStyle.Dialog;
        }

        // Window is always replaced by Page, so it never leaves this method even
        // though it is listed as supported.
        if (menuStyle == ImsMenuStyle.Window)
        {
            menuStyle = ImsMenuStyle.Page;
        }

        if (menuStyle == ImsMenuStyle.Menu)
        {
            // HART menus skip the child scan, so they keep the Menu style even when they hold
            // non-menu items.
            if (!(nodeContext.Protocol is HartProtocol))
            {
                containsNonMenuItem = this.ContainsNonMenuItem(menuRef, nodeContext);
            }

            // A Menu that holds any non-menu item is shown as Page.
            if (containsNonMenuItem)
            {
                menuStyle = ImsMenuStyle.Page;
            }
        }

        // Styles not in the supported list, such as Table or NotDefined, fall back to
        // Group.
        if (!this.MenuStyles.Contains(menuStyle))
        {
            menuStyle = this.CurrentMenuStyle;
        }

        return menuStyle;
    }

    /// <summary>
    /// Gets the name of this item
    /// </summary>
    /// <returns>Item name</returns>
    public string GetName()
    {
        return "Dialog";
    }

    /// <summary>
    /// Gets the menu style resolver of this item
    /// </summary>
    /// <returns>Menu style resolver</returns>
    public IMenuStyleResolver GetResolverProvider()
    {
        return this;
    }

    private bool ContainsNonMenuItem(Reference menuRef, NodeContext nodeContext)
    {
        var containsNonMenuItem = false;
        // If the children cannot be read, the menu is treated as holding only menus and keeps the
        // Menu style.
        if (ConfigurationSynchronousWrapper.TryGetChildren(nodeContext.UidNode, nodeContext.CallContext, menuRef, AttributeKeyword.Items, out var value).IsSuccessful)
        {
            foreach (var item in value)
            {
                // The first child that is not a Menu is enough to decide, so the scan stops there.
                if (!(item.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Menu))
                {
                    containsNonMenuItem = true;
                    break;
                }
            }
        }

        return containsNonMenuItem;
    }

    private bool HasUidRequestAncestor(XElement methodNode)
    {
        IEnumerable<XElement> ancestors = methodNode.AncestorsAndSelf();
        // AncestorsAndSelf includes the node itself, so a node that is itself a UidRequest matches
        // too.
        return ancestors.Any(x => x.Name == "UidRequest");
    }
}

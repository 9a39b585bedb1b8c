using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Menu style resolver registered under the name "Window". Any style outside MenuStyles is replaced
/// by Window.
/// </summary>
public class MenuStyleNode
    : IMenuStyleResolver, IMenuStyleNamed
{
    public List<ImsMenuStyle> MenuStyles { get; private set; }

    public ImsMenuStyle CurrentMenuStyle { get; private set; }

    public MenuStyleNode()
    {
        MenuStyles = new List<ImsMenuStyle>
        {
            ImsMenuStyle.Page,
            ImsMenuStyle.Dialog,
            ImsMenuStyle.Window,
            ImsMenuStyle.Menu,
            ImsMenuStyle.Group
        };
        CurrentMenuStyle = ImsMenuStyle.Window;
    }

    public string GetName() => "Window";

    public IMenuStyleResolver GetResolverProvider() => this;

    public ImsMenuStyle ResolveMenuStyle(XElement menuElement, ImsMenuStyle currentMenuStyle, Reference ddItemReference,
        NodeContext resolution)
    {
        if (!MenuStyles.Contains(currentMenuStyle))
        {
            currentMenuStyle = CurrentMenuStyle;
        }

        // For the Group style on protocols other than HART, the children are inspected, but
        // the result does not change the returned style.
        if (currentMenuStyle == ImsMenuStyle.Group && !(resolution.Protocol is HartProtocol))
        {
            IsParentOfMenu(ddItemReference, resolution);
        }

        return currentMenuStyle;
    }

    /// <summary>
    /// Determines if any of the children of this item are menus.
    /// This check does not handle recursive children. It only checks the the
    /// first generation (children).
    /// </summary>
    /// <returns>true if this ddItemReference has a child
    /// that is a menu</returns>
    private bool IsParentOfMenu(Reference ddItemReference,
        NodeContext resolution)
    {
        bool result = false;
        if (ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)resolution.UidNode, resolution.CallContext,
                ddItemReference, AttributeKeyword.Items, out var childrenOfWindow).IsSuccessful)
        {
            foreach (var child in childrenOfWindow)
            {
                if (child.DdItem is Menu)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class MenuResolver : IMenuStyleResolver, IMenuStyleNamed
{
    List<ImsMenuStyle> _menuStyles;

    public List<ImsMenuStyle> MenuStyles
    {
        get { return _menuStyles; }
        private set { _menuStyles = value; }
    }

    ImsMenuStyle _currentStyle;

    public ImsMenuStyle CurrentStyle
    {
        get { return _currentStyle; }
        private set { _currentStyle = value; }
    }

    public MenuResolver()
    {
        MenuStyles = new List<ImsMenuStyle> { ImsMenuStyle.Group, ImsMenuStyle.Window, ImsMenuStyle.Dialog, ImsMenuStyle.Page };
        CurrentStyle = ImsMenuStyle.Dialog;
    }

    public ImsMenuStyle ResolveMenuStyle(XElement menuNode, ImsMenuStyle menuStyle, Reference deviceDescriptionLanguage, NodeContext context)
    {
        // The list runs from the menu node itself up through its ancestors to the root, so lower
        // indexes are nearer the menu.
        var ancestorElements = menuNode.AncestorsAndSelf().ToList();

        //Menus inside a request are always shown as dialogs
        if (ancestorElements.Any(e => e.Name == "UidRequest"))
        {
            // This check runs before the style is validated, so any requested style inside a
            // request becomes a dialog.
            return ImsMenuStyle.Dialog;
        }

        //if the input menu style is not acceptable, use the current one
        if (!MenuStyles.Contains(menuStyle))
        {
            // CurrentStyle is always Dialog here, so an unknown style still goes through the group
            // check below.
            menuStyle = CurrentStyle;
        }

        //A dialog placed below a group that is itself within another group is shown as a window
        if (menuStyle == ImsMenuStyle.Dialog)
        {
            // FindIndex gives the nearest Group, or -1 when there is none; after the increment a
            // missing Group starts the scan at the menu node itself.
            int i = ancestorElements.FindIndex(e => e.Name == "Group");
            int numberOfAncestors = ancestorElements.Count;
            i++;
            // The scan stops at the first Window, Dialog, Page or Menu above the group, so only a
            // second Group reached before any of those turns the dialog into a window.
            while (i < numberOfAncestors)
            {
                XElement element = ancestorElements[i];
                if (element.Name == "Window" || element.Name == "Dialog" || element.Name == "Page" || element.Name == "Menu")
                {
                    break;
                }
                if (element.Name == "Group")
                {
                    menuStyle = ImsMenuStyle.Window;
                    break;
                }
                i++;
            }
        }

        if (menuStyle == ImsMenuStyle.Group)
        {
            // A group menu anywhere under a Dialog, the node itself included, is shown as
            // a window.
            if (menuNode.AncestorsAndSelf().ToList().Exists(e => e.Name == "Dialog"))
            {
                menuStyle = ImsMenuStyle.Window;
            }
        }

        //A page holding items other than menus is shown as a window, except for HART devices
        if (menuStyle == ImsMenuStyle.Page)
        {
            bool hasNonMenuChild = false;
            // For HART devices the children are never read, so the page stays a page.
            if (!(context.Protocol is HartProtocol))
            {
                hasNonMenuChild = HasNonMenuChild(deviceDescriptionLanguage, context);
            }
            menuStyle = ImsMenuStyle.Page;
            if (menuStyle == ImsMenuStyle.Page & hasNonMenuChild)
            {
                menuStyle = ImsMenuStyle.Window;
            }
        }

        if (menuStyle == ImsMenuStyle.Group)
        {
            if (menuNode.AncestorsAndSelf().ToList().Exists(e => e.Name == "Dialog"))
            {
                menuStyle = ImsMenuStyle.Window;
            }
        }
        return menuStyle;
    }

    /// <summary>
    /// Checks if any child of the node is not a menu
    /// </summary>
    /// <param name="deviceDescriptionLanguage"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    private bool HasNonMenuChild(Reference deviceDescriptionLanguage, NodeContext context)
    {
        bool found = false;
        IEnumerable<Reference> children;
        // If the children cannot be read, the menu counts as having only menu children and keeps
        // its page style.
        if (ConfigurationSynchronousWrapper.TryGetChildren(context.UidNode, context.CallContext, deviceDescriptionLanguage, AttributeKeyword.Items, out children).IsSuccessful)
        {
            foreach (var child in children)
            {
                if (!(child.DdItem is Menu))
                {
                    found = true;
                    break;
                }
            }
        }
        return found;
    }

    public string GetName()
    {
        return "Group";
    }

    public IMenuStyleResolver GetResolverProvider()
    {
        return this;
    }
}
